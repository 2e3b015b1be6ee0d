/*
 * A destination's type picks which host object, if any, does its work. Status, test, configuration
 * and collation calls are forwarded to that host when one exists. A nested memento, serializable
 * by both protobuf and the binary formatter, holds the unique id, routing id, enabled flag, type
 * and the host's own memento. The restoring constructor rebuilds a destination from that memento
 * under the event routing id the caller supplies.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using EventManagement;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.UtilsLib;

namespace PRIRORA.EventManagement
{
    public class EventDestination : EventModule<EventDestinationType>
    {
        /// <summary>
        /// At Warning level only warning, error and critical events pass the switch that TraceEvent
        /// checks.
        /// </summary>
        private static readonly SeverityTraceSource mTraceSource = new SeverityTraceSource("EventManager.EventDestination", SourceLevels.Warning);
        protected static SeverityTraceSource TraceSource { get { return mTraceSource; } }

        /// <summary>
        /// Saved data identifies each field by its explicit protobuf member number, not by its name
        /// or position, so existing numbers must not be reused or renumbered.
        /// </summary>
        [Serializable]
        [ProtoContract]
        public class EventDestinationMemento : ProjectMemento
        {
            [ProtoMember(1)]
            private readonly int previousLog;

            [ProtoMember(2)] 
            private readonly int nameCount;

            /// <summary>
            /// protobuf-net normally leaves out a value equal to its type's default, so a false
            /// flag would go unwritten and the field initializer would bring it back as true on
            /// load; IsRequired forces the flag to be written either way.
            /// </summary>
            [ProtoMember(5, IsRequired=true)]
            private readonly bool dataCount = true;

            [ProtoMember(3)]
            private readonly EventDestinationType lastCancel;

            [ProtoMember(4)]
            private readonly EventDestinationHost.EventDestinationHostMemento wrapperInstance;

            public EventDestinationMemento()
            {
            }
            public EventDestinationMemento(int uniqueId, int routingId, bool isEnabled, EventDestinationType type,
                EventDestinationHost host)
            {
                previousLog = uniqueId;
                nameCount = routingId;
                dataCount = isEnabled;
                lastCancel = type;
                // A null host, or a host whose memento is not an EventDestinationHostMemento,
                // leaves HostMemento null.
                wrapperInstance = host?.CreateMemento() as EventDestinationHost.EventDestinationHostMemento;
            }

            public int UniqueId { get { return previousLog; } }

            public int RoutingId { get { return nameCount; } }

            public bool IsEnabled { get { return dataCount; } }

            public EventDestinationType Type { get { return lastCancel; } }

            public EventDestinationHost.EventDestinationHostMemento HostMemento { get { return wrapperInstance; } }
        }

        public EventDestination(int eventRoutingId, int destinationRoutingId)
            : base(eventRoutingId, destinationRoutingId)
        {}

        /// <summary>
        /// The event routing id comes from the caller rather than the memento; the unique id,
        /// routing id and enabled flag come from the memento.
        /// </summary>
        public EventDestination(int eventRoutingId, EventDestinationMemento memento, Event owner)
            : base(memento.UniqueId, eventRoutingId, memento.RoutingId, memento.IsEnabled)
        {
            Type = memento.Type;
            // Host settings are restored only if a host exists once Type has been assigned, and
            // the owner event is passed on along with the possibly null host memento.
            if(Host != null)
                Host.ConfigureFromMemento(memento.HostMemento, owner);
        }

        protected override void BuildHost()
        {
            switch (Type)
            {
                case EventDestinationType.GpOutput:
                    Host = new FileContextPluginEventArgs(EventRoutingId, RoutingId, TraceSource);
                    break;
                case EventDestinationType.MidiOutput:
                    Host = new NetworkEditorPluginEventArgs(EventRoutingId, RoutingId, TraceSource);
                    break;
                case EventDestinationType.AutomationInput:
                    Host = new CueEventDestinationHost(EventRoutingId, RoutingId, TraceSource);
                    break;
                case EventDestinationType.ConsoleFunction:
                    Host = new FunctionEventDestinationHost(EventRoutingId, RoutingId, TraceSource);
                    break;
                case EventDestinationType.Afv:
                    Host = new AfvEventDestinationHost(EventRoutingId, RoutingId, TraceSource);
                    break;
                case EventDestinationType.FaderFunction:
                    Host = new FaderEventDestinationHost(EventRoutingId, RoutingId, TraceSource);
                    break;
                // Any other type leaves the destination with no host, and each method here that
                // forwards to Host checks for null first.
                default:
                    Host = null;
                    break;
            }
        }

        public override void Destroy()
        {
            Host = null;
        }
        
        public void SetStatus(EventArgs args)
        {
            if (Host != null)
                Host.SetCurrentStatus(args);
        }

        public override void InvokeTest(bool on)
        {
            if (Host != null)
                Host.InvokeTest(on);
        }

        #region Serialisation

        public EventDestinationMemento CreateMemento()
        {
            // A host that is not an EventDestinationHost contributes no host memento.
            return new EventDestinationMemento(UniqueId, RoutingId, IsEnabled, Type, Host as EventDestinationHost);
        }

        public void ConfigureFromEventArgs(ConfigureEventDestinationValueEventArgs args, Event newDestinationOwner)
        {
            if (Host != null)
                Host.ConfigureFromEventArgs(args.Settings, newDestinationOwner);
        }

        public void ConfigureFromEventDestination(EventDestination oldDestination, Event newDestinationOwner)
        {
            // Settings are copied only when both destinations have hosts and share a type;
            // otherwise this destination keeps its current host settings.
            if(Host != null && oldDestination!=null && oldDestination.Type==Type && oldDestination.Host != null)
                Host.ConfigureFromEventArgs(oldDestination.Host.CollateEventArgsForDuplication(), newDestinationOwner);
        }

        public EventDestinationValueEventArgs CollateEventDestinationValueEventArgs(ModuleCreationType creationType = ModuleCreationType.Unknown)
        {
            EventModuleHost host = Host;
            EventModuleSettingsValueEventArgs settings = null; 
            // An Unknown request never overwrites the host's creation type, so a host restored
            // with another type keeps it.
            if (host != null && creationType != ModuleCreationType.Unknown)
                host.CreationType = creationType;
            if (host != null)
                settings = host.CollateEventArgs();
            // With no host, or with collated settings that are not
            // EventDestinationSettingsValueEventArgs, the result carries null settings.
            return new EventDestinationValueEventArgs(UniqueId, Type, settings as EventDestinationSettingsValueEventArgs);
        }
        #endregion

        protected override void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            // Checking the switch first means BuildTraceString runs only for events the Warning
            // level lets through.
            if (TraceSource.Switch.ShouldTrace(eventType))
                TraceSource.TraceEvent(eventType, id, BuildTraceString(format), args);
        }
    }
}
