/*
 * Turns an event's boolean status into switch messages sent to assigner functions. The function
 * id, display name, option and ignore-regular flag come from a memento or from function settings
 * args, and both paths then call UpdateIfAllowed. Update builds one EventAssignerControl per
 * targeted function, assigns it through Assigner.TheAssigner and keeps it in versionSet keyed by
 * function id. Fire chooses by option whether to send On, Off or a press pulse to every control in
 * versionSet. Destroy prepares each control for destruction and empties the map, so Fire reaches
 * only the controls made by the latest Update.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Linq;
using System.Xml.Serialization;

using ProtoBuf;

using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Assignment;
using PRIRORA.ConsoleIO;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventManagement;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.RoutingEngine.Addresses;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Collections;

namespace EventManagement
{
  internal class PathDesignerPaneEditor : EventDestinationHost
  {
    /// <summary>
    /// Protobuf fields 1 to 5 hold the function id split into its parts, and fields 6 to 8 hold the
    /// remaining settings. A null id is stored as a null name, None, two zeros and Undefined.
    /// </summary>
    [ProtoContract]
    public class StreamInfoPaneEditor: EventDestinationHost.EventDestinationHostMemento
    {
      [ProtoMember(1)]
      private readonly String functionName;
      [ProtoMember(2)]
      private readonly AssignerRegularity regularity;
      [ProtoMember(3)]
      private readonly int regular;
      [ProtoMember(4)]
      private readonly int index;
      [ProtoMember(5)]
      private readonly AssignerFunctionLocation location;
      [ProtoMember(6)]
      private readonly String displayName;
      [ProtoMember(7)]
      private readonly FunctionDestinationOption option;
      [ProtoMember(8)]
      private readonly Boolean ignoreRegular;

      public StreamInfoPaneEditor()
        :base()
      {
      }

      public StreamInfoPaneEditor(int eventRoutingId, int parentRoutingId, NetworkFunctionId functionId, String displayName, FunctionDestinationOption option, Boolean ignoreRegular)
        :base(eventRoutingId, parentRoutingId)
      {
        // Name, regularity, regular and index are read through a cast to FunctionId, while
        // location is read from the NetworkFunctionId itself.
        this.functionName = functionId==null?null:((FunctionId)functionId).Name;
        this.regularity = functionId==null?AssignerRegularity.None:((FunctionId)functionId).Regularity;
        this.regular = functionId==null?0:((FunctionId)functionId).Regular;
        this.index = functionId==null?0:((FunctionId)functionId).Index;
        this.location = functionId==null?AssignerFunctionLocation.Undefined:functionId.Location;
        this.displayName = displayName;
        this.option = option;
        this.ignoreRegular = ignoreRegular;
      }

      public NetworkFunctionId DisableTextFile
      {
        get
        {
          // A null name means no id was stored, so the getter returns null instead of rebuilding
          // one from the other fields.
          if ( this.functionName == null )
            return null;
          return new NetworkFunctionId(this.functionName,this.regularity,this.regular,this.index,this.location);
        }
      }

      public String AllocateBuilder { get { return this.displayName; } }
      public FunctionDestinationOption DisconnectPane { get { return this.option; } }
      public Boolean FormatServer { get { return this.ignoreRegular; } }
    }

    private const String TypeName = "FunctionEventDestinationHost";
    protected NetworkFunctionId nodeCollection = null;
    protected String firstMessage = null;
    /// <summary>
    /// MomentaryPress is the default, so a host that has not been configured mirrors its status as
    /// On or Off.
    /// </summary>
    protected FunctionDestinationOption nameCount = FunctionDestinationOption.MomentaryPress;
    /// <summary>
    /// When true, Update targets every regular of the function's regularity instead of only the
    /// stored one.
    /// </summary>
    protected Boolean queryEnabled = false;

    /// <summary>
    /// Holds one assigner control per targeted function id. Update fills it, Destroy empties it,
    /// and the Send helpers walk it.
    /// </summary>
    protected Dictionary<NetworkFunctionId, EventAssignerControl> versionSet =
      new Dictionary<NetworkFunctionId, EventAssignerControl>();

    public PathDesignerPaneEditor(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource)
      : base(eventRoutingId, parentRoutingId, traceSource)
    {
    }

    protected override String DebugTracableTypeName
    {
      get { return TypeName; }
    }

    protected override void Update()
    {
      // Destroy clears the controls from the previous build first; without it, Dictionary.Add
      // below would throw on a function id that is already present.
      this.Destroy();

      base.Update();

      // Nothing is assigned when the id is missing, its regularity is None or its location is
      // Undefined. versionSet then stays empty and Fire sends nothing.
      if ( this.nodeCollection != null && this.nodeCollection.Regularity != AssignerRegularity.None &&
           this.nodeCollection.Location != AssignerFunctionLocation.Undefined )
      {
        Int32 regular = this.nodeCollection.Regular;
        // Example: with queryEnabled false and a stored regular of 3, the loop runs once, for 3,
        // with the stored id. With it true, the loop runs once for each value AllRegulars yields,
        // each with a new id that differs only in the regular.
        IEnumerable<int> regulars = this.queryEnabled ? this.nodeCollection.Regularity.AllRegulars() : new int[] {regular};
        foreach ( Int32 r in regulars )
        {
          NetworkFunctionId functionId = this.queryEnabled
                                  ? new NetworkFunctionId(this.nodeCollection.Name,
                                                          this.nodeCollection.Regularity, r,
                                                          this.nodeCollection.Index,
                                                          this.nodeCollection.Location)
                                  : this.nodeCollection;

          EventAssignerControl control = new EventAssignerControl(
            new ControlId(TypeName + r, AssignerRegularity.Route, m_eventRoutingId, m_parentRoutingId));

          Assigner.TheAssigner.AssignById(control, functionId, this.nodeCollection.Location);
          // Dictionary.Add throws on a duplicate key, so the function ids produced in one pass
          // must be distinct.
          this.versionSet.Add(functionId, control);
        }
      }
    }

    public override void Destroy()
    {
      foreach ( EventAssignerControl control in this.versionSet.Values )
      {
        control.PrepareForDestroy();
      }
      this.versionSet.Clear();

      base.Destroy();
    }

    protected override void Fire(EventArgs forceStatusArgs = null)
    {
      // forceStatusArgs takes precedence over CurrentStatus, and args that are not boolean are
      // ignored.
      BoolValueEventArgs bvea = ( forceStatusArgs ?? CurrentStatus ) as BoolValueEventArgs;
      if ( bvea != null )
      {
        Boolean status = bvea.BoolValue;
        // With status true, MomentaryPress sends On, OffOnExclusive sends Off,
        // ToggleActionOnActive sends PrePress, Press and Release, ToggleActionOnInactive sends On
        // and ContinuousAction sends Off. With status false, only the first two act, sending Off
        // and On; any other option sends nothing.
        switch ( this.nameCount )
        {
          case FunctionDestinationOption.MomentaryPress:
            this.SetOutputs(status);
            break;

          case FunctionDestinationOption.OffOnExclusive:
            this.SetOutputs(!status);
            break;

          case FunctionDestinationOption.ToggleActionOnActive:
            if ( status )
            {
              this.PulseOutputs();
            }
            break;

          case FunctionDestinationOption.ToggleActionOnInactive:
            if ( status )
            {
              this.SendOn();
            }
            break;

          case FunctionDestinationOption.ContinuousAction:
            if ( status )
            {
              this.SendOff();
            }
            break;
        }
      }
    }

    public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner)
    {
      StreamInfoPaneEditor msm = memento as StreamInfoPaneEditor;
      if ( msm != null )
      {
        this.nodeCollection = msm.DisableTextFile;
        this.firstMessage = msm.AllocateBuilder;
        this.nameCount = msm.DisconnectPane;
        // The ignore-regular flag becomes queryEnabled, which decides in Update whether every
        // regular is targeted.
        this.queryEnabled = msm.FormatServer;

        this.UpdateIfAllowed();
      }
    }

    public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
    {
      // Base settings are applied first, and the function fields change only for function settings
      // args.
      base.ConfigureFromEventArgs(args, owner);
      FunctionEventDestinationSettingsValueEventArgs evmeva = args as FunctionEventDestinationSettingsValueEventArgs;
      if ( evmeva != null )
      {
        this.nodeCollection = evmeva.FunctionId;
        this.firstMessage = evmeva.DisplayName;
        this.nameCount = evmeva.Option;
        this.queryEnabled = evmeva.IgnoreRegular;

        this.UpdateIfAllowed();
      }
    }

    public override EventModuleHost.EventModuleHostMemento CreateMemento()
    {
      var m = new StreamInfoPaneEditor(m_eventRoutingId, m_parentRoutingId, this.nodeCollection, this.firstMessage, this.nameCount, this.queryEnabled);
      return m;
    }

    public override EventModuleSettingsValueEventArgs CollateEventArgs()
    {
      return new FunctionEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, this.nodeCollection, this.firstMessage, this.nameCount, this.queryEnabled);
    }

    private void PulseOutputs()
    {
      // All three pulse steps go to one control before the loop moves to the next, so each control
      // receives a complete PrePress, Press, Release sequence in order.
      foreach ( KeyValuePair<NetworkFunctionId, EventAssignerControl> de in this.versionSet )
      {
        de.Value.Send(SwitchValueEventArgs.PrePress);
        de.Value.Send(SwitchValueEventArgs.Press);
        de.Value.Send(SwitchValueEventArgs.Release);
      }
    }

    private void SendOn()
    {
      foreach ( KeyValuePair<NetworkFunctionId, EventAssignerControl> de in this.versionSet )
      {
        de.Value.Send(SwitchValueEventArgs.On);
      }
    }

    private void SendOff()
    {
      foreach ( KeyValuePair<NetworkFunctionId, EventAssignerControl> de in this.versionSet )
      {
        de.Value.Send(SwitchValueEventArgs.Off);
      }
    }

    private void SetOutputs(Boolean on)
    {
      if ( on )
      {
        this.SendOn();
      }
      else
      {
        this.SendOff();
      }
    }

    public override void UpdateData(int oldMajorVersion, int oldMinorVersion)
    {
      // Versions up to 1.1 migrate, major first, so 1.1, 0.1 and 0.5 migrate but 1.2 does not; a
      // stored None becomes ToggleActionOnActive.
      if ( ( oldMajorVersion < 1 || ( oldMajorVersion == 1 && oldMinorVersion <= 1 ) ) && this.nameCount == FunctionDestinationOption.None )
        this.nameCount = FunctionDestinationOption.ToggleActionOnActive;
    }
  }
}
