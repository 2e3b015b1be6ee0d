/*
 * Keeps the ordered list of Event objects, each holding sources and destinations, and tracks which
 * event, source and destination are selected. It saves and restores all of this as a project item.
 * Editing methods run inside IncrementInhibitFlag/DecrementInhibitFlag scopes and record the
 * display areas they changed through RequestUpdateDisplay. Those areas collect in a shared set
 * until the outermost scope ends; then a background thread drains the set and pushes fresh lists
 * to the assigner functions built in the constructor. Assigner callbacks and the
 * ConfigureXFromFunction entry points also feed this queue. Queued updates are only published once
 * StartThreads has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf.Meta;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.EventManagement.Functions;
using PRIRORA.EventManagement.Hosts.SourceHosts;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using EventManagement;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.EventManagement
{
    /**
     * An EventManager is responsible for managing the available Event objects.
     */
    public class EventManager : Singleton<EventManager>, IProjectItem
    {
        private const int firstEventIndex = 0;
        /// <summary>
        /// Caps the event list at 1024. CreateEventTriggered and DuplicateEventTriggered refuse and
        /// send a warning at this count, and UpdateInputValidity marks those two switches invalid.
        /// The internal CreateEvent and InsertEvent do not check it.
        /// </summary>
        private const int maxNumberOfEvents = 1024;
        private const string MaxNumberOfEventsReached = "The Event List is full. You must delete some Events before you can create new ones.";
        private const string CreateAnEvent = "The Event List is empty. Nothing to work on.";
        /// <summary>
        /// CheckValidDataVersion accepts project data whose major version is at most this value.
        /// Load passes both the stored major and minor version to each restored Event's UpdateData
        /// so it can convert older data.
        /// </summary>
        private const int CurrentIProjectItemMajorVersion = 3;
        public const int CurrentIProjectItemMinorVersion = 3;

        /// <summary>
        /// Guards eventList and the three selected-index fields. Recursion is allowed because
        /// members that hold the lock call other members that take it again. For example,
        /// SelectedEvent reads SelectedEventIndex inside its own read scope, and DuplicateEvent
        /// calls InsertEvent while already holding the write side.
        /// </summary>
        private readonly ReaderWriterLockSlim eventListLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private List<Event> eventList = null;

        /// <summary>
        /// The selection is stored raw and may fall outside the list, for example -1 after the last
        /// event is deleted. The matching properties clamp it on every read, so code should use the
        /// properties rather than these fields.
        /// </summary>
        private int selectedEventIndex = 0;
        private int selectedEventSourceIndex = 0;
        private int selectedEventDestinationIndex = 0;

        /// <summary>
        /// Counts entries into CommandMode.Load that have not yet returned to Reset. While it is
        /// non-zero, AllowEventModuleUpdates is false. It is separate from commandsInhibited, which
        /// only holds back display publishing.
        /// </summary>
        private uint commandModeInhibitCount = 0;

        private readonly List<AssignerFunction> assignerFunctionsList = new List<AssignerFunction>();

        /// <summary>
        /// Trigger functions are cached per source type and then per cue id, so every request for
        /// the same cue and type gets the same function. All access goes through
        /// cueTriggerEventStateDictionaryLock.
        /// </summary>
        private readonly Dictionary<EventSourceType, Dictionary<int/*cueId*/, EventTriggerAssignerFunction>> cueEventTriggers =
            new Dictionary<EventSourceType, Dictionary<int/*cueId*/, EventTriggerAssignerFunction>>();
        private readonly object cueTriggerEventStateDictionaryLock = new object();
        /// <summary>
        /// One state LED function is kept per event unique id, and sourceStatesList keys by the
        /// pair of event and source unique ids. Each dictionary has its own lock object, so a
        /// lookup in one never waits on another.
        /// </summary>
        private readonly Dictionary<int, ReadonlyLedAssignerFunction> eventStatesList = new Dictionary<int, ReadonlyLedAssignerFunction>();
        private readonly object eventStatesListLock = new object();
        private readonly Dictionary<Tuple<int, int>, ReadonlyLedAssignerFunction> sourceStatesList = new Dictionary<Tuple<int, int>, ReadonlyLedAssignerFunction>();
        private readonly object sourceStatesListLock = new object();
        private readonly Dictionary<int, EventTallyStateAssignerFunction> eventTallyStatesList = new Dictionary<int, EventTallyStateAssignerFunction>();
        private readonly object eventTallyStatesListLock = new object();

        /// <summary>
        /// True only while IProjectItem.Load is running; WaitForLoadCompletion polls it.
        /// </summary>
        private bool isReadFromCsn = false;
        /// <summary>
        /// SetUnsavedData sets this on edits, and only IProjectItem.ClearUnsavedDataFlag clears it.
        /// Load never sets it. Clear does set it indirectly through the selection setters that
        /// NewEventList calls.
        /// </summary>
        private bool needToSaveProjectData = false;

        private readonly object eventStateDisplayUpdateLock = new object();
        /// <summary>
        /// State changes queued by the RequestEventXStatusDisplayUpdate methods.
        /// DisplayEventStateListStatusChange sends the whole queue and empties it under
        /// eventStateDisplayUpdateLock.
        /// </summary>
        private readonly List<EventStateValueEventArgs> eventStateDisplayUpdates = new List<EventStateValueEventArgs>();

        private readonly AutoResetEvent eventStateWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Depth of nested inhibit scopes on any thread. Queued display updates are released only
        /// when this falls back to zero.
        /// </summary>
        private int commandsInhibited = 0;
        private readonly object commandInhibitLock = new object();

        /// <summary>
        /// Set whenever RequestUpdateDisplay queues areas, and cleared by the display thread when
        /// it takes the set. DecrementInhibitFlag signals the thread only while this flag is set,
        /// so a scope that requested nothing causes no wake-up.
        /// </summary>
        private bool updateEventGroupOnCommandExit = false;
        /// <summary>
        /// An AutoResetEvent, so several Set calls made before the thread waits collapse into one
        /// wake-up. Nothing is lost by this, because the thread takes the whole pending set at
        /// once.
        /// </summary>
        private readonly AutoResetEvent updateEventGroupThreadWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Display areas waiting for refresh. A HashSet lets repeated requests within one scope
        /// cause a single refresh. The display thread swaps in a new set instead of clearing this
        /// one, so it can work through the old set outside itemsToUpdateLock.
        /// </summary>
        private HashSet<ItemsToUpdate> itemsToUpdate = new HashSet<ItemsToUpdate>();
        private readonly object itemsToUpdateLock = new object();

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("EventManager", SourceLevels.Information);
        private static readonly SeverityTraceSource projectItemTraceSource = new SeverityTraceSource("EventManager.Project");
        private readonly static EventManagerCommands methodProvider = new EventManagerCommands("EventManager", "Commands relating to the EventManagement namespace.");
        /// <summary>
        /// Registers with the project Client for command-mode changes and persistence, registers
        /// the debug command, builds the assigner functions, and starts with an empty list. The
        /// assigner function fields are filled before any display work can run, because every
        /// Update method sends through them. The empty list is built inside an inhibit scope so its
        /// display requests form one batch.
        /// </summary>
        public EventManager()
        {
            Client clientForProjectItem = ProjectLib.Project.Instance.Client;

            clientForProjectItem.CommandModeChanged += OnCommandModeChanged;
            // A protobuf model and a data-contract type list are both registered.
            // GetSerializationScheme always answers DataContractBinaryLz4Compressed, whatever the
            // file version.
            clientForProjectItem.AddProjectItem(this, MementoSerializationScheme.DataContractBinaryLz4Compressed, false);
            clientForProjectItem.AddProtoBufSerialization(this, CreateProtoBufModel());
            clientForProjectItem.AddDataContractLz4Serialization(this, new List<Type> { typeof(EventManagerMemento) });
            clientForProjectItem.RegisterItemSerializationSchemeCallback(this, GetSerializationScheme);

            // Commands
            AddCommands();

            CreateAssignerFunctions();

            IncrementInhibitFlag();
            NewEventList();       // Initialise with an empty list
            DecrementInhibitFlag();
        }

        private void AddCommands()
        {
            // The DebugTriggerFunctions command writes the cached trigger functions to the verbose
            // trace.
            methodProvider.AddCmd(new Cmd("DebugTriggerFunctions", "Display all trigger functions created", DumpEventTriggerFunctions));
            Interp.Instance.AddCmd(methodProvider);        // register command set
        }

        private int FirstEventIndex
        {
            get { return firstEventIndex; }
        }

        /// <summary>
        /// Evaluates to -1 when the list is empty.
        /// </summary>
        private int LastEventIndex
        {
            get { return InternalEventListCount - 1; }
        }

        /// <summary>
        /// The setter is public and the getter internal, so outside code can supply these objects
        /// but only this assembly reads them.
        /// </summary>
        public IIOActionProvider IOActionProvider { internal get; set; }
        public Hosts.AudioServerInterfaces.IEventManagerPathAccessor PathAccessor { internal get; set; }

        private int SelectedEventIndex
        {
            // Clamps the stored index to 0..count-1. With 3 events and a stored value of 7 it
            // returns 2. With an empty list Min gives -1 and Max lifts that to 0, so it returns 0
            // even though no event exists; SelectedEvent checks Count for that case.
            get { using (eventListLock.Read("SelectedEventIndex")) { return Math.Max(0, Math.Min(InternalEventListCount - 1, selectedEventIndex)); } }
            // Changing the event resets source and destination selection to 0 so they point into
            // the new event. Those nested setters each mark data unsaved and queue their own
            // display areas.
            set
            {
                using (eventListLock.Write("SelectedEventIndex"))
                {
                    selectedEventIndex = value;
                    SelectedEventSourceIndex = 0;
                    SelectedEventDestinationIndex = 0;
                }
                SetUnsavedData();
                RequestUpdateDisplay(ItemsToUpdate.SelectedEvent);
            }
        }

        private int SelectedEventSourceIndex
        {
            // Clamps to the selected event's source count and returns 0 when no event is selected.
            // With 2 sources and a stored value of 5 it returns 1. With no sources it also returns
            // 0.
            get { using (eventListLock.Read("SelectedEventSourceIndex")) { Event evt = SelectedEvent; return evt == null ? 0 : Math.Max(0, Math.Min(evt.EventSourceCount() - 1, selectedEventSourceIndex)); } }
            set
            {
                using (eventListLock.Write("SelectedEventSourceIndex"))
                {
                    selectedEventSourceIndex = value;
                }
                SetUnsavedData();
                RequestUpdateDisplay(ItemsToUpdate.SelectedEvent, ItemsToUpdate.SelectedEventSource);
            }

        }

        private int SelectedEventDestinationIndex
        {
            // Same clamping as the source index, but against the selected event's destination
            // count.
            get { using (eventListLock.Read("SelectedEventDestinationIndex")) { Event evt = SelectedEvent; return evt == null ? 0 : Math.Max(0, Math.Min(evt.EventDestinationCount() - 1, selectedEventDestinationIndex)); } }
            set
            {
                SetUnsavedData();
                using (eventListLock.Write("SelectedEventDestinationIndex"))
                {
                    selectedEventDestinationIndex = value;
                }
                SetUnsavedData();
                RequestUpdateDisplay(ItemsToUpdate.SelectedEvent, ItemsToUpdate.SelectedEventDestination);
            }
        }

        public Event SelectedEvent
        {
            // Null only when the list is empty. Otherwise the clamped SelectedEventIndex always
            // lands inside the list.
            get { using (eventListLock.Read("SelectedEvent")) { return eventList.Count > 0 ? eventList[SelectedEventIndex] : null; } }
        }

        public EventSource SelectedEventSource
        {
            get { using (eventListLock.Read("SelectedEventSource")) { Event evt = SelectedEvent; return evt != null ? evt.GetEventSourceAtIndex(SelectedEventSourceIndex) : null; } }
        }

        public EventDestination SelectedEventDestination
        {
            get { using (eventListLock.Read("SelectedEventDestination")) { Event evt = SelectedEvent; return evt != null ? evt.GetEventDestinationAtIndex(SelectedEventDestinationIndex) : null; } }
        }

        public bool AllowEventModuleUpdates
        {
            // False while any entry into CommandMode.Load has not yet been matched by a
            // Load-to-Reset change.
            get { return commandModeInhibitCount == 0u; }
        }

        /// <summary>
        /// Returns true when the index is unusable (negative or at least the count). Callers
        /// therefore test !CheckEventIndex(...) to mean the index is valid.
        /// </summary>
        private bool CheckEventIndex(int eventIndex)
        {
            return eventIndex < 0 || eventIndex >= InternalEventListCount;
        }

        /// <summary>
        /// Also returns true when the event index itself is invalid, because evt is then null.
        /// </summary>
        private bool CheckEventSourceIndex(int eventIndex, int eventSourceIndex)
        {
            Event evt = CheckEventIndex(eventIndex) ? null : eventList[eventIndex];
            return evt == null || eventSourceIndex < 0 || eventSourceIndex >= evt.EventSourceCount();
        }

        private bool CheckEventDestinationIndex(int eventIndex, int eventDestinationIndex)
        {
            Event evt = CheckEventIndex(eventIndex) ? null : eventList[eventIndex];
            return evt == null || eventDestinationIndex < 0 || eventDestinationIndex >= evt.EventDestinationCount();
        }

        /// <summary>
        /// Builds an event with an incremented "New Event" name and a fresh routing id, inserts it
        /// after the selection (which selects it), and returns its unique id.
        /// </summary>
        internal int CreateEvent()
        {
            Event evt = CreateEvent("New Event");

            InsertEvent(evt);
            return evt.UniqueId;
        }

        private void DeleteSelectedEvent()
        {
            // Expects a non-empty list, because SelectedEvent is dereferenced.
            // DeleteEventTriggered checks the count before calling this.
            DeleteEvent(SelectedEvent.UniqueId);
        }

        private void DuplicateSelectedEvent()
        {
            DuplicateEvent(SelectedEvent.UniqueId);
        }

        /// <summary>
        /// Adds the event and selects it, all under the write side, so no reader sees the new event
        /// before the selection moves to it.
        /// </summary>
        private void InsertEvent(Event evt)
        {
            using (eventListLock.Write("InsertEvent"))
            {
                IncrementInhibitFlag();
                try
                {
                    // This comparison with FirstEventIndex (0) is true only for an empty list,
                    // where Insert after the selection has no anchor, so the event is appended and
                    // selected at 0.
                    if (InternalEventListCount <= FirstEventIndex)
                    {
                        this.eventList.Add(evt);
                        RequestUpdateDisplay(ItemsToUpdate.SelectedEvent);
                        SelectedEventIndex = FirstEventIndex;
                    }
                    else
                    {
                        // Inserts right after the selected event and advances the selection onto
                        // it. With 5 events and index 2 selected, the event goes to index 3, and
                        // ++ reads the clamped 2 and writes 3.
                        this.eventList.Insert(SelectedEventIndex + 1, evt);
                        ++SelectedEventIndex;
                    }

                    RequestUpdateDisplay(ItemsToUpdate.EventList);
                }
                finally
                {
                    // Runs in finally so the inhibit scope closes even if the insert throws. If it
                    // did not, display updates would stay held back.
                    DecrementInhibitFlag();
                    SetUnsavedData();
                }
            }
        }

        /// <summary>
        /// Returns the lowest positive routing id that no event uses. With ids {1, 2, 4} in use,
        /// the loop tries 1 and 2, finds them taken, and returns 3. The scan holds the read side,
        /// so the list can't change under it.
        /// </summary>
        private int CreateEventRoutingId()
        {
            int nextEventRoutingId = 0;
            using (eventListLock.Read("CreateEventRoutingId"))
            {
                // we start routing ids at 1
                do
                {
                    nextEventRoutingId++;
                } while (FindEventByRoutingId(nextEventRoutingId) != null);
            }

            PriroraAssert.Assert(nextEventRoutingId >= 0, "EventManager.CreateEventRoutingId() shouldn't return -ve id");
            return nextEventRoutingId;
        }

        private Event CreateEvent(string name = "New Event")
        {
            // The name is made unique against the current list before the Event exists. The
            // routing id is then taken from CreateEventRoutingId, so the new event never reuses
            // one.
            string newName = BuildIncrementedName(name);
            Event evt = new Event(CreateEventRoutingId(), newName);

            return evt;
        }

        /// <summary>
        /// Calls Destroy on each existing event before replacing the list. It does not touch the
        /// selection fields, so its callers (NewEventList and Load) set those afterwards. Both
        /// callers hold the write side.
        /// </summary>
        private void CleanEventList()
        {
            if (this.eventList != null)
            {
                foreach (Event evt in this.eventList)
                {
                    evt.Destroy();
                }
            }

            this.eventList = new List<Event>();

            RequestUpdateDisplay(ItemsToUpdate.EventList);
        }

        /// <summary>
        /// Replaces the list with an empty one and resets all three selections to 0. The setters
        /// mark data unsaved and queue their display areas.
        /// </summary>
        private void NewEventList()
        {
            using (eventListLock.Write("NewEventList"))
            {
                CleanEventList();            // Initialise with an empty list.
                SelectedEventIndex = FirstEventIndex;
                SelectedEventSourceIndex = 0;
                SelectedEventDestinationIndex = 0;
            }
        }

        /// <summary>
        /// Reads the count under the read side. It is called freely from inside write scopes, which
        /// recursion allows.
        /// </summary>
        internal int InternalEventListCount { get { using (eventListLock.Read("EventListLength")) { return this.eventList.Count; } } }

        /// <summary>
        /// The ids are copied into a new list while the read lock is held, so the result is a
        /// snapshot that does not read the live list later.
        /// </summary>
        internal IEnumerable<int> EventIds { get { using (eventListLock.Read("EventIds")) { return eventList.Select(evt => evt.UniqueId).ToList(); } } }

        public Event FindEventByUniqueId(int uniqueId)
        {
            using (eventListLock.Read("FindEventByUniqueId")) { return eventList.Find(delegate (Event evt) { return evt.UniqueId == uniqueId; }); }
        }

        public Event FindEventByRoutingId(int routingId)
        {
            using (eventListLock.Read("FindEventByRoutingId")) { return eventList.Find(delegate (Event evt) { return evt.RoutingId == routingId; }); }
        }

        private List<Event> FindEventsByType(EventType type)
        {
            using (eventListLock.Read("FindEventByRoutingId")) { return eventList.FindAll(delegate (Event evt) { return evt.Type == type; }); }
        }

        /// <summary>
        /// Generic over the enum type so one method serves both source and destination types. The
        /// value is converted with Enum.ToObject. Any other T throws NotSupportedException. The
        /// result is a new list built under the read side.
        /// </summary>
        private IEnumerable<Event> FindEventsWithModulesOfType<T>(T modType)
        {
            using (eventListLock.Read("FindEventsWithModulesOfType"))
            {
                if (typeof(T) == typeof(EventDestinationType)) { return eventList.FindAll(evt => (evt.FindEventDestinationByType((EventDestinationType)Enum.ToObject(typeof(EventDestinationType), modType)) != null)); }
                if (typeof(T) == typeof(EventSourceType)) { return eventList.FindAll(evt => (evt.FindEventSourceByType((EventSourceType)Enum.ToObject(typeof(EventSourceType), modType)) != null)); }

                throw new NotSupportedException("Unable to convert value to the type: " + typeof(T).ToString());
            }
        }

        /// <summary>
        /// Returns the position of the event with this unique id, or null when none has it. Callers
        /// use null to log and skip.
        /// </summary>
        internal int? FindIndexByUniqueId(int uniqueId)
        {
            int? ret = null;
            using (eventListLock.Read("FindIndexByUniqueId"))
            {
                int index = eventList.FindIndex(delegate (Event evt) { return evt.UniqueId == uniqueId; });
                if (index != -1)
                    ret = index;
            }
            return ret;
        }

        /// <summary>
        /// Returns the name unchanged when no event has exactly that name. Otherwise it returns
        /// "name (n)" with the lowest free n. With "New Event" and "New Event (1)" present, found
        /// holds 2 events, (1) is taken, and it returns "New Event (2)".
        /// </summary>
        public string BuildIncrementedName(string name)
        {
            using (eventListLock.Read("BuildIncrementedName"))
            {
                // StartsWith also collects names such as "New Event X". They never match a
                // candidate, but they widen the range of suffixes the loop tries.
                List<Event> found = eventList.FindAll(evt => evt.Name.StartsWith(name));
                if (found.FirstOrDefault(evt => evt.Name.Equals(name)) == null) return name;
                for (int index = 1; index <= found.Count; index++)
                {
                    String newName = String.Format("{0} ({1})", name, index);
                    if (found.FirstOrDefault(evt => evt.Name.Equals(newName)) == null) return newName;
                }

                return String.Format("{0} ({1})", name, found.Count + 1);
            }
        }

        internal void SelectEvent(int uniqueId)
        {
            // Does nothing when the event is already selected. It expects a non-empty list,
            // because SelectedEvent is dereferenced.
            if (SelectedEvent.UniqueId != uniqueId)
            {
                using (eventListLock.Write("SelectEvent"))
                {
                    IncrementInhibitFlag();
                    try
                    {
                        int? index = FindIndexByUniqueId(uniqueId);
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, "Select event index {0}", index);
                        // Returning from inside try still runs the finally block, so the inhibit
                        // scope is closed on both the found and the not-found paths.
                        if (index != null) { SelectedEventIndex = (int)index; return; }

                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to select.");
                    }
                    finally
                    {
                        DecrementInhibitFlag();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the event by unique id and queues every display area that could show it. An
        /// unknown id still queues EventList and marks data unsaved.
        /// </summary>
        internal void DeleteEvent(int uniqueId)
        {
            using (eventListLock.Write("DeleteEvent"))
            {
                IncrementInhibitFlag();
                try
                {
                    int? index = FindIndexByUniqueId(uniqueId);
                    // Areas are chosen from the event's module types before it is removed, so each
                    // list that showed one of its modules is refreshed afterwards.
                    List<ItemsToUpdate> updates = new List<ItemsToUpdate>() { ItemsToUpdate.EventList };

                    if (index != null)
                    {
                        if (index == SelectedEventIndex)
                            updates.Add(ItemsToUpdate.SelectedEvent);

                        Event evt = this.eventList[(int)index];
                        if (evt.FindEventSourceByType(EventSourceType.AutomationOutput) != null)
                            updates.Add(ItemsToUpdate.CueOutputActions);

                        if (evt.FindEventDestinationByType(EventDestinationType.AutomationInput) != null)
                            updates.Add(ItemsToUpdate.CueInputActions);

                        if (evt.FindEventSourceByType(EventSourceType.UserKey) != null)
                            updates.Add(ItemsToUpdate.UserKeys);

                        if (evt.FindEventSourceByType(EventSourceType.FaderOpen) != null || evt.FindEventSourceByType(EventSourceType.FaderClose) != null)
                            updates.Add(ItemsToUpdate.FaderStarts);

                        if (evt.FindEventDestinationByType(EventDestinationType.Afv) != null)
                            updates.Add(ItemsToUpdate.AudioFollowVideos);

                        if (evt.FindEventSourceByType(EventSourceType.PathControls) != null)
                            updates.Add(ItemsToUpdate.PathControls);

                        this.eventList[(int)index].Destroy();
                        this.eventList.RemoveAt((int)index);
                        // The index is only adjusted when the selected event was last. With 3
                        // events and index 2 selected, deleting it sets the selection to 1.
                        // Deleting an earlier event leaves the stored index unchanged, so the
                        // selection moves to the event that followed. Deleting the only event
                        // stores -1, which reads back as 0.
                        if (index == SelectedEventIndex && SelectedEventIndex > LastEventIndex)
                            SelectedEventIndex = LastEventIndex;
                    }

                    RequestUpdateDisplay(updates.ToArray());
                }
                finally
                {
                    DecrementInhibitFlag();
                    SetUnsavedData();
                }
            }
        }

        /// <summary>
        /// Copies an event found by unique id. An unknown id does nothing except mark data unsaved.
        /// </summary>
        internal void DuplicateEvent(int uniqueId)
        {
            using (eventListLock.Write("DuplicateEvent"))
            {
                IncrementInhibitFlag();
                try
                {
                    int? index = FindIndexByUniqueId(uniqueId);
                    Event source = index == null ? null : this.eventList[(int)index];
                    if (source != null)
                    {
                        // The copy gets its own routing id from CreateEvent. ConfigureFromEvent
                        // then fills it from the source, with a name built from the source's name;
                        // for example, a source named "Mic" yields "Mic (1)" when that name is
                        // free.
                        Event evt = CreateEvent("New Event");
                        evt.ConfigureFromEvent(source, BuildIncrementedName(source.Name));
                        // InsertEvent places the copy after the currently selected event, not
                        // necessarily after the source, and selects it. It runs nested inside this
                        // write scope.
                        InsertEvent(evt);
                        EventRouteCopier.DeleteImage(source, evt);

                        // EventList and SelectedEvent are missing here because InsertEvent already
                        // queued them. This list only adds module-specific areas.
                        List<ItemsToUpdate> updates = new List<ItemsToUpdate>();

                        if (evt.FindEventSourceByType(EventSourceType.AutomationOutput) != null)
                            updates.Add(ItemsToUpdate.CueOutputActions);

                        if (evt.FindEventDestinationByType(EventDestinationType.AutomationInput) != null)
                            updates.Add(ItemsToUpdate.CueInputActions);

                        if (evt.FindEventSourceByType(EventSourceType.UserKey) != null)
                            updates.Add(ItemsToUpdate.UserKeys);

                        if (evt.FindEventSourceByType(EventSourceType.FaderOpen) != null || evt.FindEventSourceByType(EventSourceType.FaderClose) != null)
                            updates.Add(ItemsToUpdate.FaderStarts);

                        if (evt.FindEventDestinationByType(EventDestinationType.Afv) != null)
                            updates.Add(ItemsToUpdate.AudioFollowVideos);

                        if (evt.FindEventSourceByType(EventSourceType.PathControls) != null)
                            updates.Add(ItemsToUpdate.PathControls);

                        RequestUpdateDisplay(updates.ToArray());
                    }
                }
                finally
                {
                    DecrementInhibitFlag();
                    SetUnsavedData();
                }
            }
        }

        /// <summary>
        /// Renames the event and refreshes the event list, the selected view when it is selected,
        /// and each module list that lists this event through one of its sources or destinations.
        /// </summary>
        internal void SetEventName(int uniqueId, string name)
        {
            IncrementInhibitFlag();
            try
            {
                int? index = FindIndexByUniqueId(uniqueId);
                if (index != null)
                {
                    this.eventList[(int)index].Name = name;
                    List<ItemsToUpdate> updates = new List<ItemsToUpdate>() { ItemsToUpdate.EventList };

                    if (index == SelectedEventIndex)
                        updates.Add(ItemsToUpdate.SelectedEvent);

                    Event evt = this.eventList[(int)index];
                    if ((evt.FindEventSourceByType(EventSourceType.UserKey)) != null)
                        updates.Add(ItemsToUpdate.UserKeys);

                    if (evt.FindEventSourceByType(EventSourceType.FaderOpen) != null || evt.FindEventSourceByType(EventSourceType.FaderClose) != null)
                        updates.Add(ItemsToUpdate.FaderStarts);

                    if (evt.FindEventDestinationByType(EventDestinationType.Afv) != null)
                        updates.Add(ItemsToUpdate.AudioFollowVideos);

                    if (evt.FindEventSourceByType(EventSourceType.PathControls) != null)
                        updates.Add(ItemsToUpdate.PathControls);

                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to rename.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        /// <summary>
        /// Only the event list and, when it is the selected event, the selected view are refreshed.
        /// Enabling does not mark data unsaved here.
        /// </summary>
        internal void SetEventEnabled(int uniqueId, bool enable)
        {
            IncrementInhibitFlag();
            try
            {
                int? index = FindIndexByUniqueId(uniqueId);
                if (index != null)
                {
                    this.eventList[(int)index].IsEnabled = enable;
                    List<ItemsToUpdate> updates = new List<ItemsToUpdate>() { ItemsToUpdate.EventList };

                    if (index == SelectedEventIndex)
                        updates.Add(ItemsToUpdate.SelectedEvent);

                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to enable.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        internal void SetEventType(int uniqueId, EventType type)
        {
            IncrementInhibitFlag();
            try
            {
                int? index = FindIndexByUniqueId(uniqueId);
                if (index != null)
                {
                    // The old type is kept so areas tied to either the old or the new type are
                    // refreshed. For example, changing a UserKey event to another type still
                    // refreshes UserKeys so the event leaves that list.
                    EventType orig = this.eventList[(int)index].Type;
                    this.eventList[(int)index].SetEventType(type);
                    List<ItemsToUpdate> updates = new List<ItemsToUpdate>() { ItemsToUpdate.EventList };

                    // Changing the type of the selected event refreshes its source and destination
                    // views too, since SetEventType may change what they show.
                    if (index == SelectedEventIndex)
                    {
                        updates.Add(ItemsToUpdate.SelectedEvent);
                        updates.Add(ItemsToUpdate.SelectedEventSource);
                        updates.Add(ItemsToUpdate.SelectedEventDestination);
                    }

                    if (orig == EventType.PathControl || type == EventType.PathControl)
                        updates.Add(ItemsToUpdate.CueInputActions);

                    if (orig == EventType.FaderStarts || type == EventType.FaderStarts)
                        updates.Add(ItemsToUpdate.CueOutputActions);

                    if (orig == EventType.UserKey || type == EventType.UserKey)
                        updates.Add(ItemsToUpdate.UserKeys);

                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to assign Type.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        internal void SetEventTriggerType(int uniqueId, EventTriggerType triggerType)
        {
            IncrementInhibitFlag();
            try
            {
                int? index = FindIndexByUniqueId(uniqueId);
                if (index != null)
                {
                    this.eventList[(int)index].SetEventTriggerType(triggerType);
                    List<ItemsToUpdate> updates = new List<ItemsToUpdate>() { ItemsToUpdate.EventList };

                    if (index == SelectedEventIndex)
                        updates.Add(ItemsToUpdate.SelectedEvent);

                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to assign Trigger Type.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        /// <summary>
        /// Int32.MinValue stands for "no tally source" in this class. The host flags below are
        /// applied to the currently selected source, not to a source looked up by the given id.
        /// </summary>
        internal void SetEventSourceTallyId(int uniqueId, int eventSourceTallySourceId)
        {
            IncrementInhibitFlag();
            try
            {
                int? index = FindIndexByUniqueId(uniqueId);
                if (index != null)
                {
                    this.eventList[(int)index].EventTallySourceId = eventSourceTallySourceId;
                    List<ItemsToUpdate> updates = new List<ItemsToUpdate>() { ItemsToUpdate.EventList };

                    if (index == SelectedEventIndex)
                        updates.Add(ItemsToUpdate.SelectedEvent);

                    // When the source is not driven by an EventSourceHost, only a warning is
                    // traced, but the event's tally id has already been written above.
                    if (SelectedEventSource != null && SelectedEventSource.Host is EventSourceHost host)
                    {
                        // A real id must match the selected source's unique id. Otherwise nothing
                        // is changed on the host and an error is traced.
                        if (eventSourceTallySourceId != Int32.MinValue && SelectedEventSource.UniqueId != eventSourceTallySourceId)
                        {
                            // Sanity Check
                            traceSource.TraceEvent(TraceEventType.Error, 0, $"Attempting to set source tally of {eventSourceTallySourceId} on different selected source of {SelectedEventSource.UniqueId}");
                        }
                        else if (SelectedEventSource.EventSourceCanBeTally)
                        {
                            // Ignoring source status is only switched on here. Clearing the tally
                            // id turns SourceIsEventTally off but leaves the ignored state as it
                            // was.
                            if (eventSourceTallySourceId != Int32.MinValue)
                                host.SetSourceStatusIsIgnored(true);
                            host.SourceIsEventTally = !(eventSourceTallySourceId == Int32.MinValue);

                            updates.Add(ItemsToUpdate.SelectedEventSource);
                        }
                        else
                            traceSource.TraceEvent(TraceEventType.Error, 0, $"Invalid source type {SelectedEventSource.Type} for tally source.");
                    }
                    else
                        traceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to find event source host to set SourceStatusIsIgnored");


                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to set tally source ID.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        /// <summary>
        /// Adds a source to the event with this unique id and returns it, or null when no such
        /// event exists. Data is marked unsaved in either case.
        /// </summary>
        internal EventSource CreateEventSourceInEvent(int uniqueId)
        {
            EventSource newEventSource = null;

            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    newEventSource = evt.AddEventSource(null);
                    // SelectedEvent can't be null here because evt was found in the list. The new
                    // source is last, so count - 1 selects it.
                    if (uniqueId == SelectedEvent.UniqueId)
                        SelectedEventSourceIndex = evt.EventSourceCount() - 1;

                    List<ItemsToUpdate> updates = new List<ItemsToUpdate> { ItemsToUpdate.EventList };

                    if (SelectedEvent.UniqueId == evt.UniqueId)
                    {
                        updates.Add(ItemsToUpdate.SelectedEvent);
                        updates.Add(ItemsToUpdate.SelectedEventSource);
                    }

                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to add Source.");
            }
            finally
            {
                DecrementInhibitFlag();
                SetUnsavedData();
            }

            return newEventSource;
        }

        /// <summary>
        /// Changes the type of one source. The old type is kept so lists tied to either type are
        /// refreshed.
        /// </summary>
        internal void SetEventSourceType(int uniqueId, int sourceUniqueId, EventSourceType sourceType)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    int? matchIndex = evt.FindEventSourceIndexByUniqueId(sourceUniqueId);

                    EventSource eventSource = matchIndex == null ? null : evt.GetEventSourceAtIndex((int)matchIndex);
                    if (eventSource != null)
                    {
                        EventSourceType origType = eventSource.Type;
                        eventSource.Type = sourceType;
                        List<ItemsToUpdate> updates = new List<ItemsToUpdate> { ItemsToUpdate.EventList };

                        if (SelectedEvent.UniqueId == uniqueId)
                        {
                            updates.Add(ItemsToUpdate.SelectedEvent);

                            // Compares an int with an int?, which is true only when matchIndex has
                            // a value equal to the selection.
                            if (SelectedEventSourceIndex == matchIndex)
                                updates.Add(ItemsToUpdate.SelectedEventSource);
                        }

                        if (origType == EventSourceType.AutomationOutput || sourceType == EventSourceType.AutomationOutput)
                            updates.Add(ItemsToUpdate.CueOutputActions);

                        if (origType == EventSourceType.UserKey || sourceType == EventSourceType.UserKey)
                            updates.Add(ItemsToUpdate.UserKeys);

                        if (origType == EventSourceType.FaderOpen || origType == EventSourceType.FaderClose ||
                            sourceType == EventSourceType.FaderOpen || sourceType == EventSourceType.FaderClose)
                            updates.Add(ItemsToUpdate.FaderStarts);

                        if (origType == EventSourceType.PathControls || sourceType == EventSourceType.PathControls)
                            updates.Add(ItemsToUpdate.PathControls);

                        RequestUpdateDisplay(updates.ToArray());
                    }
                    else
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find EventSource to modify.");
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to modify Source.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        internal void RemoveEventSourceFromEvent(int uniqueId, int sourceUniqueId)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    int? matchIndex = evt.FindEventSourceIndexByUniqueId(sourceUniqueId);
                    // The type is read before removal because the source is gone afterwards. It is
                    // None when the id is not in this event, and RemoveEventSource is still called
                    // with that id.
                    EventSourceType sourceType = matchIndex != null ? evt.GetEventSourceAtIndex((int)matchIndex).Type : EventSourceType.None;

                    // If the removed source was the event's tally source, the tally id is reset to
                    // Int32.MinValue so it does not name a missing source.
                    if (evt.EventTallySourceId == sourceUniqueId)
                        evt.EventTallySourceId = Int32.MinValue;

                    evt.RemoveEventSource(sourceUniqueId);
                    int count = evt.EventSourceCount();
                    // The getter already clamps to the new count, so this branch only fires when
                    // no sources are left. It then stores -1, which reads back as 0.
                    if (uniqueId == SelectedEvent.UniqueId && SelectedEventSourceIndex >= count)
                        SelectedEventSourceIndex = count - 1;

                    List<ItemsToUpdate> updates = new List<ItemsToUpdate> { ItemsToUpdate.EventList };

                    if (SelectedEvent.UniqueId == evt.UniqueId)
                    {
                        updates.Add(ItemsToUpdate.SelectedEvent);
                        updates.Add(ItemsToUpdate.SelectedEventSource);
                    }

                    if (sourceType == EventSourceType.AutomationOutput)
                        updates.Add(ItemsToUpdate.CueOutputActions);

                    if (sourceType == EventSourceType.UserKey)
                        updates.Add(ItemsToUpdate.UserKeys);

                    if (sourceType == EventSourceType.FaderOpen || sourceType == EventSourceType.FaderClose)
                        updates.Add(ItemsToUpdate.FaderStarts);

                    if (sourceType == EventSourceType.PathControls)
                        updates.Add(ItemsToUpdate.PathControls);

                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to remove Source.");
            }
            finally
            {
                DecrementInhibitFlag();
                SetUnsavedData();
            }
        }

        /// <summary>
        /// Applies settings from a display to one source. An unknown source id does nothing, apart
        /// from closing the scope and marking data unsaved.
        /// </summary>
        public void ConfigureEventSource(int eventUniqueId, int sourceUniqueId, ConfigureEventSourceValueEventArgs args)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(eventUniqueId);
                if (evt != null)
                {
                    int? matchIndex = evt.FindEventSourceIndexByUniqueId(sourceUniqueId);
                    EventSource eventSource = matchIndex == null ? null : evt.GetEventSourceAtIndex((int)matchIndex);
                    if (eventSource != null)
                    {
                        // True when the enable state is about to change. If the source is enabled
                        // and the settings say disabled, !true == false gives true; if both are
                        // enabled, !true == true gives false. Only a change refreshes the event
                        // list and selected event.
                        bool previousEnable = !eventSource.IsEnabled == args.Settings.IsEnabled;
                        eventSource.ConfigureFromEventArgs(args, evt);

                        List<ItemsToUpdate> updates = new List<ItemsToUpdate>();
                        if (previousEnable)
                            updates.Add(ItemsToUpdate.EventList);

                        if (evt.UniqueId == SelectedEvent.UniqueId)
                        {
                            updates.Add(ItemsToUpdate.SelectedEventSource);
                            if (previousEnable)
                                updates.Add(ItemsToUpdate.SelectedEvent);
                        }

                        if (eventSource.Type == EventSourceType.AutomationOutput)
                            updates.Add(ItemsToUpdate.CueOutputActions);

                        if (eventSource.Type == EventSourceType.UserKey)
                            updates.Add(ItemsToUpdate.UserKeys);

                        if (eventSource.Type == EventSourceType.FaderOpen || eventSource.Type == EventSourceType.FaderClose)
                            updates.Add(ItemsToUpdate.FaderStarts);

                        if (eventSource.Type == EventSourceType.PathControls)
                            updates.Add(ItemsToUpdate.PathControls);

                        RequestUpdateDisplay(updates.ToArray());
                    }
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to configure Source.");
            }
            finally
            {
                DecrementInhibitFlag();
                SetUnsavedData();
            }
        }

        /// <summary>
        /// Selects a source, first moving the event selection to its event if needed.
        /// </summary>
        internal void SelectEventSource(int uniqueId, int sourceUniqueId)
        {
            IncrementInhibitFlag();


            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    // SelectEvent resets the source index to 0 before the found index is applied.
                    // If the source id is not found, the new event is left with its first source
                    // selected.
                    if (uniqueId != SelectedEvent.UniqueId)
                        SelectEvent(uniqueId);

                    int? index = evt.FindEventSourceIndexByUniqueId(sourceUniqueId);
                    if (index != null)
                        SelectedEventSourceIndex = (int)index;
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to remove Source.");

                // An empty request still marks an update pending, so the display thread reruns
                // UpdateInputValidity. The setters above have already queued their own areas.
                RequestUpdateDisplay(Array.Empty<ItemsToUpdate>());
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        /// <summary>
        /// Passes a test value to one source. It neither marks data unsaved nor queues any display
        /// area, and an unknown source id is ignored without a trace.
        /// </summary>
        internal void TestEventSource(int uniqueId, int sourceUniqueId, bool value)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    int? matchIndex = evt.FindEventSourceIndexByUniqueId(sourceUniqueId);
                    EventSource eventSource = matchIndex == null ? null : evt.GetEventSourceAtIndex((int)matchIndex);
                    if (eventSource != null)
                        eventSource.InvokeTest(value);
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to test Source.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        /// <summary>
        /// Mirrors CreateEventSourceInEvent for destinations: it adds one, selects it when its
        /// event is selected, and returns null for an unknown event.
        /// </summary>
        internal EventDestination CreateEventDestinationInEvent(int uniqueId)
        {
            EventDestination newEventDestination = null;

            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    newEventDestination = evt.AddEventDestination(null);
                    if (uniqueId == SelectedEvent.UniqueId)
                        SelectedEventDestinationIndex = evt.EventDestinationCount() - 1;

                    List<ItemsToUpdate> updates = new List<ItemsToUpdate> { ItemsToUpdate.EventList };

                    if (SelectedEvent.UniqueId == evt.UniqueId)
                    {
                        updates.Add(ItemsToUpdate.SelectedEvent);
                        updates.Add(ItemsToUpdate.SelectedEventDestination);
                    }

                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to add Destination.");
            }
            finally
            {
                DecrementInhibitFlag();
                SetUnsavedData();
            }

            return newEventDestination;
        }

        /// <summary>
        /// Mirrors SetEventSourceType. Only the cue-input and audio-follow-video lists depend on
        /// destination type.
        /// </summary>
        internal void SetEventDestinationType(int uniqueId, int destUniqueId, EventDestinationType destType)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    int? matchIndex = evt.FindEventDestinationIndexByUniqueId(destUniqueId);
                    EventDestination eventDest = matchIndex == null ? null : evt.GetEventDestinationAtIndex((int)matchIndex);
                    if (eventDest != null)
                    {
                        EventDestinationType origType = eventDest.Type;
                        eventDest.Type = destType;

                        List<ItemsToUpdate> updates = new List<ItemsToUpdate> { ItemsToUpdate.EventList };

                        if (SelectedEvent.UniqueId == uniqueId)
                        {
                            updates.Add(ItemsToUpdate.SelectedEvent);
                            if (SelectedEventDestinationIndex == matchIndex)
                                updates.Add(ItemsToUpdate.SelectedEventDestination);
                        }

                        if (origType == EventDestinationType.AutomationInput || destType == EventDestinationType.AutomationInput)
                            updates.Add(ItemsToUpdate.CueInputActions);

                        if (origType == EventDestinationType.Afv || destType == EventDestinationType.Afv)
                            updates.Add(ItemsToUpdate.AudioFollowVideos);

                        RequestUpdateDisplay(updates.ToArray());
                    }
                    else
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find EventDestination to modify.");
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to modify Destination.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        internal void RemoveEventDestinationFromEvent(int uniqueId, int destUniqueId)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    int? matchIndex = evt.FindEventDestinationIndexByUniqueId(destUniqueId);
                    EventDestinationType destType = matchIndex != null ? (EventDestinationType)evt.GetEventDestinationAtIndex((int)matchIndex).Type : EventDestinationType.None;

                    evt.RemoveEventDestination(destUniqueId);
                    int count = evt.EventDestinationCount();
                    // As with sources, the clamped getter makes this fire only when no
                    // destinations remain, storing -1.
                    if (uniqueId == SelectedEvent.UniqueId && SelectedEventDestinationIndex >= count)
                        SelectedEventDestinationIndex = count - 1;

                    List<ItemsToUpdate> updates = new List<ItemsToUpdate> { ItemsToUpdate.EventList };

                    if (SelectedEvent.UniqueId == evt.UniqueId)
                    {
                        updates.Add(ItemsToUpdate.SelectedEvent);
                        updates.Add(ItemsToUpdate.SelectedEventDestination);
                    }

                    if (destType == EventDestinationType.AutomationInput)
                        updates.Add(ItemsToUpdate.CueInputActions);

                    if (destType == EventDestinationType.Afv)
                        updates.Add(ItemsToUpdate.AudioFollowVideos);

                    RequestUpdateDisplay(updates.ToArray());
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to remove Destination.");
            }
            finally
            {
                DecrementInhibitFlag();
                SetUnsavedData();
            }
        }

        public void ConfigureEventDestination(int eventUniqueId, int destinationUniqueId, ConfigureEventDestinationValueEventArgs args)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(eventUniqueId);
                if (evt != null)
                {
                    int? matchIndex = evt.FindEventDestinationIndexByUniqueId(destinationUniqueId);
                    EventDestination eventDestination = matchIndex == null ? null : evt.GetEventDestinationAtIndex((int)matchIndex);
                    if (eventDestination != null)
                    {
                        // Same change test as in ConfigureEventSource: it is true only when the
                        // settings flip the destination's enabled state.
                        bool previousEnable = !eventDestination.IsEnabled == args.Settings.IsEnabled;

                        eventDestination.ConfigureFromEventArgs(args, evt);

                        List<ItemsToUpdate> updates = new List<ItemsToUpdate>();
                        if (previousEnable)
                            updates.Add(ItemsToUpdate.EventList);

                        if (evt.UniqueId == SelectedEvent.UniqueId)
                        {
                            updates.Add(ItemsToUpdate.SelectedEventDestination);
                            if (previousEnable)
                                updates.Add(ItemsToUpdate.SelectedEvent);
                        }

                        if (eventDestination.Type == EventDestinationType.AutomationInput)
                            updates.Add(ItemsToUpdate.CueInputActions);

                        if (eventDestination.Type == EventDestinationType.Afv)
                            updates.Add(ItemsToUpdate.AudioFollowVideos);

                        RequestUpdateDisplay(updates.ToArray());
                    }
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to configure Destination.");
            }
            finally
            {
                DecrementInhibitFlag();
                SetUnsavedData();
            }
        }

        internal void SelectEventDestination(int uniqueId, int destUniqueId)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    // As in SelectEventSource, selecting another event first resets the
                    // destination index to 0.
                    if (uniqueId != SelectedEvent.UniqueId)
                        SelectEvent(uniqueId);

                    int? index = evt.FindEventDestinationIndexByUniqueId(destUniqueId);
                    if (index != null)
                        SelectedEventDestinationIndex = (int)index;
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to remove Source.");

                RequestUpdateDisplay(Array.Empty<ItemsToUpdate>());
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        /// <summary>
        /// Passes a test value to one destination with no display update and no unsaved mark.
        /// </summary>
        internal void TestEventDestination(int uniqueId, int destUniqueId, bool value)
        {
            IncrementInhibitFlag();
            try
            {
                Event evt = FindEventByUniqueId(uniqueId);
                if (evt != null)
                {
                    int? matchIndex = evt.FindEventDestinationIndexByUniqueId(destUniqueId);
                    EventDestination eventDest = matchIndex == null ? null : evt.GetEventDestinationAtIndex((int)matchIndex);
                    if (eventDest != null)
                        eventDest.InvokeTest(value);
                }
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find Event to test Destination.");
            }
            finally
            {
                DecrementInhibitFlag();
            }
        }

        #region Assigner Functions

        /// <summary>
        /// The action switches are kept in fields so their handlers can light LEDs and send
        /// warnings, and so UpdateInputValidity can mark each one valid or invalid.
        /// </summary>
        private AssignerFunction createEventAssignerFunction;
        private AssignerFunction duplicateEventAssignerFunction;
        private AssignerFunction deleteEventAssignerFunction;
        private AssignerFunction addEventSourceAssignerFunction;
        private AssignerFunction addEventDestinationAssignerFunction;
        private AssignerFunction removeEventSourceAssignerFunction;
        private AssignerFunction removeEventDestinationAssignerFunction;

        /// <summary>
        /// Status and list functions. Each Update method in the Status region sends to exactly one
        /// of these (two for fader starts).
        /// </summary>
        private EventListDisplayAssignerFunction eventListDisplayAssignerFunction;
        private EventStateListDisplayAssignerFunction eventStateListDisplayAssignerFunction;
        private EventCueActionListAssignerFunction cueInputActionsListAssignerFunction;
        private EventCueActionListAssignerFunction cueOutputActionsListAssignerFunction;
        private UserKeysListDisplayAssignerFunction userKeysListAssignerFunction;
        private EventModulePathListAssignerFunction faderStartOpensListAssignerFunction;
        private EventModulePathListAssignerFunction faderStartClosesListAssignerFunction;
        private EventModulePathListAssignerFunction afvListAssignerFunction;
        private EventModulePathListAssignerFunction pathControlAssignerFunction;

        private SelectedEventAssignerFunction selectedEventAssignerFunction;
        private SelectedEventSourceAssignerFunction selectedEventSourceAssignerFunction;
        private SelectedEventDestinationAssignerFunction selectedEventDestinationAssignerFunction;

        /// <summary>
        /// Action entries are switches that call the XTriggered handlers. Status entries receive
        /// this manager. The four path-list entries also get a change callback that applies edits
        /// arriving through them to the events.
        /// </summary>
        private void CreateAssignerFunctions()
        {
            /*
             * Actions
             */
            assignerFunctionsList.Add(createEventAssignerFunction =
                new EventTriggerSwitchAssignerFunction("EventManagerNew", AssignerRegularity.EventManager, 0, 0,
                                                        new string[] { "New", "New Event" }, CreateEventTriggered, null, null, LedStatus.On));
            assignerFunctionsList.Add(duplicateEventAssignerFunction =
                new EventTriggerSwitchAssignerFunction("EventManagerDuplicate", AssignerRegularity.EventManager, 0, 0,
                                                        new string[] { "Duplicate", "Duplicate Event" }, DuplicateEventTriggered, null, null, LedStatus.On));
            assignerFunctionsList.Add(deleteEventAssignerFunction =
                new EventTriggerSwitchAssignerFunction("EventManagerDelete", AssignerRegularity.EventManager, 0, 0,
                                                        new string[] { "Delete", "Delete Event" }, DeleteEventTriggered, null, null, LedStatus.On));
            assignerFunctionsList.Add(addEventSourceAssignerFunction =
                new EventTriggerSwitchAssignerFunction("EventManagerAddSource", AssignerRegularity.EventManager, 0, 0,
                                                        new string[] { "Add", "Add Source" }, AddEventSourceTriggered, null, null, LedStatus.On));
            assignerFunctionsList.Add(addEventDestinationAssignerFunction =
                new EventTriggerSwitchAssignerFunction("EventManagerAddDestination", AssignerRegularity.EventManager, 0, 0,
                                                        new string[] { "Add", "Add Destination" }, AddEventDestinationTriggered, null, null, LedStatus.On));
            assignerFunctionsList.Add(removeEventSourceAssignerFunction =
                new EventTriggerSwitchAssignerFunction("EventManagerRemoveSource", AssignerRegularity.EventManager, 0, 0,
                                                        new string[] { "Remove", "Remove Source" }, RemoveEventSourceTriggered, null, null, LedStatus.On));
            assignerFunctionsList.Add(removeEventDestinationAssignerFunction =
                new EventTriggerSwitchAssignerFunction("EventManagerRemoveDestination", AssignerRegularity.EventManager, 0, 0,
                                                        new string[] { "Remove", "Remove Destination" }, RemoveEventDestinationTriggered, null, null, LedStatus.On));
            // MIDI reset is only added to the list and keeps no field, since nothing else here
            // sends to it.
            assignerFunctionsList.Add(
                new EventTriggerSwitchAssignerFunction("MidiReset", AssignerRegularity.EventManager, 0, 0, new string[] { "Reset", "MIDI Reset" }, MidiResetTriggered, null, null, LedStatus.On));

            /*
             * Status
             */
            assignerFunctionsList.Add(eventListDisplayAssignerFunction = new EventListDisplayAssignerFunction("EventManagerList", AssignerRegularity.EventManager, 0, 0, this));
            assignerFunctionsList.Add(eventStateListDisplayAssignerFunction = new EventStateListDisplayAssignerFunction("EventManagerStateList", AssignerRegularity.EventManager, 0, 0, this));
            assignerFunctionsList.Add(selectedEventAssignerFunction = new SelectedEventAssignerFunction("EventManagerSelected", AssignerRegularity.EventManager, 0, 0, this));
            assignerFunctionsList.Add(selectedEventSourceAssignerFunction = new SelectedEventSourceAssignerFunction("EventManagerSelectedSource", AssignerRegularity.EventManager, 0, 0, this));
            assignerFunctionsList.Add(selectedEventDestinationAssignerFunction = new SelectedEventDestinationAssignerFunction("EventManagerSelectedDestination", AssignerRegularity.EventManager, 0, 0, this));
            assignerFunctionsList.Add(cueInputActionsListAssignerFunction = new EventCueActionListAssignerFunction("EventManagerCueInputActions", AssignerRegularity.EventManager, 0, 0, this));
            assignerFunctionsList.Add(cueOutputActionsListAssignerFunction = new EventCueActionListAssignerFunction("EventManagerCueOutputActions", AssignerRegularity.EventManager, 0, 0, this));
            assignerFunctionsList.Add(userKeysListAssignerFunction = new UserKeysListDisplayAssignerFunction("EventManagerUserKeys", AssignerRegularity.EventManager, 0, 0, this));
            assignerFunctionsList.Add(faderStartOpensListAssignerFunction = new EventModulePathListAssignerFunction("EventManagerFaderStartOpens", AssignerRegularity.EventManager, 0, 0, this, FaderStartOpensChanged));
            assignerFunctionsList.Add(faderStartClosesListAssignerFunction = new EventModulePathListAssignerFunction("EventManagerFaderStartCloses", AssignerRegularity.EventManager, 0, 0, this, FaderStartClosesChanged));
            assignerFunctionsList.Add(afvListAssignerFunction = new EventModulePathListAssignerFunction("EventManagerAFVs", AssignerRegularity.EventManager, 0, 0, this, AfvsChanged));
            assignerFunctionsList.Add(pathControlAssignerFunction = new EventModulePathListAssignerFunction("EventManagerPathControls", AssignerRegularity.EventManager, 0, 0, this, PathControlsChanged));
        }

        /// <summary>
        /// Chooses the single or list form by argument type. Any other argument type is ignored.
        /// Opens and closes share this path and differ only in the function passed.
        /// </summary>
        private void FaderStartsChanged(AssignerFunction assignerFunction, ValueEventArgs args)

        {
            if (args is EventModulePathValueEventArgs)
                ConfigureEventFaderStartFromFunction(assignerFunction, args as EventModulePathValueEventArgs);
            else if (args is EventModulePathListValueEventArgs)
                ConfigureEventFaderStartsFromFunction(assignerFunction, args as EventModulePathListValueEventArgs);
        }

        private void FaderStartOpensChanged(ValueEventArgs e)
        {
            FaderStartsChanged(faderStartOpensListAssignerFunction, e);
        }

        private void FaderStartClosesChanged(ValueEventArgs e)
        {
            FaderStartsChanged(faderStartClosesListAssignerFunction, e);
        }

        /// <summary>
        /// Same dispatch as FaderStartsChanged, for audio-follow-video destinations.
        /// </summary>
        private void AfvsChanged(ValueEventArgs e)
        {
            if (e is EventModulePathValueEventArgs)
                ConfigureEventAfvFromFunction(afvListAssignerFunction, e as EventModulePathValueEventArgs);
            else if (e is EventModulePathListValueEventArgs)
                ConfigureEventAfvsFromFunction(afvListAssignerFunction, e as EventModulePathListValueEventArgs);
        }

        /// <summary>
        /// Same dispatch for path-control sources.
        /// </summary>
        private void PathControlsChanged(ValueEventArgs e)
        {
            if (e is EventModulePathValueEventArgs)
                ConfigurePathEventFromFunction(pathControlAssignerFunction, e as EventModulePathValueEventArgs);
            else if (e is EventModulePathListValueEventArgs)
                ConfigurePathEventsFromFunction(pathControlAssignerFunction, e as EventModulePathListValueEventArgs);
        }

        #region CreateEventTriggerAssignerFunction
        /// <summary>
        /// Returns one shared trigger function per source type and cue id. It is created on first
        /// request and reused after that. Only UserKey and PathControls sources get one. Other
        /// types return null, and callers must handle that. actionChannel applies only when the
        /// function is first created.
        /// </summary>
        internal EventTriggerAssignerFunction CreateEventTriggerAssignerFunction(int cueId, EventSourceType eventSourceType, int actionChannel = 0)
        {
            string name = string.Empty;
            // The function name depends on the source type. Any other type returns null before the
            // lock is taken.
            switch (eventSourceType)
            {
                case EventSourceType.UserKey:
                    name = "TriggerEvent";
                    break;
                case EventSourceType.PathControls:
                    name = "TriggerPathControlEvent";
                    break;
                default:
                    return null;
            }

            lock (cueTriggerEventStateDictionaryLock)
            {
                if (!cueEventTriggers.TryGetValue(eventSourceType, out Dictionary<int, EventTriggerAssignerFunction> eventScopeCue))
                {
                    eventScopeCue = new Dictionary<int, EventTriggerAssignerFunction>();
                    cueEventTriggers.Add(eventSourceType, eventScopeCue);
                }

                // actionChannel is only used here, so a later call with a different channel still
                // gets the function made first.
                if (!eventScopeCue.ContainsKey(cueId))
                    eventScopeCue[cueId] = new EventTriggerAssignerFunction(name, AssignerRegularity.Cue, cueId, actionChannel);

                // The dump runs inside the lock, so it sees a consistent dictionary.
                if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))  // To avoid the overhead of calling a function that is not in calltrace output.
                    DumpEventTriggerFunctions();

                return eventScopeCue[cueId];
            }
        }

        #endregion

        #region CreateEventStateAssignerFunction

        /// <summary>
        /// Returns the one shared state LED function for this event, creating it on first request.
        /// </summary>
        internal ReadonlyLedAssignerFunction CreateEventStateAssignerFunction(int eventUniqueId)
        {
            lock (eventStatesListLock)
            {
                if (!eventStatesList.TryGetValue(eventUniqueId, out ReadonlyLedAssignerFunction readonlyLedAssignerFunc))
                {
                    eventStatesList[eventUniqueId] = new ReadonlyLedAssignerFunction("EventState", AssignerRegularity.Cue, eventUniqueId, 0, LedStatus.On);
                }

                return eventStatesList[eventUniqueId];
            }
        }

        #endregion

        #region CreateEventSourceStateAssignerFunction
        internal ReadonlyLedAssignerFunction CreateEventSourceStateAssignerFunction(int eventUniqueId, int eventSourceUniqueId)
        {
            lock (sourceStatesListLock)
            {
                // Tuple compares by value, so two calls with the same pair of ids find the same
                // entry.
                Tuple<int, int> key = new Tuple<int, int>(eventUniqueId, eventSourceUniqueId);
                if (!sourceStatesList.TryGetValue(key, out ReadonlyLedAssignerFunction readonlyLedAssignerFunc))
                {
                    sourceStatesList[key] = new ReadonlyLedAssignerFunction("EventSourceState", AssignerRegularity.Cue, eventUniqueId, eventSourceUniqueId, LedStatus.On);
                }

                return sourceStatesList[key];
            }
        }
        #endregion

        #region EventTallyStateAssignerFunction
        /// <summary>
        /// Returns the one shared tally-state function for this event, creating it on first
        /// request, and dumps the cache at Verbose level.
        /// </summary>
        internal EventTallyStateAssignerFunction CreateEventTallyStateAssignerFunction(int eventUniqueId)
        {
            lock (eventTallyStatesListLock)
            {
                if (!eventTallyStatesList.TryGetValue(eventUniqueId, out EventTallyStateAssignerFunction readonlyLedAssignerFunc))
                {
                    eventTallyStatesList[eventUniqueId] = new EventTallyStateAssignerFunction("EventTallyState", AssignerRegularity.Cue, eventUniqueId, 0);
                }

                if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))  // To avoid the overhead of calling a function that is not in calltrace output.
                    DumpEventTallyStateFunctions();

                return eventTallyStatesList[eventUniqueId];
            }
        }

        #endregion
        /// <summary>
        /// Writes every cached trigger function, grouped by source type, at Verbose level.
        /// </summary>
        private void DumpEventTriggerFunctions()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Dumping Event Trigger Functions");
            foreach (KeyValuePair<EventSourceType, Dictionary<int, EventTriggerAssignerFunction>> outer in cueEventTriggers)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, $"\tEvent Source Type: '{outer.Key}'");
                foreach (KeyValuePair<int, EventTriggerAssignerFunction> inner in outer.Value)
                {
                    EventTriggerAssignerFunction function = inner.Value;
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, $"\t\tEvent Id: '{inner.Key}'");
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, $"\t\tFunction: '{function.Regularity}' '{function.Regular}' '{function.Index}'");
                }
            }
        }
        private void DumpEventTallyStateFunctions()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Dumping Event Trigger Functions");
            foreach (var item in eventTallyStatesList)
            {
                var function = item.Value;
                traceSource.TraceEvent(TraceEventType.Verbose, 0, $"\t\tEvent Id: '{item.Key}'");
                traceSource.TraceEvent(TraceEventType.Verbose, 0, $"\t\tFunction: '{function.Regularity}' '{function.Regular}' '{function.Index}'");
            }
        }

        /// <summary>
        /// When the list is full, it sends a warning and creates nothing. Otherwise the switch LED
        /// is on while the event is created.
        /// </summary>
        private void CreateEventTriggered()
        {
            if (InternalEventListCount >= maxNumberOfEvents)
                createEventAssignerFunction.SendMessage(new WarningMsgEventArgs(MaxNumberOfEventsReached, MsgAssignerArgs.StatusMessageDuration.Commands));
            else
            {
                createEventAssignerFunction.SendToDisplays(LedValueEventArgs.On);
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "EventManager new function actioned"); CreateEvent();
                createEventAssignerFunction.SendToDisplays(LedValueEventArgs.Off);
            }
        }

        private void DuplicateEventTriggered()
        {
            // The full check comes first, so a full list warns about capacity. An empty list warns
            // that there is nothing to duplicate.
            if (InternalEventListCount >= maxNumberOfEvents)
                duplicateEventAssignerFunction.SendMessage(new WarningMsgEventArgs(MaxNumberOfEventsReached, MsgAssignerArgs.StatusMessageDuration.Commands));
            else if (InternalEventListCount <= 0)
                duplicateEventAssignerFunction.SendMessage(new WarningMsgEventArgs(CreateAnEvent, MsgAssignerArgs.StatusMessageDuration.Commands));
            else
            {
                duplicateEventAssignerFunction.SendToDisplays(LedValueEventArgs.On);
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "EventManager duplicate function actioned"); DuplicateSelectedEvent();
                duplicateEventAssignerFunction.SendToDisplays(LedValueEventArgs.Off);
            }
        }

        private void DeleteEventTriggered()
        {
            // With events present it deletes the selected one, with the LED on during the work.
            if (InternalEventListCount <= 0)
                deleteEventAssignerFunction.SendMessage(new WarningMsgEventArgs(CreateAnEvent, MsgAssignerArgs.StatusMessageDuration.Commands));
            else
            {
                deleteEventAssignerFunction.SendToDisplays(LedValueEventArgs.On);
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "EventManager delete function actioned"); DeleteSelectedEvent();
                deleteEventAssignerFunction.SendToDisplays(LedValueEventArgs.Off);
            }
        }

        private void AddEventSourceTriggered()
        {
            // Relies on a selected event. UpdateInputValidity marks this switch invalid when there
            // is none or it can't take more sources.
            CreateEventSourceInEvent(SelectedEvent.UniqueId);
        }

        private void AddEventDestinationTriggered()
        {
            CreateEventDestinationInEvent(SelectedEvent.UniqueId);
        }

        private void RemoveEventSourceTriggered()
        {
            // Removes the selected source of the selected event. UpdateInputValidity marks this
            // switch invalid when the event has no sources.
            RemoveEventSourceFromEvent(SelectedEvent.UniqueId, SelectedEvent.GetEventSourceAtIndex(SelectedEventSourceIndex).UniqueId);
        }

        private void RemoveEventDestinationTriggered()
        {
            RemoveEventDestinationFromEvent(SelectedEvent.UniqueId, SelectedEvent.GetEventDestinationAtIndex(SelectedEventDestinationIndex).UniqueId);
        }

        /// <summary>
        /// Releases (sets off) every MIDI input source in every event. It returns early
        /// when none exist.
        /// </summary>
        private void MidiResetTriggered()
        {
            Event[] midiResetEvents = FindEventsWithModulesOfType(EventSourceType.MidiInput).ToArray();
            if (!midiResetEvents.Any())
                return; // no Events with MIDI input sources.

            // Only hosts of type RegistryInvokerPluginEventArgs are sent ReleasePulse; other hosts
            // are skipped.
            foreach (EventSource eventSource in midiResetEvents.SelectMany(midiResetEvent => midiResetEvent.FindEventSourcesByType(EventSourceType.MidiInput)))
            {
                if (eventSource.Host is RegistryInvokerPluginEventArgs host)
                    host.ReleasePulse();
            }
        }

        /// <summary>
        /// Recomputes switch validity from the current list. At 1024 events create and duplicate
        /// become invalid. With 0 events duplicate, delete and all module switches become invalid.
        /// </summary>
        private void UpdateInputValidity()
        {
            createEventAssignerFunction.SetInputValidity(InternalEventListCount < maxNumberOfEvents ? InputValidity.Valid : InputValidity.Invalid, true);
            duplicateEventAssignerFunction.SetInputValidity(InternalEventListCount > 0 && InternalEventListCount < maxNumberOfEvents ? InputValidity.Valid : InputValidity.Invalid, true);
            deleteEventAssignerFunction.SetInputValidity(InternalEventListCount > 0 ? InputValidity.Valid : InputValidity.Invalid, true);
            addEventSourceAssignerFunction.SetInputValidity(SelectedEvent != null && SelectedEvent.CanAddEventSource() ? InputValidity.Valid : InputValidity.Invalid, true);
            addEventDestinationAssignerFunction.SetInputValidity(SelectedEvent != null && SelectedEvent.CanAddEventDestination() ? InputValidity.Valid : InputValidity.Invalid, true);
            removeEventSourceAssignerFunction.SetInputValidity(SelectedEvent != null && SelectedEvent.EventSourceCount() > 0 ? InputValidity.Valid : InputValidity.Invalid, true);
            removeEventDestinationAssignerFunction.SetInputValidity(SelectedEvent != null && SelectedEvent.EventDestinationCount() > 0 ? InputValidity.Valid : InputValidity.Invalid, true);
        }

        #endregion

        #region Status

        /// <summary>
        /// Builds the event list under the read side and sends it after releasing the lock, so
        /// display code never runs while the lock is held.
        /// </summary>
        private void UpdateEventList()
        {
            var list = new List<EventValueEventArgs>();
            using (eventListLock.Read("UpdateEventList"))
            {
                list.AddRange(this.eventList.Select(evt => evt.CollateEventValueEventArgs()));
            }

            EventListValueEventArgs args = new EventListValueEventArgs(list);
            eventListDisplayAssignerFunction.SendToDisplays(args);
        }

        private void DisplayEventStateListStatusChange()
        {
            EventStateListValueEventArgs args;

            lock (eventStateDisplayUpdateLock)
            {
                // Copying and clearing under one lock means a state added at the same time lands
                // in this batch or the next, never in both and never in neither.
                args = new EventStateListValueEventArgs(eventStateDisplayUpdates.ToList());   // create a copy
                eventStateDisplayUpdates.Clear();
            }

            // Lists each queued state by its kind, module or event, when verbose tracing is on.
            if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "EventManager sending states list:");
                foreach (EventStateValueEventArgs item in args.States)
                {
                    if (item is EventModuleStateValueEventArgs moduleItem)
                    {
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, "Event {0} Module {1} State: {2}", moduleItem.EventUniqueId, moduleItem.ModuleUniqueId, moduleItem.State);
                    }
                    else if (item != null)
                    {
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, "Event {0} State: {1}", item.EventUniqueId, item.State);
                    }
                }
            }

            eventStateListDisplayAssignerFunction.SendToDisplays(args);
        }

        private void UpdateSelectedEvent()
        {
            // Reads the clamped selection once, then checks it against the list. When there is no
            // event, displays get false instead of event data.
            int index = SelectedEventIndex;
            if (!CheckEventIndex(index))
            {
                EventValueEventArgs eventSelected = eventList[index].CollateEventValueEventArgs();
                selectedEventAssignerFunction.SendToDisplays(eventSelected);
            }
            else
                selectedEventAssignerFunction.SendToDisplays(new BoolValueEventArgs(false));
        }

        private void UpdateSelectedEventSource()
        {
            // The source view is sent false when either the event or the source index is unusable.
            int eventIndex = SelectedEventIndex;
            int sourceIndex = SelectedEventSourceIndex;
            if (!CheckEventSourceIndex(eventIndex, sourceIndex))
            {
                EventSourceValueEventArgs eventSourceSelected = eventList[eventIndex].GetEventSourceAtIndex(sourceIndex).CollateEventSourceValueEventArgs();
                selectedEventSourceAssignerFunction.SendToDisplays(eventSourceSelected);
            }
            else
                selectedEventSourceAssignerFunction.SendToDisplays(new BoolValueEventArgs(false));
        }

        private void UpdateSelectedEventDestination()
        {
            int eventIndex = SelectedEventIndex;
            int destIndex = SelectedEventDestinationIndex;
            if (!CheckEventDestinationIndex(eventIndex, destIndex))
            {
                EventDestinationValueEventArgs eventDestSelected = eventList[eventIndex].GetEventDestinationAtIndex(destIndex).CollateEventDestinationValueEventArgs();
                selectedEventDestinationAssignerFunction.SendToDisplays(eventDestSelected);
            }
            else
                selectedEventDestinationAssignerFunction.SendToDisplays(new BoolValueEventArgs(false));
        }

        /// <summary>
        /// Lists each automation-input destination whose host is a CueEventDestinationHost, with
        /// the cue and input action it points at.
        /// </summary>
        private void UpdateCueInputActionsList()
        {
            var list = new List<EventCueActionValueEventArgs>();
            using (eventListLock.Read("UpdateCueInputActionsList"))
            {
                foreach (Event evt in FindEventsWithModulesOfType(EventDestinationType.AutomationInput))
                {
                    foreach (EventDestination eventDest in evt.FindEventDestinationsByType(EventDestinationType.AutomationInput))
                    {
                        if (eventDest != null)
                        {
                            if (eventDest.Host is CueEventDestinationHost evtDestHost)
                                list.Add(new EventCueActionValueEventArgs(evt.UniqueId, eventDest.UniqueId, evtDestHost.UiCueUniqueId, evtDestHost.UiInputActionIndex));
                        }
                    }
                }
            }

            EventCueActionListValueEventArgs args = new EventCueActionListValueEventArgs(list);
            cueInputActionsListAssignerFunction.SendToDisplays(args);
        }

        /// <summary>
        /// Lists each automation-output source whose host is a CueOutputActionEventSourceHost, with
        /// its cue and output action.
        /// </summary>
        private void UpdateCueOutputActionsList()
        {
            var list = new List<EventCueActionValueEventArgs>();
            using (eventListLock.Read("UpdateCueOutputActionsList"))
            {
                foreach (Event evt in FindEventsWithModulesOfType(EventSourceType.AutomationOutput))
                {
                    foreach (EventSource eventSource in evt.FindEventSourcesByType(EventSourceType.AutomationOutput))
                    {
                        if (eventSource != null)
                        {
                            if (eventSource.Host is CueOutputActionEventSourceHost evtSrcHost)
                                list.Add(new EventCueActionValueEventArgs(evt.UniqueId, eventSource.UniqueId, evtSrcHost.CueUniqueId, evtSrcHost.OutputActionIndex));
                        }
                    }
                }
            }

            EventCueActionListValueEventArgs args = new EventCueActionListValueEventArgs(list);
            cueOutputActionsListAssignerFunction.SendToDisplays(args);
        }

        /// <summary>
        /// Sends full event data for each event that has a user-key source.
        /// </summary>
        private void UpdateUserKeysList()
        {
            var list = new List<EventValueEventArgs>();
            using (eventListLock.Read("UpdateUserKeysList"))
            {
                foreach (Event evt in FindEventsWithModulesOfType(EventSourceType.UserKey))
                {
                    list.Add(evt.CollateEventValueEventArgs());
                }
            }

            EventListValueEventArgs args = new EventListValueEventArgs(list);
            userKeysListAssignerFunction.SendToDisplays(args);
        }

        /// <summary>
        /// Both lists are built under one read scope, so the open and close lists describe the same
        /// state of the event list.
        /// </summary>
        private void UpdateFaderStartLists()
        {
            var faderStartOpenlist = new List<EventModulePathValueEventArgs>();
            var faderStartCloselist = new List<EventModulePathValueEventArgs>();

            using (eventListLock.Read("UpdateFaderStartLists"))
            {
                IEnumerable<Event> openEvents = FindEventsWithModulesOfType(EventSourceType.FaderOpen);
                IEnumerable<Event> closeEvents = FindEventsWithModulesOfType(EventSourceType.FaderClose);

                foreach (Event evt in openEvents)
                {
                    foreach (EventSource eventSource in evt.FindEventSourcesByType(EventSourceType.FaderOpen))
                    {
                        if (eventSource.Host is FaderStartEventSourceHost host)
                            faderStartOpenlist.Add(new EventModulePathValueEventArgs(evt.UniqueId, eventSource.UniqueId, host.Regularity, host.Regular));
                    }
                }

                foreach (Event evt in closeEvents)
                {
                    foreach (EventSource eventSource in evt.FindEventSourcesByType(EventSourceType.FaderClose))
                    {
                        if (eventSource.Host is FaderStartEventSourceHost host)
                            faderStartCloselist.Add(new EventModulePathValueEventArgs(evt.UniqueId, eventSource.UniqueId, host.Regularity, host.Regular));
                    }
                }
            }

            EventModulePathListValueEventArgs openeArgs = new EventModulePathListValueEventArgs(faderStartOpenlist);
            EventModulePathListValueEventArgs closeArgs = new EventModulePathListValueEventArgs(faderStartCloselist);
            faderStartOpensListAssignerFunction.SendToDisplays(openeArgs);
            faderStartClosesListAssignerFunction.SendToDisplays(closeArgs);
        }

        /// <summary>
        /// Lists each audio-follow-video destination whose host is an AfvEventDestinationHost, with
        /// its path.
        /// </summary>
        private void UpdateAudioFollowVideoList()
        {
            var list = new List<EventModulePathValueEventArgs>();
            using (eventListLock.Read("UpdateAudioFollowVideoList"))
            {
                foreach (Event evt in FindEventsWithModulesOfType(EventDestinationType.Afv))
                {
                    foreach (EventDestination eventDest in evt.FindEventDestinationsByType(EventDestinationType.Afv))
                    {
                        if (eventDest.Host is AfvEventDestinationHost host)
                            list.Add(new EventModulePathValueEventArgs(evt.UniqueId, eventDest.UniqueId, host.UiRegularity, host.UiIndex));
                    }
                }
            }

            EventModulePathListValueEventArgs args = new EventModulePathListValueEventArgs(list);
            afvListAssignerFunction.SendToDisplays(args);
        }

        private void UpdatePathEventList()
        {
            var list = new List<EventModulePathValueEventArgs>();
            using (eventListLock.Read("UpdatePathEventList"))
            {
                foreach (Event evt in FindEventsWithModulesOfType(EventSourceType.PathControls))
                {
                    foreach (EventSource eventSource in evt.FindEventSourcesByType(EventSourceType.PathControls))
                    {
                        if (eventSource.Host is PathControlEventSourceHost host)
                        {
                            // A host can hold several assignments, but only the first is listed,
                            // and EventsConstants.PathControlUnassigned is used when there are
                            // none.
                            PathControlPathAssignment pathControlPathAssignment = host.PathControlPathAssignments.DefaultIfEmpty(EventsConstants.PathControlUnassigned).First();
                            list.Add(new EventModulePathValueEventArgs(evt.UniqueId, eventSource.UniqueId, pathControlPathAssignment.Regularity, pathControlPathAssignment.Regular, pathControlPathAssignment.PathControlIndex));
                        }
                    }
                }
            }

            EventModulePathListValueEventArgs args = new EventModulePathListValueEventArgs(list);
            pathControlAssignerFunction.SendToDisplays(args);
        }

        /// <summary>
        /// Runs on the display thread with one drained set. SelectedEvent also refreshes the source
        /// and destination views, because changing the event changes both. Input validity is
        /// recomputed on every pass, even for an empty set.
        /// </summary>
        private void DoItemsUpdateDisplay(HashSet<ItemsToUpdate> items)
        {
            if (items.Contains(ItemsToUpdate.EventList))
                UpdateEventList();
            if (items.Contains(ItemsToUpdate.EventStateList))
                DisplayEventStateListStatusChange();
            if (items.Contains(ItemsToUpdate.SelectedEvent))
                UpdateSelectedEvent();
            if (items.Contains(ItemsToUpdate.SelectedEvent) || items.Contains(ItemsToUpdate.SelectedEventSource))
                UpdateSelectedEventSource();
            if (items.Contains(ItemsToUpdate.SelectedEvent) || items.Contains(ItemsToUpdate.SelectedEventDestination))
                UpdateSelectedEventDestination();
            if (items.Contains(ItemsToUpdate.CueInputActions))
                UpdateCueInputActionsList();
            if (items.Contains(ItemsToUpdate.CueOutputActions))
                UpdateCueOutputActionsList();
            if (items.Contains(ItemsToUpdate.UserKeys))
                UpdateUserKeysList();
            if (items.Contains(ItemsToUpdate.FaderStarts))
                UpdateFaderStartLists();
            if (items.Contains(ItemsToUpdate.AudioFollowVideos))
                UpdateAudioFollowVideoList();
            if (items.Contains(ItemsToUpdate.PathControls))
                UpdatePathEventList();

            UpdateInputValidity();
        }

        private void RequestUpdateAllDisplays()
        {
            // Builds a set of every ItemsToUpdate value and refreshes at once on the calling
            // thread, bypassing the queue.
            DoItemsUpdateDisplay(new HashSet<ItemsToUpdate>(((ItemsToUpdate[])Enum.GetValues(typeof(ItemsToUpdate))).Cast<ItemsToUpdate>()));
            return;
        }

        /// <summary>
        /// Adds the areas to the pending set and marks an update as needed. For example,
        /// DeleteEvent runs at depth 1, so its EventList request only queues; the later
        /// DecrementInhibitFlag back to 0 wakes the thread, which refreshes once.
        /// </summary>
        private void RequestUpdateDisplay(params ItemsToUpdate[] items)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Request update displays: inhibited{UpdateInhibited()}");
            lock (itemsToUpdateLock)
            {
                itemsToUpdate.UnionWith(items);
                updateEventGroupOnCommandExit = true;
            }

            // While inhibited, waking the thread is left to the DecrementInhibitFlag that brings
            // the depth back to zero.
            if (!UpdateInhibited())
                updateEventGroupThreadWaitHandle.Set();   // release blocked thread
        }

        /// <summary>
        /// Translates a routing id into the event's unique id for the displays. An unknown routing
        /// id is ignored.
        /// </summary>
        public void RequestEventStatusDisplayUpdate(int routingId, bool state)
        {
            Event evt = FindEventByRoutingId(routingId);
            if (evt != null)
            {
                lock (eventStateDisplayUpdateLock)
                {
                    eventStateDisplayUpdates.Add(new EventStateValueEventArgs(evt.UniqueId, state));
                }

                RequestUpdateDisplay(ItemsToUpdate.EventStateList);
            }
        }

        public void RequestEventSourceStatusDisplayUpdate(int eventRoutingId, int sourceRoutingId, bool state)
        {
            Event evt = FindEventByRoutingId(eventRoutingId);
            // The ?. covers an unknown event; both an unknown event and an unknown source end up
            // ignored.
            EventSource eventSource = evt?.FindEventSourceByRoutingId(sourceRoutingId);
            if (eventSource != null)
            {
                lock (eventStateDisplayUpdateLock)
                {
                    eventStateDisplayUpdates.Add(new EventSourceStateValueEventArgs(evt.UniqueId, eventSource.UniqueId, state));
                }

                RequestUpdateDisplay(ItemsToUpdate.EventStateList);
            }
        }

        public void RequestEventDestinationStatusDisplayUpdate(int eventRoutingId, int destinationRoutingId, bool state)
        {
            Event evt = FindEventByRoutingId(eventRoutingId);
            EventDestination eventDest = evt?.FindEventDestinationByRoutingId(destinationRoutingId);
            if (eventDest != null)
            {
                lock (eventStateDisplayUpdateLock)
                {
                    eventStateDisplayUpdates.Add(new EventDestinationStateValueEventArgs(evt.UniqueId, eventDest.UniqueId, state));
                }

                RequestUpdateDisplay(ItemsToUpdate.EventStateList);
            }
        }

        #endregion

        #region Config
        /// <summary>
        /// Gives the cue output action to one source and takes it from any other source that held
        /// it. If source A held cue 5, action 2, and source B is assigned cue 5, action 2, then B
        /// gets it and A is set to 0, 0. So each cue and action pair stays on at most one source.
        /// </summary>
        private IEnumerable<ItemsToUpdate> ConfigureEventCueOutputAction(EventCueActionValueEventArgs args)
        {
            List<ItemsToUpdate> list = new List<ItemsToUpdate>();
            foreach (Event evt in FindEventsWithModulesOfType(EventSourceType.AutomationOutput))
            {
                foreach (EventSource eventSource in evt.FindEventSourcesByType(EventSourceType.AutomationOutput))
                {
                    if (!(eventSource?.Host is CueOutputActionEventSourceHost evtSrcHost))
                    {
                        continue;
                    }

                    if (evt.UniqueId == args.EventUniqueId && eventSource.UniqueId == args.EventModuleUniqueId)
                        evtSrcHost.SetCueOutputAction(args.CueUniqueId, args.ActionIndex);
                    else if (evtSrcHost.CueUniqueId == args.CueUniqueId && evtSrcHost.OutputActionIndex == args.ActionIndex)
                        evtSrcHost.SetCueOutputAction(0, 0);

                    // This can add SelectedEvent several times; the HashSet in
                    // RequestUpdateDisplay collapses the repeats.
                    if (evt.UniqueId == SelectedEvent.UniqueId)
                    {
                        list.Add(ItemsToUpdate.SelectedEvent);
                        if (SelectedEventSourceIndex == evt.FindEventSourceIndexByUniqueId(eventSource.UniqueId))
                            list.Add(ItemsToUpdate.SelectedEventSource);
                    }
                }
            }

            list.Add(ItemsToUpdate.CueOutputActions);

            return list;
        }

        /// <summary>
        /// Mirrors ConfigureEventCueOutputAction for automation-input destinations: one destination
        /// gets the cue and input action, and any other holding it is reset to 0, 0.
        /// </summary>
        private IEnumerable<ItemsToUpdate> ConfigureEventCueInputAction(EventCueActionValueEventArgs args)
        {
            List<ItemsToUpdate> list = new List<ItemsToUpdate>();
            foreach (Event evt in FindEventsWithModulesOfType(EventDestinationType.AutomationInput))
            {
                foreach (EventDestination eventDest in evt.FindEventDestinationsByType(EventDestinationType.AutomationInput))
                {
                    if (!(eventDest?.Host is CueEventDestinationHost evtDestHost))
                    {
                        continue;
                    }

                    if (evt.UniqueId == args.EventUniqueId && eventDest.UniqueId == args.EventModuleUniqueId)
                        evtDestHost.SetDestination(args.CueUniqueId, args.ActionIndex);
                    else if (evtDestHost.UiCueUniqueId == args.CueUniqueId && evtDestHost.UiInputActionIndex == args.ActionIndex)
                        evtDestHost.SetDestination(0, 0);

                    if (evt.UniqueId == SelectedEvent.UniqueId)
                    {
                        list.Add(ItemsToUpdate.SelectedEvent);
                        if (SelectedEventDestinationIndex == evt.FindEventDestinationIndexByUniqueId(eventDest.UniqueId))
                            list.Add(ItemsToUpdate.SelectedEventDestination);
                    }
                }
            }

            list.Add(ItemsToUpdate.CueInputActions);

            return list;
        }

        public void ConfigureEventCueActionFromFunction(AssignerFunction assignerFunction, EventCueActionValueEventArgs args)
        {
            IncrementInhibitFlag();

            List<ItemsToUpdate> updates = new List<ItemsToUpdate>();

            // The list is chosen by comparing the reference with the stored list functions. Any
            // other function changes nothing but still goes through RequestUpdateDisplay.
            if (assignerFunction == cueInputActionsListAssignerFunction)
                updates.AddRange(ConfigureEventCueInputAction(args));
            if (assignerFunction == cueOutputActionsListAssignerFunction)
                updates.AddRange(ConfigureEventCueOutputAction(args));

            RequestUpdateDisplay(updates.ToArray());
            DecrementInhibitFlag();
        }

        /// <summary>
        /// Sets the path of one fader-start source. Only a source with a FaderStartEventSourceHost
        /// is changed.
        /// </summary>
        public void ConfigureEventFaderStartFromFunction(AssignerFunction assignerFunction, EventModulePathValueEventArgs args)
        {
            IncrementInhibitFlag();

            List<ItemsToUpdate> updates = new List<ItemsToUpdate>();

            Event evt = FindEventByUniqueId(args.EventUniqueId);
            EventSource eventSource = evt?.FindEventSourceByUniqueId(args.ModuleUniqueId);
            if (eventSource?.Host is FaderStartEventSourceHost)
            {
                (eventSource.Host as FaderStartEventSourceHost).SetConfiguration(args.PathRegularity, args.PathRegular);

                if (args.EventUniqueId == SelectedEvent.UniqueId)
                {
                    updates.Add(ItemsToUpdate.SelectedEvent);

                    // The module id is matched against both the selected source and the selected
                    // destination positions, and either match refreshes that view.
                    int index = SelectedEventSourceIndex;
                    int? matchindex = evt.FindEventSourceIndexByUniqueId(args.ModuleUniqueId);

                    if (index == matchindex)
                        updates.Add(ItemsToUpdate.SelectedEventSource);

                    index = SelectedEventDestinationIndex;
                    matchindex = evt.FindEventDestinationIndexByUniqueId(args.ModuleUniqueId);

                    if (index == matchindex)
                        updates.Add(ItemsToUpdate.SelectedEventDestination);
                }
            }

            // FaderStarts is queued even when no source matched, so the lists are redrawn from the
            // current data either way.
            updates.Add(ItemsToUpdate.FaderStarts);

            RequestUpdateDisplay(updates.ToArray());
            DecrementInhibitFlag();
        }

        public void ConfigureEventFaderStartsFromFunction(AssignerFunction assignerFunction, EventModulePathListValueEventArgs args)

        {
            // The outer scope keeps the nested calls' requests in one batch, so a list of N
            // changes causes one refresh rather than N.
            IncrementInhibitFlag();

            foreach (EventModulePathValueEventArgs item in args.ModulePathList)
                ConfigureEventFaderStartFromFunction(assignerFunction, item);

            DecrementInhibitFlag();
        }

        /// <summary>
        /// Same pattern as the fader-start method, applied to an AfvEventDestinationHost.
        /// </summary>
        public void ConfigureEventAfvFromFunction(AssignerFunction assignerFunction, EventModulePathValueEventArgs args)
        {
            IncrementInhibitFlag();

            List<ItemsToUpdate> updates = new List<ItemsToUpdate>();

            Event evt = FindEventByUniqueId(args.EventUniqueId);
            EventDestination eventDest = evt?.FindEventDestinationByUniqueId(args.ModuleUniqueId);
            if (eventDest?.Host is AfvEventDestinationHost)
            {
                (eventDest.Host as AfvEventDestinationHost).SetDestination(args.PathRegularity, args.PathRegular);

                if (args.EventUniqueId == SelectedEvent.UniqueId)
                {
                    updates.Add(ItemsToUpdate.SelectedEvent);

                    int index = SelectedEventSourceIndex;
                    int? matchindex = evt.FindEventSourceIndexByUniqueId(args.ModuleUniqueId);

                    if (index == matchindex)
                        updates.Add(ItemsToUpdate.SelectedEventSource);

                    index = SelectedEventDestinationIndex;
                    matchindex = evt.FindEventDestinationIndexByUniqueId(args.ModuleUniqueId);

                    if (index == matchindex)
                        updates.Add(ItemsToUpdate.SelectedEventDestination);
                }
            }

            updates.Add(ItemsToUpdate.AudioFollowVideos);

            RequestUpdateDisplay(updates.ToArray());
            DecrementInhibitFlag();
        }

        public void ConfigureEventAfvsFromFunction(AssignerFunction assignerFunction, EventModulePathListValueEventArgs args)

        {
            IncrementInhibitFlag();

            foreach (EventModulePathValueEventArgs item in args.ModulePathList)
                ConfigureEventAfvFromFunction(assignerFunction, item);

            DecrementInhibitFlag();
        }


        public void ConfigurePathEventFromFunction(AssignerFunction assignerFunction, EventModulePathValueEventArgs args)
        {
            IncrementInhibitFlag();

            List<ItemsToUpdate> updates = new List<ItemsToUpdate>();

            Event evt = FindEventByUniqueId(args.EventUniqueId);
            EventSource eventSource = evt?.FindEventSourceByUniqueId(args.ModuleUniqueId);
            if (eventSource?.Host is PathControlEventSourceHost)
            {
                PathControlEventSourceHost host = eventSource.Host as PathControlEventSourceHost;

                // The host's assignments are replaced by exactly one built from the arguments; any
                // others it held are dropped.
                List<PathControlPathAssignment> pathControlPathAssignments = new List<PathControlPathAssignment>
                {
                    new PathControlPathAssignment
                    {
                        Regularity = args.PathRegularity,
                        Regular = args.PathRegular,
                        PathControlIndex = args.PathControlIndex
                    }
                };

                host.Configure(pathControlPathAssignments, evt);

                if (args.EventUniqueId == SelectedEvent.UniqueId)
                {
                    updates.Add(ItemsToUpdate.SelectedEvent);

                    int index = SelectedEventSourceIndex;
                    int? matchindex = evt.FindEventSourceIndexByUniqueId(args.ModuleUniqueId);

                    if (index == matchindex)
                        updates.Add(ItemsToUpdate.SelectedEventSource);

                    index = SelectedEventDestinationIndex;
                    matchindex = evt.FindEventDestinationIndexByUniqueId(args.ModuleUniqueId);

                    if (index == matchindex)
                        updates.Add(ItemsToUpdate.SelectedEventDestination);
                }
            }

            updates.Add(ItemsToUpdate.PathControls);

            RequestUpdateDisplay(updates.ToArray());
            DecrementInhibitFlag();
        }

        public void ConfigurePathEventsFromFunction(AssignerFunction assignerFunction, EventModulePathListValueEventArgs args)

        {
            IncrementInhibitFlag();

            foreach (EventModulePathValueEventArgs item in args.ModulePathList)
                ConfigurePathEventFromFunction(assignerFunction, item);

            DecrementInhibitFlag();
        }


        /// <summary>
        /// Refreshes views that show a module of the selected event. The routing id is looked up
        /// among both sources and destinations. Each match queues separately, but the surrounding
        /// scope sends them as one batch.
        /// </summary>
        public void RequestUpdateSelectedModule(int eventRoutingId, int moduleRoutingId)
        {
            IncrementInhibitFlag();

            Event evt = FindEventByRoutingId(eventRoutingId);
            if (evt != null && evt.UniqueId == SelectedEvent.UniqueId)
            {
                EventSource eventSourgce = evt.FindEventSourceByRoutingId(moduleRoutingId);
                if (eventSourgce != null && eventSourgce.UniqueId == SelectedEventSource.UniqueId)
                    RequestUpdateDisplay(ItemsToUpdate.SelectedEventSource);

                EventDestination eventDest = evt.FindEventDestinationByRoutingId(moduleRoutingId);
                if (eventDest != null && eventDest.UniqueId == SelectedEventDestination.UniqueId)
                    RequestUpdateDisplay(ItemsToUpdate.SelectedEventDestination);

                if (evt.FindEventSourceByType(EventSourceType.FaderOpen) != null || evt.FindEventSourceByType(EventSourceType.FaderClose) != null)
                    RequestUpdateDisplay(ItemsToUpdate.FaderStarts);

                if (evt.FindEventDestinationByType(EventDestinationType.Afv) != null)
                    RequestUpdateDisplay(ItemsToUpdate.AudioFollowVideos);

                if (evt.FindEventSourceByType(EventSourceType.PathControls) != null)
                    RequestUpdateDisplay(ItemsToUpdate.PathControls);
            }

            DecrementInhibitFlag();
        }

        #endregion

        #region IProjectItem

        string IProjectItem.Name() { return "Event List"; }
        string IProjectItem.FileName() { return "EventList"; }

        int IProjectItem.DataMajorVersion() { return CurrentIProjectItemMajorVersion; }
        int IProjectItem.DataMinorVersion() { return CurrentIProjectItemMinorVersion; }

        /// <summary>
        /// Marks the project item as changed. Every editing path that should prompt a save calls
        /// this.
        /// </summary>
        private void SetUnsavedData()
        {
            needToSaveProjectData = true;
        }

        /// <summary>
        /// The verbose trace here also fires when Save reads the flag for the memento.
        /// </summary>
        bool IProjectItem.UnsavedData()
        {
            projectItemTraceSource.TraceEvent(TraceEventType.Verbose, 0, "EventManager need to save returns {0}", needToSaveProjectData);
            return needToSaveProjectData;
        }

        void IProjectItem.ClearUnsavedDataFlag()
        {
            needToSaveProjectData = false;
        }

        /// <summary>
        /// Copies the list and selection under the read side, then builds the memento outside the
        /// lock, so readers are blocked only for the copy. Timings use Environment.TickCount in
        /// milliseconds. Failures are logged and rethrown.
        /// </summary>
        void IProjectItem.Save(out ProjectItemMemento projectItemMemento)
        {
            try
            {
                projectItemTraceSource.TraceEvent(TraceEventType.Information, 0, $"Beginning save of {((IProjectItem)this).Name()}...");

                long sigStart = Environment.TickCount;
                int selectedEventIndex, selectedEventSourceIndex, selectedEventDestinationIndex;
                List<Event> eventList;
                long lockStart, lockEnd;

                using (eventListLock.Read("Save"))
                {
                    lockStart = Environment.TickCount;
                    selectedEventIndex = SelectedEventIndex;
                    selectedEventSourceIndex = SelectedEventSourceIndex;
                    selectedEventDestinationIndex = SelectedEventDestinationIndex;
                    // Only the list itself is copied; CreateMemento runs on the same Event objects
                    // after the lock is released.
                    eventList = new List<Event>(this.eventList);
                    lockEnd = Environment.TickCount;
                }

                long sigLocksTaken = Environment.TickCount;
                EventManagerMemento eventManagerMemento = new EventManagerMemento(eventList, selectedEventIndex, selectedEventSourceIndex, selectedEventDestinationIndex);

                long sigMementoCreated = Environment.TickCount;

                long sigWrapperStart = Environment.TickCount;
                IProjectItem p = this;
                projectItemMemento = new ProjectItemMemento(eventManagerMemento, p.Name(), p.FileName(), p.DataMajorVersion(), p.DataMinorVersion(), p.UnsavedData());
                long sigWrapperCreated = Environment.TickCount;

                long sigEnd = Environment.TickCount;

                projectItemTraceSource.TraceEvent(TraceEventType.Information, 0, "Saving {0} took {1} ticks ({2} within locks)",
                    ((IProjectItem)this).Name(), (sigEnd - sigStart), (lockEnd - lockStart));

                // With Information tracing on, the timings are also written to the console.
                if (projectItemTraceSource.Switch.ShouldTrace(TraceEventType.Information))
                {
                    System.Console.WriteLine("Saving {0} took {1} ticks.", ((IProjectItem)this).Name(), (sigEnd - sigStart));
                    System.Console.WriteLine("  Creating memento took {0}", (sigMementoCreated - sigLocksTaken));
                    System.Console.WriteLine("  Creating wrapper took {0}", (sigWrapperCreated - sigWrapperStart));
                }
            }
            catch (Exception ex)
            {
                projectItemTraceSource.TraceEvent(TraceEventType.Error, 0, "IProjectItem.Save: problem saving {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the list from a memento under the write side and refreshes every display. A
        /// null memento leaves the current list as it is.
        /// </summary>
        void IProjectItem.Load(ProjectItemMemento memento)
        {
            projectItemTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"Beginning load of {((IProjectItem)this).Name()}");

            if (memento == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "No project data for project item {0}",
                    ((IProjectItem)this).Name());
                return;
            }

            long sigStart = Environment.TickCount;
            long sigEnd, lockStart, lockEnd;
            long startOfConversions = 0;   // Time converting from older versions.
            long endOfConversions = 0;
            long startOfDeserialisation = Environment.TickCount;
            long endOfDeserialisation = Environment.TickCount;

            // The inhibit scope and isReadFromCsn are set before the lock is taken, so
            // WaitForLoadCompletion waits from the start of the load.
            IncrementInhibitFlag();
            isReadFromCsn = true;

            using (eventListLock.Write("Load"))
            {
                lockStart = Environment.TickCount;

                try
                {
                    if (memento.Memento is EventManagerMemento eventManagerMemento)
                    {
                        if (memento.MementoMinorVersion < CurrentIProjectItemMinorVersion)
                        {
                            traceSource.TraceEvent(TraceEventType.Information, 0, "Loading event data with old version number {0}",
                                memento.MementoMinorVersion);
                        }

                        startOfConversions = Environment.TickCount;
                        // Existing events are only destroyed once the memento is known to be an
                        // EventManagerMemento. A memento of another type keeps the current list
                        // and reports an error.
                        CleanEventList();

                        List<Event> incomingEventList = eventManagerMemento.EventList();
                        if (incomingEventList != null)
                        {
                            foreach (Event evt in incomingEventList)
                            {
                                Event evt2 = evt;
                                if (evt2 == null)
                                {
                                    traceSource.TraceEvent(TraceEventType.Error, 0, "Incoming Event was NULL on load.");
                                    // A null entry is replaced with a fresh default event, so the
                                    // number of events matches the stored list.
                                    evt2 = CreateEvent("New Event");
                                }
                                else
                                {
                                    evt2.UpdateData(memento.MementoMajorVersion, memento.MementoMinorVersion);
                                }

                                this.eventList.Add(evt2);
                            }
                        }

                        endOfConversions = Environment.TickCount;

                        // Indices are restored as stored. The getters clamp them if they no longer
                        // fit the list.
                        selectedEventIndex = eventManagerMemento.SelectedEventIndex;
                        selectedEventSourceIndex = eventManagerMemento.SelectedEventSourceIndex;
                        selectedEventDestinationIndex = eventManagerMemento.SelectedEventDestinationIndex;
                    }
                    else
                    {
                        projectItemTraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to load event manager project data.");
                        StatusBarLib.StatusBar.SendMessage(new ErrorMsgEventArgs("Failed to load event manager project data.", MsgAssignerArgs.StatusMessageDuration.Commands));
                    }

                    // Runs on this thread while the write side is held, not through the display
                    // queue.
                    RequestUpdateAllDisplays();
                }
                catch (Exception ex)
                {
                    projectItemTraceSource.TraceEvent(TraceEventType.Error, 0, "IProjectItem.Load: Problem loading {0}", ex);
                    throw;
                }
                finally
                {
                    // Cleared in finally, so a failed load does not leave WaitForLoadCompletion
                    // spinning.
                    isReadFromCsn = false;
                    DecrementInhibitFlag();
                }

                sigEnd = lockEnd = Environment.TickCount;
            }

            projectItemTraceSource.TraceEvent(TraceEventType.Information, 0, "Load of {0} took {1} ticks ({2} within locks)",
                ((IProjectItem)this).Name(), (sigEnd - sigStart), (lockEnd - lockStart));

            if (projectItemTraceSource.Switch.ShouldTrace(TraceEventType.Information))
            {
                Console.WriteLine("Loading {0} took {1}", ((IProjectItem)this).Name(), (sigEnd - sigStart));
                Console.WriteLine("  Deserialisation took {0}", (endOfDeserialisation - startOfDeserialisation));
                Console.WriteLine("  Recreate Events took {0}", (endOfConversions - startOfConversions));
            }
        }

        void IProjectItem.WaitForLoadCompletion()
        {
            // Polls every millisecond until Load has finished.
            while (isReadFromCsn)
                Thread.Sleep(1);
        }

        void IProjectItem.WaitForSafeShutdownCompletion() { }

        /// <summary>
        /// Empties the list under the write side and refreshes every display directly. Through
        /// NewEventList's setters, this also marks data unsaved.
        /// </summary>
        void IProjectItem.Clear()
        {
            long sigStart = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Clear: Clear {((IProjectItem)this).Name()} begins");
            IncrementInhibitFlag();
            try
            {
                using (eventListLock.Write("Clear"))
                {
                    NewEventList();
                    RequestUpdateAllDisplays();
                }
            }
            catch (Exception ex)
            {
                projectItemTraceSource.TraceEvent(TraceEventType.Error, 0, "IProjectItem.Clear: Problem clearing {0}", ex);
                throw;
            }
            finally
            {
                DecrementInhibitFlag();
            }

            long sigEnd = Environment.TickCount;
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Clear: Clear of {0} took {1}", ((IProjectItem)this).Name(), (sigEnd - sigStart));
        }

        void IProjectItem.SafeShutdown() { }

        bool IProjectItem.CheckValidDataVersion(int majorVersion)
        {
            // With the current major version of 3, data at version 3 or lower is accepted and
            // version 4 is rejected.
            return majorVersion <= ((IProjectItem)this).DataMajorVersion();
        }

        #endregion

        #region IProjectItem Persistence

        // Define add subtypes to project file ProtoBuf (de-)serializer

        public static void AddSpecialTypesToModel(RuntimeTypeModel model) { }

        #endregion

        #region IEventManager Persistence

        /// <summary>
        /// Field number 100 identifies EventManagerMemento as a subtype of ProjectMemento in the
        /// protobuf stream. Changing it would stop existing protobuf data from being read as this
        /// type.
        /// </summary>
        private RuntimeTypeModel CreateProtoBufModel()
        {
            RuntimeTypeModel retval;
            retval = TypeModel.Create();
            retval[typeof(ProjectMemento)].AddSubType(100, typeof(EventManagerMemento));
            AddSpecialTypesToModel(retval);
            return retval;
        }

        /// <summary>
        /// The file version is ignored; the same LZ4-compressed data-contract scheme is always
        /// answered.
        /// </summary>
        private MementoSerializationScheme GetSerializationScheme(int projectFileVersion) { return MementoSerializationScheme.DataContractBinaryLz4Compressed; }

        /**
         * Event emitted by Command Mode Change, used to decide when we can safely start issuing display updates.
         */
        private void OnCommandModeChanged(Object sender, CommandModeChangedEventArgs e)
        {
            // Entering Load mode stops module updates from being sent. Returning from Load
            // to Reset releases them and flushes the outstanding updates.
            if (e.NewMode == CommandMode.Load)
            {
                // Incremented on every change into Load, whatever the old mode was.
                commandModeInhibitCount++;
            }
            else if (e.OldMode == CommandMode.Load && e.NewMode == CommandMode.Reset)
            {
                // Only a change from Load to Reset lowers the count. Leaving Load for any other
                // mode keeps module updates held back.
                commandModeInhibitCount--;
                // Once the count is back to zero, every source and destination host gets
                // UpdateIfAllowed. The iteration goes over copies of each event's module lists,
                // and ?. skips missing modules or hosts.
                if (AllowEventModuleUpdates)
                {
                    // Send outstanding updates such as faders, afvs, etc...
                    eventList.SelectMany(evt => evt.GetEventSourcesCopy()).ForEach(eventSource => eventSource?.Host?.UpdateIfAllowed());
                    eventList.SelectMany(evt => evt.GetEventDestinationsCopy()).ForEach(destination => destination?.Host?.UpdateIfAllowed());
                }
            }
        }

        private void EventStatePublishThread()
        {
            // Loops until shutdown, waking at least every 20 ms. Exceptions are traced and only
            // rethrown when ProcessUtil is set to let them end the process.
            ThreadManager.Add();  // register this thread for debugging.
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    eventStateWaitHandle.WaitOne(20);
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, $"Unhandled exception: {ex}");
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Every call must be matched by DecrementInhibitFlag. An unmatched increment keeps display
        /// updates held back indefinitely.
        /// </summary>
        internal void IncrementInhibitFlag() { lock (commandInhibitLock) { commandsInhibited++; } }
        /// <summary>
        /// Passing true for needToSendUpdate lowers the depth without waking the display thread.
        /// Otherwise reaching zero with an update pending releases it.
        /// </summary>
        internal void DecrementInhibitFlag(bool needToSendUpdate = false)
        {
            lock (commandInhibitLock)
            {
                commandsInhibited--;
                if (!needToSendUpdate && commandsInhibited == 0 && updateEventGroupOnCommandExit)
                    updateEventGroupThreadWaitHandle.Set(); // free thread
            }
        }
        private bool UpdateInhibited() { lock (commandInhibitLock) return commandsInhibited > 0; }

        /// <summary>
        /// The display thread waits for a signal, skips the pass while any scope is open, then
        /// takes the pending set and refreshes those areas.
        /// </summary>
        private void UpdateEventGroupOnExitThread()
        {
            ThreadManager.Add();  // register this thread for debugging.
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    updateEventGroupThreadWaitHandle.WaitOne();

                    // Skipping here leaves updateEventGroupOnCommandExit set, so the
                    // DecrementInhibitFlag that closes the scope wakes the thread again.
                    if (UpdateInhibited())
                        continue;

                    HashSet<ItemsToUpdate> items = null;
                    bool needUpdate = false;

                    lock (itemsToUpdateLock)
                    {
                        needUpdate = updateEventGroupOnCommandExit;
                        updateEventGroupOnCommandExit = false;
                        // The set is swapped rather than cleared, so requests arriving during
                        // DoItemsUpdateDisplay go into the new set and are handled on the next
                        // pass.
                        items = itemsToUpdate;
                        itemsToUpdate = new HashSet<ItemsToUpdate>();
                    }

                    if (needUpdate)
                        DoItemsUpdateDisplay(items);
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, $"Unhandled exception: {ex}");
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        public void StartThreads()
        {
            // The threads are created on a pool task, so the caller returns at once. A failure to
            // start them is only traced. Both are background threads, so they don't keep the
            // process alive.
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("Start EventManager Threads");

                    Thread eventPublishThread = new Thread(EventStatePublishThread)
                    {
                        IsBackground = true,
                        Name = "Event Action",
                        Priority = ThreadPriority.Normal
                    };
                    ThreadManager.Add(eventPublishThread);
                    eventPublishThread.Start();

                    Thread updateEventManagerDisplay = new Thread(UpdateEventGroupOnExitThread)
                    {
                        IsBackground = true,
                        Name = "Event Display",
                        Priority = ThreadPriority.Normal
                    };
                    ThreadManager.Add(updateEventManagerDisplay);
                    updateEventManagerDisplay.Start();
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "StartThreads: {0}", ex);
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        #endregion

        #region Serialization classes

        /// <summary>
        /// Holds the saved state: one EventMemento per event in list order, plus the three selected
        /// indices. Field numbers 1 to 4 are the protobuf tags.
        /// </summary>
        [Serializable]
        [ProtoBuf.ProtoContract]
        public class EventManagerMemento : ProjectMemento
        {
            [ProtoBuf.ProtoMember(1)] private readonly List<Event.EventMemento> eventMementos;
            /// <summary>
            /// A cache of Events rebuilt from the mementos. It is excluded from serialization and
            /// filled on first use by EventList().
            /// </summary>
            [NonSerialized]
            private List<Event> eventList;
            [ProtoBuf.ProtoMember(2)] private readonly int selectedEventIndex;
            [ProtoBuf.ProtoMember(3)] private readonly int selectedEventSourceIndex;
            [ProtoBuf.ProtoMember(4)] private readonly int selectedEventDestinationIndex;

            /// <summary>
            /// An empty constructor that deserializers can call.
            /// </summary>
            public EventManagerMemento()
            {

            }

            /// <summary>
            /// Each event makes its own memento in list order, so positions and the stored
            /// selection indices stay consistent.
            /// </summary>
            public EventManagerMemento(IEnumerable<Event> eventList, int selectedEventIndex, int selectedEventSourceIndex, int selectedEventDestinationIndex)
            {
                this.eventMementos = new List<Event.EventMemento>();
                foreach (Event item in eventList)
                {
                    this.eventMementos.Add(item.CreateMemento());
                }

                this.selectedEventIndex = selectedEventIndex;
                this.selectedEventSourceIndex = selectedEventSourceIndex;
                this.selectedEventDestinationIndex = selectedEventDestinationIndex;
            }

            public List<Event.EventMemento> EventMementos { get { return eventMementos; } }

            /// <summary>
            /// Returns null when no mementos were stored. Otherwise it builds Events once and
            /// caches them, so repeated calls return the same Event instances.
            /// </summary>
            internal List<Event> EventList()
            {
                if (EventMementos == null)
                    return null;

                if (this.eventList == null)
                {
                    this.eventList = new List<Event>();

                    foreach (var ev in EventMementos)
                    {
                        Event evt = new Event(ev);
                        this.eventList.Add(evt);
                    }
                }
                return this.eventList;

            }

            public int SelectedEventIndex { get { return selectedEventIndex; } }
            public int SelectedEventSourceIndex { get { return selectedEventSourceIndex; } }
            public int SelectedEventDestinationIndex { get { return selectedEventDestinationIndex; } }
        }

        #endregion

        /// <summary>
        /// Each value selects one refresh in DoItemsUpdateDisplay, and RequestUpdateAllDisplays
        /// uses every value. A new value needs a matching branch there to have any effect.
        /// </summary>
        private enum ItemsToUpdate { EventList, SelectedEvent, SelectedEventSource, SelectedEventDestination, CueInputActions, CueOutputActions, UserKeys, FaderStarts, AudioFollowVideos, PathControls, EventStateList }
    }
}
