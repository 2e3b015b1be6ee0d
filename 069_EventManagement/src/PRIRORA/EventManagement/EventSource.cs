using System;
using System.Diagnostics;

using ProtoBuf;

using PRIRORA.AssignerLib;
using PRIRORA.EventManagement.Hosts.SourceHosts;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventManagement;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.EventManagement
{
    /// <summary>
    /// Event source is a host
    /// </summary>
    public class EventSource : EventModule<EventSourceType>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventRoutingId">the event routing ID</param>
        /// <param name="sourceRoutingId">the source routing ID</param>
        public EventSource(int eventRoutingId, int sourceRoutingId)
            : base(eventRoutingId, sourceRoutingId)
        {
            // The indicator function is resolved from the same routing pair the host uses, so LED
            // output follows this source's routing.
            this.ledFunction = Singleton<EventManager>.Instance.CreateEventSourceStateAssignerFunction(eventRoutingId, sourceRoutingId);
        }

        /// <summary>
        /// Constructor for an event source that is build from a memento
        /// </summary>
        /// <param name="eventRoutingId">the event routing ID</param>
        /// <param name="memento">the memento</param>
        /// <param name="owner">the event that is linked to this source object</param>
        public EventSource(int eventRoutingId, EventSourceMemento memento, Event owner)
            : base(memento.UniqueId, eventRoutingId, memento.RoutingId, memento.IsEnabled)
        {
            this.ledFunction = Singleton<EventManager>.Instance.CreateEventSourceStateAssignerFunction(eventRoutingId, memento.RoutingId);
            // Setting Type builds the host before the memento's host settings are applied to it.
            Type = memento.Type;
            // Types with no host, such as any unlisted type, leave Host null and the stored host
            // settings are skipped.
            if (Host != null)
            {
                this.Host.ConfigureFromMemento(memento.HostMemento, owner);
            }
        }

        /// <summary>
        /// The global trace source for this object
        /// </summary>
        private static readonly SeverityTraceSource TraceSourceInstance = new SeverityTraceSource("EventManager.EventSource", SourceLevels.Warning);

        /// <summary>
        /// The protected global trace source for the object
        /// </summary>
        protected static SeverityTraceSource TraceSource
        {
            get { return TraceSourceInstance; }
        }

        /// <summary>
        /// Event handler for when the status of this event source process changes
        /// </summary>
        public event EventHandler StatusChanged
        {
            add
            {
                EventHandler original;
                EventHandler replacement;

                do
                {
                    original = statusChanged;
                    replacement = (EventHandler)System.Delegate.Combine(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref statusChanged, replacement, original) != original);
            }
            remove
            {
                EventHandler original;
                EventHandler replacement;

                do
                {
                    original = statusChanged;
                    replacement = (EventHandler)System.Delegate.Remove(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref statusChanged, replacement, original) != original);
            }
        }

        /// <summary>
        /// Handler for when the status of the event source is changed
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="args">the event arguments</param>
        protected virtual void OnStatusChanged(object sender, EventArgs args)
        {
            // The LED shows On only while a host exists and reports a true status; no host or a
            // false status shows Off.
            this.ledFunction.SendLedStatusToDisplays((Host != null && Host.CurrentStatusBool) ? LedStatus.On : LedStatus.Off);
            statusChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Event handler for when the ignored status of this event source changes
        /// </summary>
        public event EventHandler SourceStatusIgnoredChanged
        {
            add
            {
                EventHandler original;
                EventHandler replacement;

                do
                {
                    original = sourceStatusIgnoredChanged;
                    replacement = (EventHandler)System.Delegate.Combine(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref sourceStatusIgnoredChanged, replacement, original) != original);
            }
            remove
            {
                EventHandler original;
                EventHandler replacement;

                do
                {
                    original = sourceStatusIgnoredChanged;
                    replacement = (EventHandler)System.Delegate.Remove(original, value);
                } while (System.Threading.Interlocked.CompareExchange(ref sourceStatusIgnoredChanged, replacement, original) != original);
            }
        }

        private void OnSourceStatusOverridedChanged(object sender, EventArgs args)
        {
            sourceStatusIgnoredChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Get whether this source can be tally or not
        /// </summary>
        public bool EventSourceCanBeTally
        {
            get
            {
                // Only these three types report true; every other type, including those with
                // hosts, reports false.
                switch (Type)
                {
                    case EventSourceType.GpInput:
                    case EventSourceType.MidiInput:
                    case EventSourceType.ConsoleFunction:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Build the host object for the current source type
        /// </summary>
        protected override void BuildHost()
        {
            // Handlers are detached from the outgoing host first so it can no longer drive this
            // source's LED or events once replaced.
            if (Host != null)
            {
                Host.StatusChanged -= OnStatusChanged;
                if (Host is EventSourceHost)
                {
                    ((EventSourceHost)Host).SourceStatusIgnoredChanged -= OnSourceStatusOverridedChanged;
                }
            }

            switch (Type)
            {
                case EventSourceType.GpInput:
                    // Each type maps to one host class; the two play-control types share a class
                    // and differ only in the fader start action.
                    Host = new global::EventManagement.GroupConverterPluginEventArgs(this.EventRoutingId, this.RoutingId, TraceSource);
                    break;
                case EventSourceType.MidiInput:
                    Host = new global::EventManagement.RegistryInvokerPluginEventArgs(this.EventRoutingId, this.RoutingId, TraceSource);
                    break;
                case EventSourceType.AutomationOutput:
                    Host = new global::EventManagement.CueOutputActionEventSourceHost(this.EventRoutingId, this.RoutingId, TraceSource);
                    break;
                case EventSourceType.ConsoleFunction:
                    Host = new global::EventManagement.FunctionEventSourceHost(this.EventRoutingId, this.RoutingId, TraceSource);
                    break;
                case EventSourceType.UserKey:
                    Host = new global::EventManagement.ImageTreePluginEventArgs(this.EventRoutingId, this.RoutingId, TraceSource);
                    break;
                case EventSourceType.FaderOpen:
                    Host = new global::EventManagement.FaderStartEventSourceHost(this.EventRoutingId, this.RoutingId, TraceSource, FaderStartAction.Play);
                    break;
                case EventSourceType.FaderClose:
                    Host = new global::EventManagement.FaderStartEventSourceHost(this.EventRoutingId, this.RoutingId, TraceSource, FaderStartAction.PlayLive);
                    break;
                case EventSourceType.PathControls:
                    Host = new PathControlEventSourceHost(this.EventRoutingId, this.RoutingId, TraceSource);
                    break;
                case EventSourceType.FaderFunction:
                    Host = new global::EventManagement.FaderEventSourceHost(this.EventRoutingId, this.RoutingId, TraceSource);
                    break;
                default:
                    // Unlisted types get no host, and the Host setter still prepares the old host
                    // for deletion.
                    Host = null;
                    break;
            }

            if (Host != null)
            {
                // Handlers are attached only after the new host is built and stored, so status
                // raised during Build is not forwarded.
                Host.StatusChanged += OnStatusChanged;
                if (Host is EventSourceHost)
                {
                    ((EventSourceHost)Host).SourceStatusIgnoredChanged += OnSourceStatusOverridedChanged;
                }
            }
        }

        /// <summary>
        /// Destroy this source object
        /// </summary>
        public override void Destroy()
        {
            if (Host != null)
            {
                Host.StatusChanged -= OnStatusChanged;
                if (Host is EventSourceHost)
                {
                    ((EventSourceHost)Host).SourceStatusIgnoredChanged -= OnSourceStatusOverridedChanged;
                }
                // Clearing Host prepares the host for deletion; the LED is then forced Off because
                // no further status will arrive.
                Host = null;
                // Only reached when a host existed, so destroying a host-less source sends nothing
                // to the displays.
                ledFunction?.SendLedStatusToDisplays(LedStatus.Off);
            }
        }

        /// <summary>
        /// Invoke the hosts test implementation
        /// </summary>
        /// <param name="on">is it on or off</param>
        public override void InvokeTest(bool on)
        {
            if (Host != null)
            {
                Host.InvokeTest(on);
            }
        }

        /// <summary>
        /// Create the memento of this object
        /// </summary>
        /// <returns>the memento for the object</returns>
        public EventSourceMemento CreateMemento()
        {
            // A host that is not an EventSourceHost is passed as null, so its settings are not
            // saved in the memento.
            return new EventSourceMemento(UniqueId, RoutingId, IsEnabled, Type, Host as EventSourceHost);
        }

        /// <summary>
        /// Configure the source with the settings 
        /// </summary>
        /// <param name="args">the configuration</param>
        /// <param name="newSourceOwner">the new owner of this source object (event link)</param>
        public void ConfigureFromEventArgs(ConfigureEventSourceValueEventArgs args, Event newSourceOwner)
        {
            if (Host != null)
            {
                Host.ConfigureFromEventArgs(args.Settings, newSourceOwner);
            }
        }

        /// <summary>
        /// Configure the source with the settings of the given source
        /// </summary>
        /// <param name="oldSource">the old event source</param>
        /// <param name="newSourceOwner">the new source owner</param>
        public void ConfigureFromEventSource(EventSource oldSource, Event newSourceOwner)
        {
            // Settings are copied only between sources of the same type that both have hosts;
            // otherwise the call does nothing.
            if (Host != null && oldSource != null && oldSource.Type == Type && oldSource.Host != null)
            {
                Host.ConfigureFromEventArgs(oldSource.Host.CollateEventArgsForDuplication(), newSourceOwner);
            }
        }

        /// <summary>
        /// Create the event args that represent this event source configuration
        /// </summary>
        /// <returns>the event source event args</returns>
        public EventSourceValueEventArgs CollateEventSourceValueEventArgs(ModuleCreationType creationType = ModuleCreationType.Unknown)
        {
            EventModuleHost host = Host;
            EventModuleSettingsValueEventArgs settings = null;

            if (host != null)
            {
                // Unknown is the default and leaves the host's creation type as it was; any
                // other value is written to the host before collating.
                if (creationType != ModuleCreationType.Unknown)
                {
                    host.CreationType = creationType;
                }
            }

            settings = host?.CollateEventArgs();

            // Settings from a host that are not source settings arrive here as null.
            return new EventSourceValueEventArgs(UniqueId, Type, EventSourceCanBeTally, settings as EventSourceSettingsValueEventArgs);
        }

        /// <summary>
        /// Trace an event
        /// </summary>
        /// <param name="eventType">the event type</param>
        /// <param name="id">the unique ID</param>
        /// <param name="format">the format string</param>
        /// <param name="args">the arguments</param>
        protected override void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            // Checked first so the prefixed format string is only built when the switch lets the
            // event through.
            if (EventSource.TraceSource.Switch.ShouldTrace(eventType))
            {
                EventSource.TraceSource.TraceEvent(eventType, id, BuildTraceString(format), args);
            }
        }

        /// <summary>
        /// A memento contract for the EventSource object
        /// </summary>
        [Serializable]
        [ProtoContract]
        public class EventSourceMemento : ProjectMemento
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public EventSourceMemento()
            {
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="uniqueId">the unique ID of the source object</param>
            /// <param name="routingId">the routing id of the soruce object</param>
            /// <param name="isEnabled">whether this source object is enabled or not</param>
            /// <param name="type">the type of the source object</param>
            /// <param name="host">the eventual event source host, which can be null</param>
            public EventSourceMemento(int uniqueId, int routingId, bool isEnabled, EventSourceType type, EventSourceHost host)
            {
                this.uniqueId = uniqueId;
                this.routingId = routingId;
                this.isEnabled = isEnabled;
                this.type = type;
                // The memento's host part is null when there is no host or its memento is not a
                // source host memento.
                this.hostMemento = host?.CreateMemento() as EventSourceHost.EventSourceHostMemento;
            }

            /// <summary>
            /// The unique ID
            /// </summary>
            [ProtoMember(1)]
            private readonly int uniqueId;

            /// <summary>
            /// The unique ID
            /// </summary>
            public int UniqueId { get { return uniqueId; } }

            /// <summary>
            /// The routing ID
            /// </summary>
            [ProtoMember(2)]
            private readonly int routingId;

            /// <summary>
            /// The routing ID
            /// </summary>
            public int RoutingId { get { return routingId; } }

            /// <summary>
            /// Is Enabled
            /// </summary>
            [ProtoMember(5, IsRequired = true)]
            private readonly bool isEnabled = true;

            /// <summary>
            /// Is Enabled
            /// </summary>
            public bool IsEnabled { get { return isEnabled; } }

            /// <summary>
            /// The event source type
            /// </summary>
            [ProtoMember(3)]
            private readonly EventSourceType type;

            /// <summary>
            /// The event source type
            /// </summary>
            public EventSourceType Type { get { return type; } }

            /// <summary>
            /// The eventual memento for the event source host
            /// </summary>
            [ProtoMember(4)]
            private readonly EventSourceHost.EventSourceHostMemento hostMemento;

            /// <summary>
            /// The eventual memento for the event source host
            /// </summary>
            public EventSourceHost.EventSourceHostMemento HostMemento { get { return hostMemento; } }
        }

        private EventHandler statusChanged;
        private EventHandler sourceStatusIgnoredChanged;
        private readonly AssignerLib.ReadonlyLedAssignerFunction ledFunction;
    }

    /// <summary>
    /// A value event arg for event status pulse
    /// </summary>
    public class EventStatusPulseValueEventArgs : BoolValueEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EventStatusPulseValueEventArgs()
            : base(true)
        {
        }
    }

    /// <summary>
    /// An assigner function for an event cue
    /// </summary>
    public class EventCueActionListAssignerFunction : EventManagerAssignerFunction
    {
        /// <summary>
        /// Constructor of the adder instance
        /// </summary>
        /// <param name="name">the name of the adder function</param>
        /// <param name="regularity">the regularity of the adder function</param>
        /// <param name="regular">the regularity... yes I know i've already declared that</param>
        /// <param name="index">the index of the adder function</param>
        /// <param name="eventManager">the event manager</param>
        public EventCueActionListAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, DisplayAs.EventCueActionListArray, eventManager)
        {
        }

        /// <summary>
        /// The input method for this list assigner
        /// </summary>
        /// <param name="e">the value that is to be set</param>
        protected override void Input(ValueEventArgs e)
        {
            // Inputs of any other type are ignored.
            EventCueActionValueEventArgs eventArgs = e as EventCueActionValueEventArgs;
            if (eventArgs != null)
            {
                m_eventManager.ConfigureEventCueActionFromFunction(this, eventArgs);
            }
        }
    }
}
