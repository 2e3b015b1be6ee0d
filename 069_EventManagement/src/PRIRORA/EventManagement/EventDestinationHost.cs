/*
 * Base for event hosts that act when their status changes. The sealed OnStatusChanged raises
 * StatusChanged, then calls the subclass Fire only if both the owning event and this destination
 * exist in the EventManager and are enabled. Tests bypass that gate by calling Fire directly with
 * a forced bool status. The nested memento base lists each destination memento subtype for both
 * protobuf and data contract serialization.
 */
using System;
using System.Diagnostics;
using ProtoBuf;
using EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UtilsLib;

namespace PRIRORA.EventManagement
{ /// <summary>
  /// Base of all event hosts that fire events.
  /// </summary>
    public abstract class EventDestinationHost : EventModuleHost
    {
        protected EventDestinationHost(Int32 eventRoutingId, Int32 destinationRoutingId, Severity.SeverityTraceSource traceSource) : base(eventRoutingId, destinationRoutingId, traceSource)
        {
        }

        protected override Boolean IsEnabled
        {
            get
            {
                // Each lookup is null-conditional, so a missing manager, event or destination
                // reads as disabled rather than throwing.
                return Singleton<EventManager>.Instance?.FindEventByRoutingId(m_eventRoutingId)?.FindEventDestinationByRoutingId(m_parentRoutingId)?.IsEnabled ?? false;
            }
        }

        protected virtual Boolean IsAllowedToFire()
        {
            var theEvent = Singleton<EventManager>.Instance.FindEventByRoutingId(m_eventRoutingId);
            var destination = theEvent?.FindEventDestinationByRoutingId(m_parentRoutingId);

            // Both the event and this destination must be enabled, and a missing one blocks
            // firing.
            return theEvent != null && theEvent.IsEnabled && destination != null && destination.IsEnabled;
        }

        /// <inheritdoc />
        public override void InvokeTest(Boolean on)
        {
            // Unlike the base InvokeTest, this leaves CurrentStatus untouched and skips the
            // enabled check. A test therefore fires even on a disabled destination and raises no
            // StatusChanged.
            Fire(BoolValueEventArgs.GetBoolValueEventArgs(on));
        }

        protected override sealed void OnStatusChanged(EventArgs status)
        {
            // Subscribers are notified before the enabled check, so they see every change even
            // when nothing fires.
            base.OnStatusChanged(status);

            if (!IsAllowedToFire())
            {
                TraceEvent(TraceEventType.Information, 0, "Not allowed to fire.");
                return;
            }

            TraceEvent(TraceEventType.Verbose, 0, "Firing");
            Fire();
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            var settingsValueEventArgs = args as EventDestinationSettingsValueEventArgs;
            if (settingsValueEventArgs != null)
            {
                // Only the enabled flag is applied, and only when the args are destination
                // settings and the destination is found; otherwise nothing changes.
                var eventDest = Singleton<EventManager>.Instance?.FindEventByRoutingId(m_eventRoutingId)?.FindEventDestinationByRoutingId(m_parentRoutingId);
                if (eventDest != null)
                {
                    eventDest.IsEnabled = settingsValueEventArgs.IsEnabled;
                }
            }
        }

        protected override void RequestStateDisplay()
        {
            // A non-bool status is shown as false, since CurrentStatusBool maps anything else to
            // false.
            Singleton<EventManager>.Instance.RequestEventDestinationStatusDisplayUpdate(m_eventRoutingId, m_parentRoutingId, CurrentStatusBool);
        }

        protected abstract void Fire(EventArgs forceStatus = null);


        /// <summary>
        /// The protobuf include tags 100 to 106 identify each subtype in serialized data, so a tag
        /// must not be reused or renumbered. A new destination memento needs both a new tag and a
        /// matching KnownType entry.
        /// </summary>
        [Serializable]
        [ProtoContract]
        [ProtoInclude(100, typeof(CueEventDestinationHost.CueEventDestinationHostMemento))]
        [ProtoInclude(101, typeof(FunctionEventDestinationHost.FunctionEventDestinationHostMemento))]
        [ProtoInclude(102, typeof(FileContextPluginEventArgs.ToolboxLoaderPluginEventArgs))]
        [ProtoInclude(103, typeof(NetworkEditorPluginEventArgs.ServerCollectionPluginEventArgs))]
        [ProtoInclude(104, typeof(MenuItemDesignerPluginEventArgs.RegistryScopePluginEventArgs))]
        [ProtoInclude(105, typeof(AfvEventDestinationHost.AfvEventDestinationHostMemento))]
        [ProtoInclude(106, typeof(FaderEventDestinationHost.FaderEventDestinationHostMemento))]
        // The data contract LZ4 form that the event manager stores with knows the same subtypes.
        [System.Runtime.Serialization.KnownType(typeof(CueEventDestinationHost.CueEventDestinationHostMemento))]
        [System.Runtime.Serialization.KnownType(typeof(FunctionEventDestinationHost.FunctionEventDestinationHostMemento))]
        [System.Runtime.Serialization.KnownType(typeof(FileContextPluginEventArgs.ToolboxLoaderPluginEventArgs))]
        [System.Runtime.Serialization.KnownType(typeof(NetworkEditorPluginEventArgs.ServerCollectionPluginEventArgs))]
        [System.Runtime.Serialization.KnownType(typeof(MenuItemDesignerPluginEventArgs.RegistryScopePluginEventArgs))]
        [System.Runtime.Serialization.KnownType(typeof(AfvEventDestinationHost.AfvEventDestinationHostMemento))]
        [System.Runtime.Serialization.KnownType(typeof(FaderEventDestinationHost.FaderEventDestinationHostMemento))]
        public abstract class EventDestinationHostMemento : EventModuleHostMemento
        {
            protected EventDestinationHostMemento()
            {
            }

            protected EventDestinationHostMemento(Int32 eventRoutingId, Int32 moduleRoutingId)
                : base(eventRoutingId, moduleRoutingId)
            {
            }
        }
    }
}
