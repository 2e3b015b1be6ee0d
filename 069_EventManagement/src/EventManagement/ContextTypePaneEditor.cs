/*
 * Drives a MIDI output from an event's boolean status. Build creates a MidiSignalSource for the
 * parent routing id and registers it with the LocalTriggerIORegistry singleton under the
 * presentation sub-host and this event's routing id. Destroy deregisters it in the same way. When
 * Fire sees a true status, it sends the configured MIDI message and the all-channels flag through
 * that source. Settings arrive either from a protobuf memento or from MIDI settings event args,
 * and they leave again through CreateMemento and CollateEventArgs, so both paths carry the same
 * two values.
 */
using System;
using System.CodeDom;
using System.Xml.Serialization;

using ProtoBuf;

using PRIRORA.ConsoleIO;
using PRIRORA.EventManagement;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventManagement;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Addresses;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Collections;

namespace EventManagement
{
  internal class ContextTypePaneEditor : EventDestinationHost
  {
    /// <summary>
    /// Serialized snapshot holding the message in protobuf field 1 and the all-channels flag in
    /// field 2. The parameterless constructor leaves them at null and false until protobuf fills
    /// them.
    /// </summary>
    [ProtoContract]
    public class PluginQueuePaneEditor: EventDestinationHost.EventDestinationHostMemento
    {
      [ProtoMember(1)]
      private readonly MidiMessage message;
      [ProtoMember(2)]
      private readonly Boolean sendToAllChannels;

      public PluginQueuePaneEditor()
        :base()
      {
      }

      public PluginQueuePaneEditor(int eventRoutingId, int parentRoutingId, MidiMessage message, bool sendToAllChannels)
        :base(eventRoutingId, parentRoutingId)
      {
        this.message = message;
        this.sendToAllChannels = sendToAllChannels;
      }

      public MidiMessage SplitPlugin { get { return this.message; } }
      public Boolean FindOptions { get { return this.sendToAllChannels; } }
    }

    private MidiSignalSource signalSource;
    /// <summary>
    /// Stays null until ConfigureFromMemento or ConfigureFromEventArgs supplies a message, and Fire
    /// passes it on as it is.
    /// </summary>
    private MidiMessage message = null;
    private Boolean sendToAllChannels = true;
    private readonly Boolean isRoutable = true;

    public ContextTypePaneEditor(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource)
      : base(eventRoutingId, parentRoutingId, traceSource)
    {
    }

    protected override String DebugTracableTypeName
    {
      get { return "MidiOutputEventDestinationHost"; }
    }

    public override bool IsRoutable
    {
      get { return this.isRoutable; }
    }

    public override IRoutable GetRoutable()
    {
      return this.signalSource;
    }

    public override void Build()
    {
      // Destroy runs first, so calling Build again deregisters the earlier signal source before a
      // new one replaces it.
      this.Destroy();

      base.Build();

      this.signalSource = new MidiSignalSource(m_parentRoutingId);
      var lhregistry = LocalTriggerIORegistry.Instance;
      var lhregistryio = new TriggerSlotIORange(SubHostID.Presentation, m_eventRoutingId) { Sources = new[] { this.signalSource } };

      lhregistry.RegisterRange(lhregistryio);
    }

    public override void Destroy()
    {
      if ( this.signalSource != null )
      {
        var lhregistry = LocalTriggerIORegistry.Instance;
        var lhregistryio = new TriggerSlotIORange(SubHostID.Presentation, m_eventRoutingId) { Sources = new[] { this.signalSource } };

        lhregistry.DeregisterRange(lhregistryio);
      }
      
      base.Destroy();
    }

    protected override void Fire(EventArgs forceStatusArgs = null)
    {
      // A forced status overrides CurrentStatus. Any args that are not BoolValueEventArgs send
      // nothing, and neither does a false value.
      BoolValueEventArgs bvea = ( forceStatusArgs ?? CurrentStatus ) as BoolValueEventArgs;
      if ( bvea != null )
      {
        if ( bvea.BoolValue )
        {
          MidiOutputActionEventArgs moaea = new MidiOutputActionEventArgs(this.message, true, true,
                                                                          this.sendToAllChannels);
          this.signalSource.GenerateOutput(moaea);
        }
      }
    }

    public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner)
    {
      PluginQueuePaneEditor mmm = memento as PluginQueuePaneEditor;
      if ( mmm != null )
      {
        this.message = mmm.SplitPlugin;
        this.sendToAllChannels = mmm.FindOptions;

        // Configuring from a memento marks the host as Module-created, whatever its creation type
        // was before.
        this.CreationType = ModuleCreationType.Module;
      }
    }

    public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
    {
      // Base settings are applied first. The MIDI fields change only when the args are the MIDI
      // settings type; otherwise they keep their previous values.
      base.ConfigureFromEventArgs(args, owner);
      MidiEventDestinationSettingsValueEventArgs mevmeva = args as MidiEventDestinationSettingsValueEventArgs;
      if ( mevmeva != null )
      {
        this.message = mevmeva.Message;
        this.sendToAllChannels = mevmeva.SendToAllChannels;
      }
    }

    public void DetachPciture(EventModuleSettingsValueEventArgs contract, Event owner, ModuleCreationType type)
    {
      // Undefined keeps the current creation type; any other value replaces it before the settings
      // are applied.
      if ( type != ModuleCreationType.Undefined )
        this.CreationType = type;
      this.ConfigureFromEventArgs(contract, owner);
    }

    public override EventModuleHost.EventModuleHostMemento CreateMemento()
    {
      // Besides the two ids, the memento carries only the message and the flag, whereas
      // CollateEventArgs also reports the enabled state, the current status and the creation type.
      var m = new PluginQueuePaneEditor(m_eventRoutingId, m_parentRoutingId, this.message, this.sendToAllChannels);
      return m;
    }

    public override EventModuleSettingsValueEventArgs CollateEventArgs()
    {
      return new MidiEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, this.message, this.sendToAllChannels, this.CreationType);
    }
  }
}
