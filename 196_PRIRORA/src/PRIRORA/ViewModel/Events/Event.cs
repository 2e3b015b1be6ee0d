/*
 * Keeps one device event's view-model state in step with the EventValueEventArgs passed in, and
 * owns the two LED assigner controls that show its state and tally state. UpdateFromEventArgs
 * copies the scalar values through the notifying setters. It then reorders, creates, updates and
 * trims the Sources and Destinations lists so they match the incoming order by UniqueId, and
 * disposes anything dropped. Load builds the LED controls inside a channel scope keyed by
 * RoutingId and binds them to the device functions. Dispose tears down the child modules and both
 * controls before the base class runs its cleanup. Every insert, move and removal on the two lists
 * happens under m_syncObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Events
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    public class Event : ContainerViewModel
    {
        /// <summary>
        /// Shared by every Event; at the default Warning level the Verbose traces in Load and
        /// Dispose are filtered out.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EventManagerVM.Event", SourceLevels.Warning);

        private readonly int m_uniqueId;
        private readonly int m_routingId;
        /// <summary>
        /// Guards inserts, moves and removals on m_sources and m_destinations; the index lookups
        /// that feed those changes run outside this lock.
        /// </summary>
        private readonly object m_syncObject = new object();

        private string m_name;
        private EventType m_type;
        private EventTriggerType m_triggerType;
        private bool m_isEnabled;
        private readonly ObservableCollection<EventSource> m_sources = new ObservableCollection<EventSource>();
        /// <summary>
        /// The writable lists stay private. Callers get the read-only wrappers created in the
        /// constructor, which reflect every change made to the underlying lists.
        /// </summary>
        private readonly ReadOnlyObservableCollection<EventSource> m_sourcesReadOnly;
        private readonly ObservableCollection<EventDestination> m_destinations = new ObservableCollection<EventDestination>();
        private readonly ReadOnlyObservableCollection<EventDestination> m_destinationsReadOnly;
        private bool m_canAlterSources;
        private bool m_canAlterDestinations;
        private IEnumerable<EventSourceType> m_availableSourceTypes;
        private IEnumerable<EventDestinationType> m_availableDestinationTypes;
        /// <summary>
        /// Backing field of EventTallySourceId; assigning it directly skips the change notification
        /// the property raises.
        /// </summary>
        public int m_eventTallySourceId;
        /// <summary>
        /// Every declared EventType value, in the order Enum.GetValues returns them, built once for
        /// the type.
        /// </summary>
        public static readonly IEnumerable<EventType> EventTypeValues = Enum.GetValues(typeof(EventType)).Cast<EventType>();
        public static readonly IEnumerable<EventTriggerType> EventTriggerTypeValues = Enum.GetValues(typeof(EventTriggerType)).Cast<EventTriggerType>();

        /// <summary>
        /// Appended to the control names in Load and passed to each created EventSource. A null
        /// argument becomes empty, so with no suffix the names are exactly EventState and
        /// EventTallyState.
        /// </summary>
        private readonly string m_assignerControlSuffix;
        private readonly LedAssignerControlViewModel m_stateAssignerControl;
        private readonly LedAssignerControlViewModel m_tallyStateAssignerControl;

        public Event(int uniqueId, int routingId, string assignerControlSuffix = null) 
        {
            m_uniqueId = uniqueId;
            m_routingId = routingId;
            m_sourcesReadOnly = new ReadOnlyObservableCollection<EventSource>(m_sources);
            m_destinationsReadOnly = new ReadOnlyObservableCollection<EventDestination>(m_destinations);
            m_assignerControlSuffix = assignerControlSuffix ?? string.Empty;
            m_stateAssignerControl = new LedAssignerControlViewModel();
            m_tallyStateAssignerControl = new LedAssignerControlViewModel();
        }

        public int UniqueId => m_uniqueId;

        public int RoutingId => m_routingId;

        public string Name
        {
            get => m_name;
            set
            {
                m_name = value;
                // Raises on every assignment, even when the value is unchanged, unlike Type and
                // TriggerType.
                OnPropertyChanged(nameof(Name));
            }
        }
        public EventType Type
        {
            get => m_type;
            set
            {
                if (value != m_type)
                {
                    m_type = value;
                    OnPropertyChanged(nameof(Type));
                }
            }
        }
        public EventTriggerType TriggerType
        {
            get => m_triggerType;
            set
            {
                if (value != m_triggerType)
                {
                    m_triggerType = value;
                    OnPropertyChanged(nameof(TriggerType));
                }
            }
        }
        public bool IsEnabled
        {
            get => m_isEnabled;
            set
            {
                m_isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public ReadOnlyObservableCollection<EventSource> Sources => m_sourcesReadOnly;

        public ReadOnlyObservableCollection<EventDestination> Destinations => m_destinationsReadOnly;

        public bool CanAlterSources
        {
            get => m_canAlterSources;
            set
            {
                m_canAlterSources = value;
                OnPropertyChanged(nameof(CanAlterSources));
            }
        }

        public bool CanAlterDestinations
        {
            get => m_canAlterDestinations;
            set
            {
                m_canAlterDestinations = value;
                OnPropertyChanged(nameof(CanAlterDestinations));
            }
        }

        public IEnumerable<EventSourceType> AvailableSourceTypes
        {
            get => m_availableSourceTypes;
            set
            {
                m_availableSourceTypes = value;
                OnPropertyChanged(nameof(AvailableSourceTypes));
            }
        }

        public IEnumerable<EventDestinationType> AvailableDestinationTypes
        {
            get => m_availableDestinationTypes;
            set
            {
                m_availableDestinationTypes = value;
                OnPropertyChanged(nameof(AvailableDestinationTypes));
            }
        }

        public int EventTallySourceId
        {
            get => m_eventTallySourceId;
            set
            {
                if (value != m_eventTallySourceId)
                {
                    m_eventTallySourceId = value;
                    OnPropertyChanged(nameof(EventTallySourceId));
                }
            }
        }

        public LedAssignerControlViewModel EventState => m_stateAssignerControl;

        public LedAssignerControlViewModel EventTallyState => m_tallyStateAssignerControl;

        /// <summary>
        /// Calls base.Load first. It then builds both LED controls inside a scope set to channel
        /// RoutingId, index 0. After that it binds each control by its ControlId to the device
        /// function of the same name for that channel and index.
        /// </summary>
        public override void Load()
        {
            base.Load();

            TraceEvent(TraceEventType.Verbose, 0, "Building State Controls ({0})", m_assignerControlSuffix);
            using (var assignerControlScope = new AssignerScope
            {
                Regularity = AssignerRegularity.Channel,
                Regular = RoutingId,
                Index = 0
            })
            {
                // With suffix "_2", the controls built are named "EventState_2" and
                // "EventTallyState_2".
                assignerControlScope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        { EventState, "EventState" + m_assignerControlSuffix },
                        { EventTallyState, "EventTallyState" + m_assignerControlSuffix }
                    });
            }

            TraceEvent(TraceEventType.Verbose, 0, "Assigning State Control ({0})", m_assignerControlSuffix);
            // Binds the configuration-side control to the device-side EventState function on
            // channel RoutingId, index 0.
            Assigner.TheAssigner.AssignById(EventState.ControlId, AssignerControlLocation.Cfg,
                new FunctionId("EventState", AssignerRegularity.Channel, RoutingId, 0),
                AssignerFunctionLocation.Device);

            TraceEvent(TraceEventType.Verbose, 0, "Assigning TallyState Control ({0})", m_assignerControlSuffix);
            Assigner.TheAssigner.AssignById(EventTallyState.ControlId, AssignerControlLocation.Cfg,
                new FunctionId("EventTallyState", AssignerRegularity.Channel, RoutingId, 0),
                    AssignerFunctionLocation.Device);
        }

        /// <summary>
        /// base.Dispose sits in finally, so the base cleanup still runs if disposing a child or
        /// destroying a control throws. When disposing is false, nothing owned here is touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                TraceEvent(TraceEventType.Verbose, 0, "Disposing: {0}", disposing);
                if (disposing)
                {
                    // Each source and destination is disposed but left in its list.
                    foreach (var source in Sources)
                    {
                        TraceEvent(TraceEventType.Verbose, 0, "Event {0} Disposing Source {0}", source.Settings?.ModuleRoutingId);
                        source.Dispose();
                    }
                    foreach (var destination in Destinations)
                    {
                        TraceEvent(TraceEventType.Verbose, 0, "Disposing Destination {0}", destination.Settings?.ModuleRoutingId);
                        destination.Dispose();
                    }
                    TraceEvent(TraceEventType.Verbose, 0, "Destroying State Control ({0})", m_assignerControlSuffix);
                    ((AssignerControlBuilderViewModel)EventState).DestroyAssignerControl();
                    TraceEvent(TraceEventType.Verbose, 0, "Destroying TallyState Control ({0})", m_assignerControlSuffix);
                    ((AssignerControlBuilderViewModel)EventTallyState).DestroyAssignerControl();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Linear scan that returns the first position whose UniqueId matches, or -1 when none
        /// does; GetOrPlaceSource treats -1 as not present.
        /// </summary>
        public int IndexOfEventSourceWithUniqueId(int uniqueId)
        {
            int result = -1;
            for (int i = 0; i < Sources.Count; i++)
            {
                if (Sources[i].UniqueId == uniqueId)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Makes the source with uniqueId sit at targetIndex and returns it. A currentIndex of -1
        /// creates and inserts a new one, an equal index reuses it in place, and any other index
        /// removes and reinserts it. For list ids [1,2,3] with id 3 (current 2) and target 0, the
        /// list becomes [3,1,2]. targetIndex must not exceed the list count, or Insert throws.
        /// </summary>
        private EventSource GetOrPlaceSource(int currentIndex, int targetIndex, int uniqueId)
        {
            EventSource result = null;

            lock (m_syncObject)
            {
                if (currentIndex == -1)
                {
                    result = new EventSource(uniqueId, false, m_assignerControlSuffix);
                    m_sources.Insert(targetIndex, result);
                }
                else if (currentIndex == targetIndex)
                {
                    result = Sources[currentIndex];
                }
                else
                {
                    result = Sources[currentIndex];
                    m_sources.RemoveAt(currentIndex);
                    m_sources.Insert(targetIndex, result);
                }
            }
            return result;
        }

        public int IndexOfEventDestinationWithUniqueId(int uniqueId)
        {
            int result = -1;
            for (int i = 0; i < Destinations.Count; i++)
            {
                if (Destinations[i].UniqueId == uniqueId)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same placement rule as GetOrPlaceSource, applied to destinations; a new destination is
        /// built from its unique id alone.
        /// </summary>
        private EventDestination GetOrPlaceDestination(int currentIndex, int targetIndex, int uniqueId)
        {
            EventDestination result = null;

            lock (m_syncObject)
            {
                if (currentIndex == -1)
                {
                    result = new EventDestination(uniqueId);
                    m_destinations.Insert(targetIndex, result);
                }
                else if (currentIndex == targetIndex)
                {
                    result = Destinations[currentIndex];
                }
                else
                {
                    result = Destinations[currentIndex];
                    m_destinations.RemoveAt(currentIndex);
                    m_destinations.Insert(targetIndex, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns without change for null args or for args carrying another event's UniqueId.
        /// Scalar values go through the property setters so bindings hear of each change. List
        /// placement then follows in one loop over the longer of the two incoming lists.
        /// </summary>
        public void UpdateFromEventArgs(EventValueEventArgs eventArgs)
        {
            if ((eventArgs == null) || (eventArgs.UniqueId != UniqueId))
                return;

            Name = eventArgs.Name;
            Type = eventArgs.Type;
            TriggerType = eventArgs.TriggerType;
            IsEnabled = eventArgs.IsEnabled;
            CanAlterSources = eventArgs.CanAlterSources;
            CanAlterDestinations = eventArgs.CanAlterDestinations;
            AvailableSourceTypes = eventArgs.AvailableEventSourceTypes;
            AvailableDestinationTypes = eventArgs.AvailableEventDestinationTypes;
            EventTallySourceId = eventArgs.EventTallySourceId;

            // Item i of each incoming list is placed at position i. Example with local source ids
            // [1,2,3] and incoming [3,1]: at i=0, id 3 moves to the front, giving [3,1,2]; at i=1,
            // id 1 is already at position 1 and is updated in place.
            for (int i = 0; i < Math.Max(eventArgs.Sources.Count, eventArgs.Destinations.Count); i++)
            {
                if (i < eventArgs.Sources.Count)
                {
                    var sourceEventArgs = eventArgs.Sources[i];
                    int index = IndexOfEventSourceWithUniqueId(sourceEventArgs.UniqueId);
                    var model = GetOrPlaceSource(index, i, sourceEventArgs.UniqueId);
                    model?.UpdateFromEventArgs(sourceEventArgs);
                }

                if (i < eventArgs.Destinations.Count)
                {
                    var destinationEventArgs = eventArgs.Destinations[i];
                    int index = IndexOfEventDestinationWithUniqueId(destinationEventArgs.UniqueId);
                    var model = GetOrPlaceDestination(index, i, destinationEventArgs.UniqueId);
                    model?.UpdateFromEventArgs(destinationEventArgs);
                }
            }

            lock (m_syncObject)
            {
                // After placement, the first entries match the incoming list, so any surplus is at
                // the tail. In the example above, id 2 is removed and disposed, leaving [3,1]. An
                // empty incoming list removes and disposes every local entry.
                while (Sources.Count > eventArgs.Sources.Count)
                {
                    // The item is read before RemoveAt so it can still be disposed after it leaves
                    // the list.
                    var source = Sources.ElementAt(eventArgs.Sources.Count);
                    m_sources.RemoveAt(eventArgs.Sources.Count);
                    source.Dispose();
                }

                while (Destinations.Count > eventArgs.Destinations.Count)
                {
                    var destnation = Destinations.ElementAt(eventArgs.Destinations.Count);
                    m_destinations.RemoveAt(eventArgs.Destinations.Count);
                    destnation.Dispose();
                }
            }

            // Setup runs on every remaining source on each update, not only on new ones;
            // destinations get no such call.
            foreach (var source in Sources)
            {
                source.Setup();
            }
        }

        /// <summary>
        /// The overload is chosen by the type of the settings argument; both stamp the request with
        /// this event's UniqueId alongside the module's id.
        /// </summary>
        public ConfigureEventSourceValueEventArgs BuildConfigureModuleEventArgs(int sourceUniqueId, EventSourceSettingsValueEventArgs settingsArgs)
        {
            return new ConfigureEventSourceValueEventArgs(UniqueId, sourceUniqueId, settingsArgs);
        }

        public ConfigureEventDestinationValueEventArgs BuildConfigureModuleEventArgs(int destinationUniqueId, EventDestinationSettingsValueEventArgs settingsArgs)
        {
            return new ConfigureEventDestinationValueEventArgs(UniqueId, destinationUniqueId, settingsArgs);
        }

        #region TenetUtils-compliant Tracing

        /// <summary>
        /// Prefixes the format with the runtime type name and ids. For example, an Event with
        /// RoutingId 5 and UniqueId 12 turns "Disposing: {0}" into "Event (5;12): Disposing: {0}",
        /// leaving the placeholders for the trace arguments.
        /// </summary>
        protected string BuildTraceString(string format)
        {
            var sb = new StringBuilder();
            sb.Append(GetType().Name ?? "");
            sb.Append($" ({RoutingId};{UniqueId}): ");
            sb.Append(format);
            return sb.ToString();
        }

        /// <summary>
        /// Checks the switch before building the prefixed string, so filtered calls do no string
        /// work.
        /// </summary>
        protected void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            if (s_trace.Switch.ShouldTrace(eventType))
            {
                s_trace.TraceEvent(eventType, id, BuildTraceString(format), args);
            }
        }
        #endregion
    }
}
