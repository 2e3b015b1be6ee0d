/*
 * Models one routable event that combines the on/off states of up to 48 sources into an active
 * flag and a tally flag, then passes those states to its destinations and LED assigner functions.
 * The sources and destinations lists, the per-source state map and the two flags all share one
 * lock. Updates follow a two-phase pattern: lists and flags change while the lock is held, then
 * handlers, notifications and slot-domain refreshes run after it is released. Changing the event
 * type swaps in one fixed source or destination. EventMemento is the protobuf snapshot used to
 * save an event and rebuild it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using ProtoBuf;
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.EventManagement.Functions;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.EventManagement
{
    public class Event
    {
        
        /// <summary>
        /// Builds an empty, enabled event with no tally source. The unique id comes from the shared
        /// static Random. The routing id is used both as the event's network slot address and as
        /// the key for the two assigner functions requested from the EventManager singleton.
        /// </summary>
        public Event(int routingId, string defaultName)
        {
            eventUniqueId = Math.Abs(random.Next());

            eventRoutingId = routingId;
            eventName = defaultName;
            IsEnabled = true;
            // int.MinValue is the "no tally source" marker. While it is set, EvaluateTrigger makes
            // the tally status follow the active state.
            EventTallySourceId = int.MinValue;
            // Both assigner functions are created from RoutingId, so the routing id must already
            // be assigned at this point.
            activeLedFunction = Singleton<EventManager>.Instance.CreateEventStateAssignerFunction(RoutingId);
            tallyStateFunction = Singleton<EventManager>.Instance.CreateEventTallyStateAssignerFunction(RoutingId);
        }

        
        /// <summary>
        /// Rebuilds an event from a saved memento. The id, name, type, trigger and tally source are
        /// copied as stored. Sources and destinations are recreated from their own mementos, with
        /// this event passed as their owner. A memento with null Sources or Destinations gives an
        /// event with none of that kind.
        /// </summary>
        public Event(EventMemento memento)
        {
            eventUniqueId = Math.Abs(memento.UniqueId);
            eventRoutingId = memento.RoutingId;
            eventName = memento.Name;
            Type = memento.Type;
            TriggerType = memento.TriggerType;
            IsEnabled = memento.IsEnabled;
            EventTallySourceId = memento.EventTallySourceId;
            activeLedFunction = Singleton<EventManager>.Instance.CreateEventStateAssignerFunction(RoutingId);
            tallyStateFunction = Singleton<EventManager>.Instance.CreateEventTallyStateAssignerFunction(RoutingId);
            var addedSources = new List<EventSource>();
            var addedDestinations = new List<EventDestination>();
            // Only the list insertions happen under the lock. Attaching is done afterwards because
            // it runs status handlers and the slot-domain update. If the memento holds more than
            // 48 of either kind, the extra entries are dropped without notice.
            lock (syncRoot)
            {
                if (memento.Sources != null)
                {
                    foreach (var sourceMemento in memento.Sources)
                    {
                        EventSource eventSource = new EventSource(RoutingId, sourceMemento, this);
                        addedSources.AddRange(AddEventSourcesInternal(eventSource));
                    }
                }

                if (memento.Destinations != null)
                {
                    foreach (EventDestination.EventDestinationMemento destinationMemento in memento.Destinations)
                    {
                        var eventDestination = new EventDestination(RoutingId, destinationMemento, this);
                        addedDestinations.AddRange(AddEventDestinationsInternal(eventDestination));
                    }
                }
            }
            
            // Attaching sources feeds each source's current host status through the trigger. A
            // restored event therefore starts with the correct active and tally state instead of
            // the default false.
            AttachEventSources(addedSources.ToArray());
            AttachEventDestinations(addedDestinations.ToArray());
        }
        
        
        public int UniqueId
        {
            get { return eventUniqueId; }
        }

        
        public int RoutingId
        {
            get { return eventRoutingId; }
        }
        
        
        /// <summary>
        /// Only gates whether OnIsActiveChanged pushes state to destinations. Changing this value
        /// does not itself re-send or re-evaluate anything.
        /// </summary>
        public bool IsEnabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
            }
        }

        
        /// <summary>
        /// NameChanged is raised only when the new value differs under string.Equals. Setting the
        /// same name again raises nothing.
        /// </summary>
        public string Name
        {
            get { return eventName; }
            set
            {
                if (!eventName.Equals(value))
                {
                    eventName = value;
                    OnNameChanged();
                }
            }
        }

        
        public event EventHandler NameChanged;

        
        private EventType eventType;

        private void OnNameChanged()
        {
            NameChanged?.Invoke(this, EventArgs.Empty);
        }

        
        public EventType Type
        {
            get { return eventType; }
            private set { eventType = value; }
        }

        
        public EventTriggerType TriggerType
        {
            get { return eventTriggerType; }
            private set { eventTriggerType = value; }
        }
        
        
        /// <summary>
        /// Both flags are read and written under syncRoot. The active flag is the result of the
        /// last EvaluateTrigger call. The tally flag follows it, or follows the chosen tally
        /// source.
        /// </summary>
        private bool tallyStatus;
        private bool active;
        
        
        
        public event EventHandler EventTallyStateChanged;

        /// <summary>
        /// Subscribers are always told about the new tally value. The tally LED function is only
        /// driven when a specific tally source is selected.
        /// </summary>
        private void OnEventTallyStateChanged(bool newTallyStatus)
        {
            EventTallyStateChanged?.Invoke(this, new BoolValueEventArgs(newTallyStatus));

            if (EventTallySourceId != int.MinValue)
            {
                tallyStateFunction.SendToDisplays(newTallyStatus ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        
        /// <summary>
        /// Holds the UniqueId of the source whose status drives the tally, or int.MinValue for
        /// none. OnModuleTypeChanged resets it when that source changes type.
        /// </summary>
        public int EventTallySourceId
        {
            get { return eventTallySourceId; }
            set
            {
                eventTallySourceId = value;
            }
        }
        
        
        
        /// <summary>
        /// Both lists keep insertion order. Index-based lookups and ConfigureFromEvent's pairing of
        /// sources with destinations depend on that order.
        /// </summary>
        private readonly List<EventSource> sources = new List<EventSource>();
        private readonly List<EventDestination> destinations = new List<EventDestination>();
        private readonly EventTallyStateAssignerFunction tallyStateFunction;
        private readonly ReadonlyLedAssignerFunction activeLedFunction;

        private int eventTallySourceId;

        /// <summary>
        /// Every list, the sourceStates map and the active/tally flags are guarded by this object.
        /// Monitor locks are re-entrant, so the nested lock calls made through the public helpers
        /// are allowed on the same thread.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// The prefix is added to the format string itself. Braces in the prefix are doubled, so
        /// they are not parsed as format items when args are applied.
        /// </summary>
        protected void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append($"{Name} ({GetType().Name} {RoutingId}): ".Replace("{", "{{").Replace("}", "}}"));
            builder.Append(format);
            trace.TraceEvent(eventType, id, builder.ToString(), args);
        }

        
        /// <summary>
        /// Tears the event down. Every source and destination is removed and destroyed, both LEDs
        /// are forced off, and the slot domain is refreshed. After that refresh the event has no
        /// routable modules, so it takes the "publish queue" branch.
        /// </summary>
        public void Destroy()
        {
            List<int> removedSources = new List<int>();
            List<int> removedDestinations = new List<int>();
            // The unique ids are snapshotted before removal, so the lists are not changed while
            // they are being enumerated.
            lock (syncRoot)
            {
                removedSources.AddRange(RemoveEventSourcesInternal(GetEventSourcesCopy().Select(source => source.UniqueId).ToArray()));
                removedDestinations.AddRange(RemoveEventDestinationsInternal(GetEventDestinationsCopy().Select(destination => destination.UniqueId).ToArray()));
            }
            // Detaching sources drops each one from sourceStates and re-evaluates the trigger.
            // This can send a final inactive state to the destinations before the LEDs are turned
            // off.
            DetachEventDestinations(removedDestinations.ToArray());
            DetachEventSources(removedSources.ToArray());
            activeLedFunction?.SendLedStatusToDisplays(LedStatus.Off);
            tallyStateFunction?.SendLedStatusToDisplays(LedStatus.Off);
            UpdateSlotDomain();
        }

        
        /// <summary>
        /// Stores the type and, for the four manager types, replaces one side of the event with a
        /// single fixed module. The receive types replace all destinations with one smart logger.
        /// The send types replace all sources with one emulated switch. Any other type changes only
        /// the stored value.
        /// </summary>
        public void SetEventType(EventType type)
        {
            List<EventSource> newSources = new List<EventSource>();
            List<EventDestination> newDestinations = new List<EventDestination>();
            List<int> removedSources = new List<int>();
            List<int> removedDestinations = new List<int>();
            lock (syncRoot)
            {
                Type = type;
                // A one-element array holding null makes AddEventDestinationsInternal create a
                // fresh destination. That destination gets the next free routing id, which is 1
                // because the list was just emptied. FirstOrDefault is null only if nothing could
                // be added.
                if (type == EventType.ReceiveFromManager)
                {
                    removedDestinations.AddRange(RemoveEventDestinationsInternal(GetEventDestinationsCopy().Select(destination => destination.UniqueId).ToArray()));
                    var changedToLogger = AddEventDestinationsInternal(new EventDestination[1]).FirstOrDefault();
                    if (changedToLogger != null)
                    {
                        changedToLogger.Type = EventDestinationType.SmartLogger;
                        newDestinations.Add(changedToLogger);
                    }
                }
                else if (type == EventType.SendToManager)
                {
                    // The send types keep the existing destinations. Only the sources are cleared
                    // and replaced by the emulated switch, which CanEditSources then locks against
                    // editing.
                    removedSources.AddRange(RemoveEventSourcesInternal(GetEventSourcesCopy().Select(source => source.UniqueId).ToArray()));
                    var changedToEmulated = AddEventSourcesInternal(new EventSource[1]).FirstOrDefault();
                    if (changedToEmulated != null)
                    {
                        changedToEmulated.Type = EventSourceType.EmulatedSwitch;
                        newSources.Add(changedToEmulated);
                    }
                }
                else if (type == EventType.SendToManagerEventHub)
                {
                    removedSources.AddRange(RemoveEventSourcesInternal(GetEventSourcesCopy().Select(source => source.UniqueId).ToArray()));
                    var changedToEmulated = AddEventSourcesInternal(new EventSource[1]).FirstOrDefault();
                    if (changedToEmulated != null)
                    {
                        changedToEmulated.Type = EventSourceType.EmulatedSwitchEventHub;
                        newSources.Add(changedToEmulated);
                    }
                }
                else if (type == EventType.ReceiveFromManagerEventHub)
                {
                    removedDestinations.AddRange(RemoveEventDestinationsInternal(GetEventDestinationsCopy().Select(destination => destination.UniqueId).ToArray()));
                    var changedToLogger = AddEventDestinationsInternal(new EventDestination[1]).FirstOrDefault();
                    if (changedToLogger != null)
                    {
                        changedToLogger.Type = EventDestinationType.SmartLoggerEventHub;
                        newDestinations.Add(changedToLogger);
                    }
                }
            }

            // Removals are processed before additions. The trigger is re-evaluated with the old
            // sources gone, and then the new source's initial status is fed in.
            DetachEventSources(removedSources.ToArray());
            DetachEventDestinations(removedDestinations.ToArray());
            AttachEventSources(newSources.ToArray());
            AttachEventDestinations(newDestinations.ToArray());
        }

        
        public void SetEventTriggerType(EventTriggerType triggerType)
        {
            TriggerType = triggerType;
        }

        
        /// <summary>
        /// Copies another event's settings and modules into this one. New modules are added through
        /// the normal add path, so they get fresh unique and routing ids instead of the old ones.
        /// </summary>
        public void ConfigureFromEvent(Event oldEvent, string amendedName = null)
        {
            Name = amendedName ?? oldEvent.Name;
            Type = oldEvent.Type;
            TriggerType = oldEvent.TriggerType;
            EventTallySourceId = oldEvent.EventTallySourceId;
            // The loop runs to the larger of the two counts, and index lookups past the end return
            // null. Example: 3 sources and 1 destination gives three passes; passes 2 and 3 add a
            // source only.
            var sourceCount = Math.Max(oldEvent.EventSourceCount(), oldEvent.EventDestinationCount());
            for(int i = 0;i < sourceCount; i++)
            {
                EventSource oldSource = oldEvent.GetEventSourceAtIndex(i);
                EventDestination oldDestination = oldEvent.GetEventDestinationAtIndex(i);
                // AddEventSource returns null once 48 sources exist, so copying into an event that
                // already has sources can silently copy fewer.
                EventSource newSource = oldSource != null ? AddEventSource() : null;
                if (newSource != null)
                {
                    newSource.Type = oldSource.Type;
                    newSource.ConfigureFromEventSource(oldSource, this);
                }
                EventDestination newDestination = oldDestination != null ? AddEventDestination() : null;
                if (newDestination != null)
                {
                    newDestination.Type = oldDestination.Type;
                    newDestination.ConfigureFromEventDestination(oldDestination, this);
                }
            }
            // After copying, the hosts of Switch sources and Logger destinations are marked as
            // duplicated.
            SetSwitchingModulesCreationType(ModuleCreationType.Duplicated);
        }

        /// <summary>
        /// Sets the creation type on the host of every Switch source and every Logger destination.
        /// Modules without a host are skipped.
        /// </summary>
        private void SetSwitchingModulesCreationType(ModuleCreationType creationType)
        {
            List<EventSource> switchingSources;
            List<EventDestination> switchingDestinations;
            lock (syncRoot)
            {
                // ToList materialises the deferred type filter while the lock is held. The host
                // assignments after it then work on a stable snapshot.
                switchingSources = FindEventSourcesByType(EventSourceType.Switch).ToList();
                switchingDestinations = FindEventDestinationsByType(EventDestinationType.Logger).ToList();
            }
            foreach(EventSource source in switchingSources) {
                var host = source.Host;
                if(host != null) {
                    host.CreationType = creationType;
                }
            }
            foreach(EventDestination destination in switchingDestinations) {
                var host = destination.Host;
                if(host != null) {
                    host.CreationType = creationType;
                }
            }
        }

        /// <summary>
        /// Keeps the event's network slot in step with its modules. If no source or destination is
        /// routable, the event is handed to the name updater's publish queue and the slot is not
        /// touched. Otherwise the slot is found, resolved in the name tree, and renamed to the
        /// event's current name.
        /// </summary>
        private void UpdateSlotDomain()
        {
            bool hasSource;
            bool hasDestination;
            lock (syncRoot)
            {
                hasSource = sources.Any(source => source.IsRoutable);
                hasDestination = destinations.Any(destination => destination.IsRoutable);
            }
            if (!(hasSource || hasDestination))
            {
                global::EventManagement.EventDomainNameUpdater.PublishQueue(this);
                return;
            }
            
            // The slot is looked up by address only when there is something routable. A missing
            // slot in that case raises the assertion and the method returns without renaming.
            Slot domain = GetSlotDomain();
            if (domain == null)
            {
                PriroraAssert.Assert(false, $"Event Slot Domain for Event {RoutingId} was null.");
                
                return;
            }
            
            global::EventManagement.EventDomainNameUpdater.ResolveTreeNode(this, domain);
            domain.Name = Name;
        }

        private Slot GetSlotDomain()
        {
            // The address is this node's local id, the Event sub-host and this event's routing id.
            // Two events with the same routing id would therefore resolve to the same slot.
            Address address = new Address(NetManager.Instance.LocalId, (ushort)SubHostID.Event, (ushort)RoutingId);
            return NetManager.Instance.Domains.GetDomain(address) as Slot;
        }

        /// <summary>
        /// Sends the new active state to the destinations, but only while the event is enabled. A
        /// disabled event still updates its active LED, so the display reflects the trigger even
        /// when nothing is routed.
        /// </summary>
        private void OnIsActiveChanged(bool isActive)
        {
            // The destination list is copied under the lock and SetStatus runs outside it.
            // Destination handlers therefore never run while syncRoot is held.
            if (IsEnabled)
            {
                TraceEvent(TraceEventType.Information, 0, "Changed state to {0}", isActive);
                List<EventDestination> destinationsCopy;
                lock (syncRoot)
                {
                    destinationsCopy = destinations.ToList();
                }
                foreach (var destination in destinationsCopy)
                {
                    destination.SetStatus(new BoolValueEventArgs(isActive));
                }
            }
            activeLedFunction.SendLedStatusToDisplays(isActive ? LedStatus.On : LedStatus.Off);
        }

        /// <summary>
        /// The single outlet for active/tally notifications, called after the lock is released.
        /// When the EventManager disallows module updates, nothing is sent. The flags have already
        /// been stored, and this method does not replay the skipped notification later.
        /// </summary>
        private void NotifyStateChanges(bool isActiveChanged, bool tallyStatusChanged, bool newIsActive, bool newTallyStatus)
        {
           if (!Singleton<EventManager>.Instance.AllowEventModuleUpdates) {
                return;
           }

           if (isActiveChanged)
           {
               OnIsActiveChanged(newIsActive);
           }
           if (tallyStatusChanged)
           {
               OnEventTallyStateChanged(newTallyStatus);
           }
        }

        /// <summary>
        /// The source and destination lists are copied under the lock, so the snapshot matches the
        /// scalar fields taken at the same time.
        /// </summary>
        public EventMemento CreateMemento()
        {
            EventMemento memento;
            lock (syncRoot)
            {
                memento = new EventMemento(UniqueId, RoutingId, Name, Type, TriggerType, IsEnabled, GetEventSourcesCopy(), GetEventDestinationsCopy(), EventTallySourceId);
            }
            return memento;
        }

        
        /// <summary>
        /// Builds the display payload. The active flag is read under the lock. The per-module
        /// arguments are gathered in a second lock section, so a change between the two sections
        /// can make the payload mix two moments.
        /// </summary>
        public EventValueEventArgs CollateEventValueEventArgs()
        {
            bool isActive;
            lock (syncRoot)
            {
                isActive = active;
            }
            // The allowed source and destination types and the edit flags depend on the current
            // Type and on the EventManager's selection. They are computed here for each call, not
            // cached.
            EventValueEventArgs args = new EventValueEventArgs(UniqueId, RoutingId, Name, Type, TriggerType, IsEnabled, isActive, CanEditSources(), CanEditDestinations(), GetAvailableSourceTypes(), GetAvailableDestinationTypes(), EventTallySourceId);
            lock (syncRoot)
            {
                foreach (EventSource source in sources)
                {
                    args.Sources.Add(source.CollateEventSourceValueEventArgs());
                }
                foreach (EventDestination destination in destinations)
                {
                    args.Destinations.Add(destination.CollateEventDestinationValueEventArgs());
                }
            }
            return args;
        }

        
        /// <summary>
        /// Hosts migrate their own data. Events saved at version 2.2 or earlier, major first, lose
        /// their TSL4 destinations. For example, 2.1 and 1.5 qualify but 2.3 does not. Removal
        /// happens after the walk, through the normal remove path, so the slot is updated.
        /// </summary>
        public void UpdateData(int oldMajorVersion, int oldMinorVersion)
        {
            // The copies let host migrations run without holding syncRoot. A host's UpdateData may
            // call back into the event.
            List<EventSource> sourcesCopy;
            List<EventDestination> destinationsCopy;
            lock (syncRoot)
            {
                sourcesCopy = GetEventSourcesCopy();
                destinationsCopy = GetEventDestinationsCopy();
            }
            // Sources are never dropped during migration; every source host migrates its own data.
            foreach (var source in sourcesCopy)
            {
                source.Host?.UpdateData(oldMajorVersion, oldMinorVersion);
            }
            var badDestinations = new List<int>();
            foreach(var destination in destinationsCopy)
            {
                if ((oldMajorVersion < 2 || (oldMajorVersion == 2 && oldMinorVersion <= 2)) && destination.Type == EventDestinationType.TSL4)
                {
                    badDestinations.Add(destination.UniqueId);
                }
                else { 
                    destination.Host?.UpdateData(oldMajorVersion,oldMinorVersion);
                }
            }
            // Ids that are not found are skipped in RemoveEventDestinationsInternal, so a
            // destination already removed by a host migration does no harm here.
            foreach (var destination in badDestinations)
            {
                RemoveEventDestination(destination);
            }
        }

        
        public override string ToString()
        {
            var builder = new StringBuilder(base.ToString());
            builder.Append(" Name: ");
            builder.Append(Name);
            builder.Append(" Id: ");
            builder.Append(UniqueId);
            builder.Append(" Type: ");
            builder.Append(Type);
            builder.Append(" Trigger Type: ");
            builder.Append(TriggerType);
            builder.Append(" Routing Id: ");
            builder.Append(RoutingId);
            builder.Append(" Tally Id: ");
            builder.Append(EventTallySourceId);

            return builder.ToString();
        }

        #region Generic Class Methods
        
        /// <summary>
        /// Returns the lowest routing id from 1 upward that no module in the list uses. Example:
        /// ids {1, 2, 4} give 3, and an empty list gives 1. The scan is linear for each candidate,
        /// which is small given the 48-module cap.
        /// </summary>
        private ushort GetNextAvailableRoutingId<T>(List<T> modules) where T : EventModule
        {
            ushort available = 0;
            int? index;
            do
            {
                available++;
                index = this.FindIndexByRoutingId(modules, available);
            } while (index != null);

            return available;
        }

        
        /// <summary>
        /// Returns null instead of throwing for out-of-range indices. ConfigureFromEvent relies on
        /// this when one list is shorter than the other.
        /// </summary>
        private T GetAtIndex<T>(List<T> modules, int index) where T : EventModule
        {
            if (index < 0 || index >= modules.Count)
            {
                return null;
            }
            return modules[index];
        }

        
        /// <summary>
        /// Linear scan that returns the first match, or null. Duplicate routing ids resolve to the
        /// earliest module.
        /// </summary>
        private int? FindIndexByRoutingId<T>(List<T> modules, int routingId) where T : EventModule
        {
            for (var i = 0; i < modules.Count; i++)
            {
                if (modules[i].RoutingId == routingId)
                {
                    return i;
                }
            }
            return null;
        }

        
        private int? FindIndexByUniqueId<T>(List<T> modules, int uniqueId) where T : EventModule
        {
            for (int i = 0; i < modules.Count; i++)
            {
                if (modules[i].UniqueId == uniqueId)
                {
                    return i;
                }
            }
            return null;
        }
        
        
        private T FindByRoutingId<T>(List<T> modules, int routingId) where T : EventModule
        {
            int? index = this.FindIndexByRoutingId(modules, routingId);
            return index != null ? this.GetAtIndex(modules, index.Value) : null;
        }
        private T FindByUniqueId<T>(List<T> modules, int uniqueId) where T : EventModule
        {
            int? index = this.FindIndexByUniqueId(modules, uniqueId);
            return index != null ? this.GetAtIndex(modules, index.Value) : null;
        }

        
        /// <summary>
        /// Uses Equals on the module type and returns the first match in list order, or null.
        /// </summary>
        private C FindByType<T, C>(List<C> modules, T type) where C : EventModule<T>
        {
            return modules.Find(module => module.Type.Equals(type));
        }

        
        /// <summary>
        /// Where is deferred. The list is read when the caller enumerates the result, not while
        /// this method's caller holds the lock.
        /// </summary>
        private IEnumerable<C> FindAllByType<T, C>(List<C> modules, T type) where C : EventModule<T>
        {
            return modules.Where(module => module.Type.Equals(type));
        }
        #endregion

        #region Event Source List Methods
        
        /// <summary>
        /// Sources are capped at MaxEventSources. Add paths check this before each insertion and
        /// drop what does not fit.
        /// </summary>
        public bool CanAddEventSource()
        {
            bool allowsMore;
            lock (syncRoot)
            {
                allowsMore = sources.Count < MaxEventSources;
            }

            return allowsMore;
        }

        
        public int EventSourceCount()
        {
            int count;
            lock (syncRoot)
            {
                count = sources.Count;
            }
            return count;
        }

        
        /// <summary>
        /// A new list holding the same source objects. Changes to the copy do not touch the event,
        /// but changes to the sources themselves do.
        /// </summary>
        public List<EventSource> GetEventSourcesCopy()
        {
            List<EventSource> copy;
            lock (syncRoot)
            {
                copy = this.sources.ToList();
            }
            return copy;
        }

        
        public EventSource GetEventSourceAtIndex(int index)
        {
            EventSource source;
            lock (syncRoot)
            {
                source = this.GetAtIndex(sources, index);
            }
            return source;
        }


        
        public int? FindEventSourceIndexByRoutingId(int routingId)
        {
            int? index;
            lock (syncRoot)
            {
                index = this.FindIndexByRoutingId(sources, routingId);
            }
            return index;
        }

        
        public int? FindEventSourceIndexByUniqueId(int uniqueId)
        {
            int? index;
            lock (syncRoot)
            {
                index = this.FindIndexByUniqueId(sources, uniqueId);
            }
            return index;
        }

        
        public EventSource FindEventSourceByRoutingId(int routingId)
        {
            EventSource source;
            lock (syncRoot)
            {
                source = this.FindByRoutingId(sources, routingId);
            }
            return source;
        }

        
        public EventSource FindEventSourceByUniqueId(int routingId)
        {
            EventSource source;
            lock (syncRoot)
            {
                source = this.FindByUniqueId(sources, routingId);
            }
            return source;
        }

        

        public EventSource FindEventSourceByType(EventSourceType sourceType)
        {
            EventSource source;
            lock (syncRoot)
            {
                source = this.FindByType(sources, sourceType);
            }

            return source;
        }

        
        public IEnumerable<EventSource> FindEventSourcesByType(EventSourceType sourceType)
        {
            IEnumerable<EventSource> foundSources;
            lock (syncRoot)
            {
                foundSources = this.FindAllByType(sources, sourceType);
            }

            return foundSources;
        }
        
        /// <summary>
        /// Send-type events own a single fixed emulated source, so source editing is disabled for
        /// them.
        /// </summary>
        private bool CanEditSources()
        {
            return Type != EventType.SendToManager && Type != EventType.SendToManagerEventHub;
        }
        #endregion
        
        /// <summary>
        /// The routing id is computed as a ushort and widened to int. With at most 48 sources it
        /// stays small.
        /// </summary>
        private int GetNextSourceRoutingId()
        {
            ushort id;
            lock (syncRoot)
            {
                id = this.GetNextAvailableRoutingId(sources);
            }
            return id;
        }

        /// <summary>
        /// A null entry means "create a new source with the next free routing id". Entries beyond
        /// the cap are skipped. Only TypeChanged is hooked here; status wiring is done in
        /// AttachEventSources after the lock is released.
        /// </summary>
        private EventSource[] AddEventSourcesInternal(params EventSource[] newSources)
        {
            List<EventSource> added =  new List<EventSource>();
            lock (syncRoot)
            {
                foreach (EventSource source in newSources)
                {
                    if (CanAddEventSource())
                    {
                        // Routing ids are chosen per insertion, so two null entries in one call
                        // get consecutive free ids.
                        EventSource validSource = source ?? new EventSource(RoutingId, GetNextSourceRoutingId());

                        sources.Add(validSource);
                        validSource.TypeChanged += OnModuleTypeChanged;
                        added.Add(validSource);
                    }
                }
            }
            return added.ToArray();
        }

        /// <summary>
        /// Subscribes the event to status and settings changes of each newly added source. It then
        /// pushes the source's current host status through the trigger, with false when there is no
        /// host. The slot domain is refreshed once if anything was added.
        /// </summary>
        private void AttachEventSources(params EventSource[] addedSources)
        {
            foreach (EventSource source in addedSources)
            {
                if(source != null) { 
                    source.StatusChanged += OnSourceStatusChanged;
                    source.SourceStatusIgnoredChanged += OnSourceSettingsChanged;
                    source.IsEnabledChanged += OnSourceSettingsChanged;
                    // This initial push is what makes a new source count in sourceStates. Without
                    // it an All or AnyOne trigger would ignore the source until its first status
                    // change.
                    OnSourceStatusChanged(source, BoolValueEventArgs.GetBoolValueEventArgs(source.Host?.CurrentStatusBool ?? false));
                }
            }
            if (addedSources.Length > 0)
            {
                UpdateSlotDomain();
            }
        }

        /// <summary>
        /// Adds one source, or a fresh one when null is passed. It returns the source that was
        /// added, or null when the cap was reached.
        /// </summary>
        internal EventSource AddEventSource(EventSource source = null)
        {
            EventSource[] newSources;
            lock (this.syncRoot)
            {
                newSources = AddEventSourcesInternal(source);
            }
            AttachEventSources(newSources);
            return newSources.FirstOrDefault();
        }

        
        /// <summary>
        /// For each unique id, the source is unhooked from TypeChanged, destroyed and removed from
        /// the list. Ids with no match are skipped. Only ids actually removed are returned, so
        /// callers detach only those.
        /// </summary>
        private int[] RemoveEventSourcesInternal(params int[] uniqueIds)
        {
            var removed = new List<int>();
            lock (syncRoot)
            {
                foreach (int eventSourceUniqueId in uniqueIds)
                {
                    // The index is recomputed for each id. Earlier RemoveAt calls shift later
                    // indices, so an index computed beforehand would be wrong.
                    int? index = this.FindEventSourceIndexByUniqueId(eventSourceUniqueId);
                    if (index != null)
                    {
                        EventSource source = this.GetEventSourceAtIndex(index.Value);
                        if (source != null)
                        {
                            source.TypeChanged -= OnModuleTypeChanged;
                            source.Destroy();
                            sources.RemoveAt(index.Value);
                            removed.Add(eventSourceUniqueId);
                        }
                    }
                }
            }
            return removed.ToArray();
        }

        /// <summary>
        /// For each removed id, the source's remembered state is dropped and the trigger is
        /// re-evaluated with no incoming status. Under a Single trigger this always makes the
        /// computed state false. Example: an active Single event whose source is removed becomes
        /// inactive.
        /// </summary>
        private void DetachEventSources(params int[] removedUniqueIds)
        {
            foreach (var uniqueId in removedUniqueIds) {
                bool isActiveChanged;
                bool statusChanged;
                bool newIsActive;
                bool newStatus;
                lock (syncRoot)
                {
                    // The status and settings handlers subscribed in AttachEventSources are not
                    // removed here.
                    this.sourceStates.Remove(uniqueId);
                    EvaluateTrigger(null, out isActiveChanged, out statusChanged);
                    newIsActive = active;
                    newStatus = tallyStatus;
                }
                // Notifications are sent once for each removed source, outside the lock, so
                // several removals can produce several state changes.
                NotifyStateChanges(isActiveChanged, statusChanged, newIsActive, newStatus);
            }
            if (removedUniqueIds.Length > 0)
            {
                UpdateSlotDomain();
            }

        }

        
        internal void RemoveEventSource(int uniqueId)
        {
            int[] removedSource;
            lock (this.syncRoot)
            {
                removedSource = RemoveEventSourcesInternal(uniqueId);
            }
            DetachEventSources(removedSource);
        }

        internal void RemoveAllEventSources()
        {
            int[] removedSources;
            lock (this.syncRoot)
            {
                var toRemoveSources = sources.Select(source => source.UniqueId).ToArray();
                removedSources = RemoveEventSourcesInternal(toRemoveSources);
            }
            DetachEventSources(removedSources);
        }

        /// <summary>
        /// Lists every source type, minus the emulated kinds this event already has. Emulated and
        /// EmulatedSwitchEventHub may occur only once in an event. The exception is when this event
        /// is selected and its selected source already has that type, so the type stays in the list
        /// for the source being edited.
        /// </summary>
        private List<EventSourceType> GetAvailableSourceTypes()
        {
            EventManager iEventManager = Singleton<EventManager>.Instance;
            bool isSelectedEvent = iEventManager.SelectedEvent?.UniqueId == UniqueId;
            EventSource source = iEventManager.SelectedEventSource;
            // With no selected source the type falls back to 0, which never matches the emulated
            // exemptions unless that enum value is 0.
            EventSourceType type = source?.Type ?? 0;

            List<EventSourceType> types = new List<EventSourceType>((EventSourceType[])Enum.GetValues(typeof(EventSourceType)));
            if ((!isSelectedEvent || type != EventSourceType.Emulated) && FindEventSourceByType(EventSourceType.Emulated) != null)
            {
                types.Remove(EventSourceType.Emulated);
            }

            if ((!isSelectedEvent || type != EventSourceType.EmulatedSwitchEventHub) && FindEventSourceByType(EventSourceType.EmulatedSwitchEventHub) != null)
            {
                types.Remove(EventSourceType.EmulatedSwitchEventHub);
            }

            return types;
        }

        #region Event Destination List Methods
        
        /// <summary>
        /// Destinations have their own cap of MaxEventDestinations, which is checked separately
        /// from the source cap.
        /// </summary>
        public bool CanAddEventDestination()
        {
            bool allowsMore;
            lock (this.syncRoot)
            {
                allowsMore = destinations.Count < MaxEventDestinations;
            }

            return allowsMore;
        }

        
        public int EventDestinationCount()
        {
            int count;
            lock (this.syncRoot)
            {
                count = destinations.Count;
            }
            return count;
        }

        
        public List<EventDestination> GetEventDestinationsCopy()
        {
            List<EventDestination> copy;
            lock (this.syncRoot)
            {
                copy = this.destinations.ToList();
            }
            return copy;
        }

        
        public EventDestination GetEventDestinationAtIndex(int index)
        {
            EventDestination destination;
            lock (this.syncRoot)
            {
                destination = this.GetAtIndex(destinations, index);
            }
            return destination;
        }


        
        public int? FindEventDestinationIndexByRoutingId(int routingId)
        {
            int? index;
            lock (this.syncRoot)
            {
                index = this.FindIndexByRoutingId(destinations, routingId);
            }
            return index;
        }

        
        public int? FindEventDestinationIndexByUniqueId(int uniqueId)
        {
            int? index;
            lock (this.syncRoot)
            {
                index = this.FindIndexByUniqueId(destinations, uniqueId);
            }
            return index;
        }

        
        public EventDestination FindEventDestinationByRoutingId(int routingId)
        {
            EventDestination destination;
            lock (this.syncRoot)
            {
                destination = this.FindByRoutingId(destinations, routingId);
            }
            return destination;
        }

        
        public EventDestination FindEventDestinationByUniqueId(int routingId)
        {
            EventDestination destination;
            lock (this.syncRoot)
            {
                destination = this.FindByUniqueId(destinations, routingId);
            }
            return destination;
        }

        

        public EventDestination FindEventDestinationByType(EventDestinationType destinationType)
        {
            EventDestination source;
            lock (this.syncRoot)
            {
                source = this.FindByType(destinations, destinationType);
            }

            return source;
        }

        
        public IEnumerable<EventDestination> FindEventDestinationsByType(EventDestinationType destinationType)
        {
            IEnumerable<EventDestination> foundDestinations;
            lock (syncRoot)
            {
                foundDestinations = this.FindAllByType(destinations, destinationType);
            }

            return foundDestinations;
        }
        
        /// <summary>
        /// Receive-type events own a single fixed logger destination, so destination editing is
        /// disabled for them.
        /// </summary>
        private bool CanEditDestinations()
        {
            return Type != EventType.ReceiveFromManager && Type != EventType.ReceiveFromManagerEventHub;
        }
#endregion

        private int GetNextDestinationRoutingId()
        {
            ushort id;
            lock (syncRoot)
            {
                id = this.GetNextAvailableRoutingId(destinations);
            }
            return id;
        }

        /// <summary>
        /// Mirrors AddEventSourcesInternal. Null entries create new destinations with the next free
        /// routing id, entries beyond the cap are dropped, and only TypeChanged is hooked.
        /// </summary>
        private EventDestination[] AddEventDestinationsInternal(params EventDestination[] newDestinations)
        {
            List<EventDestination> added = new List<EventDestination>();
            lock (syncRoot)
            {
                foreach (EventDestination destination in newDestinations)
                {
                    if (CanAddEventDestination())
                    {
                        EventDestination validDestination = destination ?? new EventDestination(RoutingId, GetNextDestinationRoutingId());

                        destinations.Add(validDestination);
                        validDestination.TypeChanged += OnModuleTypeChanged;
                        added.Add(validDestination);
                    }
                }
            }
            return added.ToArray();
        }

        /// <summary>
        /// Destinations do not feed the trigger, so attaching them only needs the slot-domain
        /// refresh. Their state is pushed later through OnIsActiveChanged.
        /// </summary>
        private void AttachEventDestinations(params EventDestination[] addedDestinations)
        {
            if (addedDestinations.Length > 0)
            {
                UpdateSlotDomain();
            }
        }

        internal EventDestination AddEventDestination(EventDestination destination = null)
        {
            EventDestination[] newDestinations;
            lock (syncRoot)
            {
                newDestinations = AddEventDestinationsInternal(destination);
            }
            AttachEventDestinations(newDestinations);
            return newDestinations.FirstOrDefault();
        }


        /// <summary>
        /// Mirrors RemoveEventSourcesInternal. Each match is unhooked, destroyed and removed; ids
        /// with no match are skipped; the ids actually removed are returned.
        /// </summary>
        private int[] RemoveEventDestinationsInternal(params int[] uniqueIds)
        {
            var removed = new List<int>();
            lock (syncRoot)
            {
                foreach (int eventDestinationUniqueId in uniqueIds)
                {
                    int? index = this.FindEventDestinationIndexByUniqueId(eventDestinationUniqueId);
                    if (index != null)
                    {
                        EventDestination destination = this.GetEventDestinationAtIndex(index.Value);
                        if (destination != null)
                        {
                            destination.TypeChanged -= OnModuleTypeChanged;
                            destination.Destroy();
                            destinations.RemoveAt(index.Value);
                            removed.Add(eventDestinationUniqueId);
                        }   
                    }
                }
            }

            return removed.ToArray();
        }

        /// <summary>
        /// Removing destinations does not change the trigger state, so only the slot domain is
        /// refreshed.
        /// </summary>
        private void DetachEventDestinations(params int[] removedUniqueIds)
        {
            if (removedUniqueIds.Length > 0)
            {
                UpdateSlotDomain();
            }
        }

        internal void RemoveEventDestination(int uniqueId)
        {
            int[] removedDestinations;
            lock (this.syncRoot)
            {
                removedDestinations = RemoveEventDestinationsInternal(uniqueId);
            }

            DetachEventDestinations(removedDestinations);
        }

        
        internal void RemoveAllEventDestinations()
        {
            int[] removedDestinations;
            lock (this.syncRoot)
            {
                var toRemoveDestinations = destinations.Select(destination => destination.UniqueId).ToArray();
                removedDestinations = RemoveEventDestinationsInternal(toRemoveDestinations);
            }

            DetachEventDestinations(removedDestinations);
        }

        /// <summary>
        /// TSL4 is never offered as a destination type. This is consistent with UpdateData removing
        /// TSL4 destinations from old saves.
        /// </summary>
        private List<EventDestinationType> GetAvailableDestinationTypes()
        {
            List<EventDestinationType> types = new List<EventDestinationType>((EventDestinationType[])Enum.GetValues(typeof(EventDestinationType)));
            types.Remove(EventDestinationType.TSL4);
            return types;
        }

        /// <summary>
        /// Recomputes the active flag from the trigger type. Single uses only the incoming status,
        /// so null gives false. All and AnyOne fold over every remembered source state. The out
        /// flags are set only when the computed value differs from the stored active flag.
        /// </summary>
        private void EvaluateTrigger(BoolValueEventArgs status, out bool isActiveChanged, out bool tallyStatusChanged)
        {
            isActiveChanged = false;
            tallyStatusChanged = false;

            lock (this.syncRoot)
            {
                var triggered = false;
                switch (TriggerType)
                {
                    // A Single trigger takes its value from the one source that just changed. It
                    // ignores the states remembered for other sources.
                    case EventTriggerType.Single:
                        if(status != null) { 
                            triggered = status.BoolValue;
                        }
                        break;
                    case EventTriggerType.All:
                        // LINQ All is true for an empty sequence. An All-triggered event with no
                        // tracked sources therefore evaluates as triggered. AnyOne on an empty map
                        // gives false.
                        triggered = sourceStates.Values.All(state => state);
                        break;
                    case EventTriggerType.AnyOne:
                        triggered = sourceStates.Values.Any(state => state);
                        break;
                }

                if (triggered != active)
                {
                    // The tally flag follows the active flag only when no tally source is set.
                    // When a tally source is set, the source handler manages the tally flag
                    // separately.
                    if (EventTallySourceId == int.MinValue)
                    {
                       tallyStatus = triggered;
                       tallyStatusChanged = true;
                    }
                    active = triggered;
                    isActiveChanged = true;
                }
            }
        }

        /// <summary>
        /// Handles a status change from an attached source. A disabled source, or a source without
        /// a host, is ignored entirely. For a source whose status is not ignored, the state is
        /// recorded and the trigger re-evaluated. Separately, if the source is the tally source,
        /// its status drives the tally flag directly.
        /// </summary>
        private void OnSourceStatusChanged(object sender, EventArgs e)
        {
            bool isActiveChanged = false;
            bool statusChanged = false;
            bool newIsActive;
            bool newStatus2;
            lock (syncRoot)
            {
                // The EventManager's inhibit counter is raised and lowered around the whole
                // update, within the same lock section.
                Singleton<EventManager>.Instance.IncrementInhibitFlag();
                // Handle new Source States
                if (sender is EventSource source)
                {
                    if (e is BoolValueEventArgs newStatus)
                    {
                        if (source.IsEnabled)
                        {
                            if (source.Host is EventSourceHost host)
                            {
                                // A source with an ignored status is left out of sourceStates. If
                                // it is the selected tally source, it can still drive the tally.
                                if (!host.SourceStatusIsIgnored)
                                {
                                    this.sourceStates[source.UniqueId] = newStatus.BoolValue;
                                    EvaluateTrigger(newStatus, out isActiveChanged, out statusChanged);
                                }
                            
                                //Modify Tally Status
                                if (source.UniqueId == EventTallySourceId && tallyStatus != newStatus.BoolValue)
                                {
                                    // Example: the tally source reports true while the event's
                                    // trigger stays false. The tally flag becomes true and only
                                    // the tally notification is sent.
                                    tallyStatus = newStatus.BoolValue;
                                    statusChanged = true;
                                }
                            }
                            else
                            {
                                TraceEvent(TraceEventType.Error,0, $"Source status changed for source without a source host. Current Source {source.UniqueId}");
                            }
                        }
                    }
                }
                newIsActive = active;
                newStatus2 = tallyStatus;
                Singleton<EventManager>.Instance.DecrementInhibitFlag(false);
            }
            NotifyStateChanges(isActiveChanged, statusChanged, newIsActive, newStatus2);
        }

        /// <summary>
        /// Handles a source being disabled, enabled, or having its status ignored or un-ignored.
        /// Excluded sources are dropped from sourceStates. Re-included sources are recorded with
        /// their host's current status. The trigger is re-evaluated in both cases.
        /// </summary>
        private void OnSourceSettingsChanged(object sender, EventArgs e)
        {
            bool isActiveChanged = false;
            bool statusChanged = false;
            bool newIsActive;
            bool newStatus;
            lock(syncRoot) 
            {
                // Handle new Source States
                if (sender is EventSource source && source.Host is EventSourceHost host)    
                {
                    // Removing the state instead of storing false matters. Under All, an excluded
                    // source must not hold the event inactive.
                    if (host.SourceStatusIsIgnored || !source.IsEnabled)
                    {
                        sourceStates.Remove(source.UniqueId);
                        EvaluateTrigger(null, out isActiveChanged, out statusChanged);
                    }
                    else if (host.CurrentStatus is BoolValueEventArgs status)
                    {
                        // Re-inclusion needs the host's CurrentStatus to be a BoolValueEventArgs.
                        // Any other type is only traced, and the source stays out of sourceStates.
                        this.sourceStates[source.UniqueId] = status.BoolValue;
                        EvaluateTrigger(status, out isActiveChanged, out statusChanged);
                    }
                    else
                    {
                        TraceEvent(TraceEventType.Error, 0, $"Source status ignored changed but source host CurrentStatus is the correct type. Current Source {source.UniqueId}");
                    }
                }
                else
                {
                    TraceEvent(TraceEventType.Error, 0, $"Source status ignored changed but not for an event source or source host");
                }
                newIsActive = active;
                newStatus = tallyStatus;
            }
            NotifyStateChanges(isActiveChanged, statusChanged, newIsActive, newStatus);
        }
        
        /// <summary>
        /// Runs when any source or destination changes type. The slot domain is refreshed because
        /// routability may have changed.
        /// </summary>
        private void OnModuleTypeChanged(object sender, EventArgs e)
        {
            UpdateSlotDomain();

            // A tally source that changes type stops being the tally source. The tally then falls
            // back to following the active flag on the next trigger change.
            if (sender is EventSource source && source.UniqueId == EventTallySourceId)
            {
                EventTallySourceId = int.MinValue;
            }
        }

        /// <summary>
        /// Protobuf-serialisable snapshot of an event. The field numbers 1–9 are the wire identity,
        /// so they must stay fixed for saved data to load.
        /// </summary>
        [Serializable]
        [ProtoContract]
        public class EventMemento : ProjectMemento
        {
            [ProtoMember(1)]
            private readonly int uniqueId;
            [ProtoMember(2)]
            private readonly int routingId;
            [ProtoMember(3)]
            private readonly string name;
            [ProtoMember(4)]
            private readonly EventType type;
            /// <summary>
            /// Sources and destinations are stored as their own mementos, created by each module's
            /// CreateMemento.
            /// </summary>
            [ProtoMember(5)]
            private readonly List<EventSource.EventSourceMemento> sources;
            [ProtoMember(6)]
            private readonly List<EventDestination.EventDestinationMemento> destinations;
            [ProtoMember(7)]
            private readonly EventTriggerType triggerType;
            /// <summary>
            /// The initialiser supplies the "no tally source" marker when field 8 is absent from
            /// the saved data.
            /// </summary>
            [ProtoMember(8)]
            private readonly int eventTallySourceId = int.MinValue;
            /// <summary>
            /// IsRequired makes protobuf-net write the flag even when it is false. A saved disabled
            /// event is therefore not read back with the initialiser's true.
            /// </summary>
            [ProtoMember(9, IsRequired = true)]
            private readonly bool isEnabled = true;

            public EventMemento()
            {
            }

            public EventMemento(int uniqueId, int routingId, string name, EventType type,
                EventTriggerType triggerType, bool isEnabled, IEnumerable<EventSource> sources, IEnumerable<EventDestination> destinations, int eventTallySourceId)
            {
                // The module mementos are built in the order of the given sequences. Restoring
                // adds them in that same order, which keeps indices and routing ids stable.
                this.sources = new List<EventSource.EventSourceMemento>();
                foreach (EventSource source in sources)
                {
                    this.sources.Add(source.CreateMemento());
                }

                this.destinations = new List<EventDestination.EventDestinationMemento>();
                foreach (EventDestination destination in destinations)
                {
                    this.destinations.Add(destination.CreateMemento());
                }
                
                this.uniqueId = uniqueId;
                this.routingId = routingId;
                this.name = name;
                this.type = type;
                this.triggerType = triggerType;
                this.isEnabled = isEnabled;
                this.eventTallySourceId = eventTallySourceId;
            }

            public int UniqueId => uniqueId;

            public int RoutingId => routingId;

            public string Name => name;

            public EventType Type => type;

            public EventTriggerType TriggerType => triggerType;

            public List<EventSource.EventSourceMemento> Sources => sources;

            public List<EventDestination.EventDestinationMemento> Destinations => destinations;

            public int EventTallySourceId => eventTallySourceId;

            public bool IsEnabled => isEnabled;
        }
        
        /// <summary>
        /// Shared by all events and used only to draw unique ids in the default constructor.
        /// </summary>
        private static readonly Random random = new Random();
        private readonly int eventUniqueId;
        private readonly int eventRoutingId;
        private bool enabled;
        private string eventName;


        
        private EventTriggerType eventTriggerType;
        

        /// <summary>
        /// Maps source UniqueId to its last reported status. Only enabled sources whose status is
        /// not ignored are present. All and AnyOne triggers are evaluated over these values.
        /// </summary>
        private readonly Dictionary<int, bool> sourceStates = new Dictionary<int, bool>();        

        /// <summary>
        /// Upper limit on sources for each event. Add paths stop silently at this count and return
        /// null or fewer modules.
        /// </summary>
        private const int MaxEventSources = 48;
        private const int MaxEventDestinations = 48;
        /// <summary>
        /// Every TraceEvent call from any event writes to this one shared trace source, using the
        /// prefix built in TraceEvent.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("EventManager.Event", SourceLevels.Information);
    }
}
