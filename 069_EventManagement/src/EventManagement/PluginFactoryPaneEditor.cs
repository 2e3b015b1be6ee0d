/*
 * Drives a single GPO output from an event's boolean status. Build creates a GpiSignalSource and
 * registers it with LocalTriggerIORegistry under the presentation sub-host and this event's
 * routing id; Destroy deregisters it and drops the reference. Fire maps the status, the configured
 * action and the inverted flag to a Gpo state, sends that state as a one-entry GpoCollection, and
 * records whether the output ended closed so the toggle action can flip it. The action and flag
 * come from a memento or from GPI settings args, and UpdateData remaps values stored by older
 * versions.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Diagnostics;
using System.Xml.Serialization;

using ProtoBuf;

using PRIRORA.ConsoleIO;
using PRIRORA.EventManagement;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventManagement;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Addresses;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Collections;

namespace EventManagement
{
  internal class PluginFactoryPaneEditor : EventDestinationHost
  {
    [ProtoContract]
    public class AssistantProviderPaneEditor: EventDestinationHost.EventDestinationHostMemento
    {
      [ProtoMember(1)]
      private readonly GpiOutputAction action;
      [ProtoMember(2)]
      private readonly Boolean inverted;

      public AssistantProviderPaneEditor()
        :base()
      {
      }

      public AssistantProviderPaneEditor(int eventRoutingId, int parentRoutingId, GpiOutputAction action, bool inverted)
        :base(eventRoutingId, parentRoutingId)
      {
        this.action = action;
        this.inverted = inverted;
      }

      public GpiOutputAction RebuildNode { get { return this.action; } }
      public Boolean GenerateAction { get { return this.inverted; } }
    }

    private GpiSignalSource signalSource;
    /// <summary>
    /// Records whether the last output sent was Closed or DefaultState, and only ToggleUp reads it
    /// to flip the output. It starts false, so the first toggle sends Closed.
    /// </summary>
    private Boolean outputClosed = false;
    private GpiOutputAction action = GpiOutputAction.ActiveOutput;
    private Boolean inverted = false;

    private readonly Boolean isRoutable = true;

    public PluginFactoryPaneEditor(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource)
      : base(eventRoutingId, parentRoutingId, traceSource)
    {
    }

    protected override String DebugTracableTypeName
    {
      get { return "GpiOutputEventDestinationHost"; }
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
      // Destroy runs first so a rebuild deregisters the previous source. Because Destroy also
      // nulls the field, a second call skips deregistration.
      this.Destroy();

      base.Build();

      this.signalSource = new GpiSignalSource(m_parentRoutingId, 1);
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
        
        this.signalSource = null;
      }
      
      base.Destroy();
    }

    protected override void Fire(EventArgs forceStatusArgs = null)
    {
      // Undefined marks that nothing should be sent. Any branch that chooses no state leaves it in
      // place, and outputClosed then stays unchanged.
      Gpo.State newState = Gpo.State.Undefined;
      BoolValueEventArgs bvea = ( forceStatusArgs ?? CurrentStatus ) as BoolValueEventArgs;
      if ( bvea != null )
      {
        var proceed = bvea.BoolValue;
        if ( this.action == GpiOutputAction.Pulse && proceed )
        {
          // Pulse acts only on a true status, sending DefaultState when inverted and Active
          // otherwise; a false status sends nothing.
          newState = this.inverted ? Gpo.State.DefaultState : Gpo.State.Active;
        }
        else if ( this.action == GpiOutputAction.ActiveOutput )
        {
          // XOR example: when not inverted, status true gives true ^ true = false, so the output
          // is Closed, and status false gives Open. Inverting swaps both results.
          newState = (!this.inverted) ^ proceed ? Gpo.State.Open : Gpo.State.Closed;
        }
        else if ( this.action == GpiOutputAction.ToggleUp )
        {
          // Toggles only when the status differs from inverted, that is on true when not inverted
          // and on false when inverted.
          if ( this.inverted != proceed )
          {
            newState = this.outputClosed ? Gpo.State.Open : Gpo.State.Closed;
          }
        }
        else if ( this.action == GpiOutputAction.Add || this.action == GpiOutputAction.Remove )
        {
          if ( this.inverted != proceed )
          {
            // When not inverted, Add closes and Remove opens; inverting swaps them, so for example
            // Remove with inverted set closes on a false status.
            newState = ( this.action == GpiOutputAction.Add && !this.inverted ) ||
                       ( this.action == GpiOutputAction.Remove && this.inverted )
                         ? Gpo.State.Closed
                         : Gpo.State.Open;
          }
        }
      }

      if ( newState != Gpo.State.Undefined )
      {
        this.TraceEvent(TraceEventType.Information, 0, "Generating GPO Output");
        this.signalSource.GenerateOutput(
          new GpoCollection(new List<Gpo>
          {
            new Gpo(1, newState)
          }));
        // Both Closed and DefaultState count as closed for the next ToggleUp.
        this.outputClosed = newState == Gpo.State.Closed || newState == Gpo.State.DefaultState;
      }
    }

    public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner)
    {
      AssistantProviderPaneEditor gpmm = memento as AssistantProviderPaneEditor;
      if ( gpmm != null )
      {
        this.action = gpmm.RebuildNode;
        // Unlike ConfigureFromEventArgs, this path applies no base settings, only the action and
        // the flag.
        this.inverted = gpmm.GenerateAction;
      }
    }

    public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
    {
      base.ConfigureFromEventArgs(args, owner);
      GpiEventDestinationSettingsValueEventArgs gevmeva = args as GpiEventDestinationSettingsValueEventArgs;
      if ( gevmeva != null )
      {
        this.action = gevmeva.Action;
        this.inverted = gevmeva.Inverted;
      }
    }

    public override EventModuleHost.EventModuleHostMemento CreateMemento()
    {
      var m = new AssistantProviderPaneEditor(m_eventRoutingId, m_parentRoutingId, this.action, this.inverted);
      return m;
    }

    public override EventModuleSettingsValueEventArgs CollateEventArgs()
    {
      return new GpiEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, this.action, this.inverted);
    }

    public override void UpdateData(int oldMajorVersion, int oldMinorVersion)
    {
      // Only data stored at version 1.1 or earlier is remapped, and actions not named in the
      // chain, such as Add and Remove, stay unchanged. The else-if chain remaps each value once,
      // so an ActiveOutput just set from None or ToggleUp is not turned into Pulse by the later
      // branch.
      if ( oldMajorVersion < 1 || ( oldMajorVersion == 1 && oldMinorVersion <= 1 ) )
      {
        if ( this.action == GpiOutputAction.None )
        {
          this.action = GpiOutputAction.ActiveOutput;
          this.inverted = false;
        }
        else if ( this.action == GpiOutputAction.ToggleUp )
        {
          this.action = GpiOutputAction.ActiveOutput;
          this.inverted = true;
        }
        else if ( this.action == GpiOutputAction.ActiveOutput )
        {
          this.action = GpiOutputAction.Pulse;
          this.inverted = false;
        }
        else if ( this.action == GpiOutputAction.Pulse )
        {
          this.action = GpiOutputAction.Pulse;
          this.inverted = true;
        }
      }
    }
  }
}
