/*
 * Links one input or output automation action to an event module and exposes what a menu needs to
 * show and change that link. A selected cue id and one-based action index in the
 * ActionsListViewModel pick a cue action from EventActionsViewModel, and that action's event and
 * module ids give the linked module. Separately selected event and module ids give the module the
 * user wants. Each derived property is rebuilt from these lists on every read, and the change
 * handlers re-raise the properties that depend on what changed. ActionWasApplied writes the
 * selection back as a link or an unlink.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.ViewModel.Events;
using CueListDisplayViewModel = PRIRORA.ViewModel.CueAutomation.CueListDisplayViewModel;
using Event = PRIRORA.ViewModel.Events.Event;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public class EventActionViewModel : IoActionViewModel, ILoadsInAssignerScope
    {
        #region Fields

        /// <summary>
        /// Set to Information level, so the timing message in LinkableEventModules passes this
        /// source's filter.
        /// </summary>
        private readonly static SeverityTraceSource s_trace = new SeverityTraceSource(typeof(EventActionViewModel).Name, SourceLevels.Information);

        #endregion

        #region Constructors

        /// <summary>
        /// isInput decides which side of an event is searched for modules: destinations for inputs,
        /// sources for outputs. The cue action list and the cue list are created here as children,
        /// while the two passed-in view models are only stored and observed.
        /// </summary>
        public EventActionViewModel(ActionsListViewModel actionsViewModel, EventListDisplayViewModel eventListViewModel, bool isInput) : base(isInput)
        {
            AddChildren(
                EventActionsViewModel = new CueActionsListDisplayViewModel(),
                CueListReporter = new CueListDisplayViewModel()
            );

            ActionsViewModel = actionsViewModel;
            ActionsViewModel.PropertyChanged += OnActionsPropertyChanged;

            EventListViewModel = eventListViewModel;
            ((System.Collections.Specialized.INotifyCollectionChanged)EventListViewModel.EventList).CollectionChanged += OnEventListCollectionChanged;

            EventActionsViewModel.PropertyChanged += OnEventActionsPropertyChanged;
            CueListReporter.CueListChanged += OnCueListChanged;
        }

        #endregion

        #region Properties

        public ActionsListViewModel ActionsViewModel { get; private set; }

        public EventListDisplayViewModel EventListViewModel { get; private set; }

        public CueActionsListDisplayViewModel EventActionsViewModel { get; private set; }

        public CueListDisplayViewModel CueListReporter { get; private set; }

        /// <summary>
        /// Resolves the module that the selected cue action is currently linked to. It returns null
        /// when no cue action matches or when that action's event is not in the event list. A
        /// module that cannot be found still yields a result, with a null EventModule.
        /// </summary>
        public EventAndEventModule LinkedEventModule
        {
            get
            {
                if (
                    ActionsViewModel != null &&
                    EventListViewModel != null &&
                    EventActionsViewModel != null &&
                    EventActionsViewModel.ActionListParams != null)
                {
                    EventCueActionValueEventArgs eventCueActionValueEventArgs =
                        EventActionsViewModel.ActionListParams.CueActionList.Find(IsSelectedCueAction);

                    if (eventCueActionValueEventArgs != null)
                    {
                        Event @event =
                            EventListViewModel.EventList.FirstOrDefault(e => e.UniqueId == eventCueActionValueEventArgs.EventUniqueId);

                        if (@event != null)
                        {
                            // Inputs link to event destinations and outputs to event sources, so
                            // the module id is looked up on that side only.
                            EventModule selectedEventModule =
                                IsInput ?
                                    @event.Destinations.Cast<EventModule>().FirstOrDefault(em => em.UniqueId == eventCueActionValueEventArgs.EventModuleUniqueId) :
                                    @event.Sources.Cast<EventModule>().FirstOrDefault(em => em.UniqueId == eventCueActionValueEventArgs.EventModuleUniqueId);
                            return new EventAndEventModule(@event, selectedEventModule);
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The module the user has picked, found from the selected event and module ids rather than
        /// through a cue action. CanBeApplied compares it with LinkedEventModule.
        /// </summary>
        public EventAndEventModule SelectedEventModule
        {
            get
            {
                if (
                   EventListViewModel != null &&
                   EventListViewModel.EventList != null &&
                   ActionsViewModel != null)
                {
                    Event @event =
                        EventListViewModel.EventList.FirstOrDefault(IsSelectedEvent);

                    if (@event != null)
                    {
                        EventModule selectedEventModule = null;

                        selectedEventModule =
                                IsInput ?
                                @event.Destinations.Cast<EventModule>().FirstOrDefault(IsSelectedEventModule) :
                                @event.Sources.Cast<EventModule>().FirstOrDefault(IsSelectedEventModule);
                        return new EventAndEventModule(@event, selectedEventModule);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns one entry per cue action whose event exists, in cue action order. Entries whose
        /// module is missing are kept with a null EventModule.
        /// </summary>
        public List<EventAndEventModule> AutomationEventModules
        {
            get
            {
                if (
                   EventListViewModel != null &&
                   EventListViewModel.EventList != null &&
                   EventActionsViewModel != null &&
                   EventActionsViewModel.ActionListParams != null
                )
                {
                    return
                        EventActionsViewModel.ActionListParams.CueActionList
                            .Select(ToEventAndEventModule)
                            .WhereNotNull()
                            .ToList();
                }
                return null;
            }
        }

        /// <summary>
        /// Starts with a "None" entry whose ids are all -1 and skips entries without a module. For
        /// each remaining module, the first cue action with the same event and module ids supplies
        /// the cue. If that cue id is non-zero and the cue is in CueListReporter.CueList, the entry
        /// gets the cue's id, scene name and cue number. Otherwise the entry gets cue id 0 and
        /// empty strings, so a module linked to a removed cue 7 shows cue id 0.
        /// </summary>
        public List<LinkableEventModule> LinkableEventModules
        {
            get
            {
                if (AutomationEventModules == null)
                {
                    return null;
                }

                // Stopwatch timestamps are in Stopwatch ticks, not TimeSpan ticks, and the
                // difference is logged unconverted.
                long start = Stopwatch.GetTimestamp();

                var args = new List<LinkableEventModule>();

                args.Add(new LinkableEventModule(-1, -1, -1, "None", -1, string.Empty, string.Empty));

                foreach (var em in AutomationEventModules)
                {
                    if (em.EventModule == null)
                    {
                        continue;
                    }

                    var eventActionView =
                        EventActionsViewModel.ActionListParams.CueActionList
                        .Find(e => e.EventUniqueId == em.Event.UniqueId && e.EventModuleUniqueId == em.EventModule.UniqueId);

                    if (eventActionView != null && eventActionView.CueUniqueId != 0)
                    {
                        CueValueEventArgs cue = CueListReporter.CueList.Find(c => c.UniqueId == eventActionView.CueUniqueId);

                        if (cue != null)
                        {
                            // have the actions linked to a cue
                            args.Add(
                                new LinkableEventModule(
                                    em.Event.UniqueId,
                                    em.EventModule.UniqueId,
                                    cue.UniqueId,
                                    em.Event.Name,
                                    em.EventModuleIndex,
                                    cue.SceneName,
                                    cue.CueNumber)
                            );
                        }
                        else
                        {
                            args.Add(
                                new LinkableEventModule(
                                    em.Event.UniqueId,
                                    em.EventModule.UniqueId,
                                    0,
                                    em.Event.Name,
                                    em.EventModuleIndex,
                                    string.Empty,
                                    string.Empty)
                            );
                        }
                    }
                    else
                    {
                        args.Add(new LinkableEventModule(
                            em.Event.UniqueId,
                            em.EventModule.UniqueId,
                            0,
                            em.Event.Name,
                            em.EventModuleIndex,
                            string.Empty,
                            string.Empty)
                        );
                    }
                }

                long stop = Stopwatch.GetTimestamp();

                s_trace.TraceEvent(TraceEventType.Information, 0, "Creating linkable events took {0} ticks", stop - start);

                return args;
            }
        }

        #endregion

        #region IActionViewModel members

        public override bool CanBeConfigured
        {
            get
            {
                return LinkedEventModule != null;
            }
        }

        /// <summary>
        /// True when exactly one of the linked and selected results is null, or when their event
        /// ids or module ids differ. Both null gives false. Linked event 5 module 2 against
        /// selected event 5 module 3 gives true. Two results with the same event and null modules
        /// compare equal.
        /// </summary>
        public override bool CanBeApplied
        {
            get
            {
                return
                    (LinkedEventModule == null) != (SelectedEventModule == null) ||
                    (LinkedEventModule?.Event.UniqueId != SelectedEventModule?.Event.UniqueId) ||
                    (LinkedEventModule?.EventModule?.UniqueId != SelectedEventModule?.EventModule?.UniqueId);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Scene names and cue numbers in LinkableEventModules come from the cue list.
        /// </summary>
        private void OnCueListChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("LinkableEventModules");
        }

        /// <summary>
        /// A new ActionListParams replaces the cue action list that the linked module and the
        /// linkable entries are built from.
        /// </summary>
        private void OnEventActionsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ActionListParams"))
            {
                OnPropertyChanged("LinkedEventModule");
                OnPropertyChanged("LinkableEventModules");
                OnPropertyChanged("CanBeConfigured");
                OnPropertyChanged("CanBeApplied");
            }
        }

        private void OnEventListCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("AutomationEventModules");
            OnPropertyChanged("LinkableEventModules");
        }

        /// <summary>
        /// Only the two selected id properties are forwarded, because they feed SelectedEventModule
        /// and through it the CanBeApplied comparison.
        /// </summary>
        private void OnActionsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SelectedActionEventUniqueId") ||
                e.PropertyName.Equals("SelectedActionEventModuleUniqueId"))
            {
                OnPropertyChanged("SelectedEventModule");
                OnPropertyChanged("LinkedEventModule");
                OnPropertyChanged("CanBeConfigured");
                OnPropertyChanged("CanBeApplied");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the pick into the actions view model, event id first, where SelectedEventModule
        /// reads it back.
        /// </summary>
        public void SetEventAndEventModuleUniqueId(int eventUniqueId, int eventModuleUniqueId)
        {
            ActionsViewModel.SelectedActionEventUniqueId = eventUniqueId;
            ActionsViewModel.SelectedActionEventModuleUniqueId = eventModuleUniqueId;
        }

        /// <summary>
        /// A non-negative selected event id links that event and module to the selected cue and the
        /// zero-based action index. A negative id, such as the -1 of the "None" entry, removes the
        /// existing link if there is one.
        /// </summary>
        public override void ActionWasApplied()
        {
            if (ActionsViewModel.SelectedActionEventUniqueId >= 0)
            {
                EventActionsViewModel.LinkEventToCueAction(
                    ActionsViewModel.SelectedActionEventUniqueId,
                    ActionsViewModel.SelectedActionEventModuleUniqueId,
                    ActionsViewModel.SelectedCueId,
                    ActionsViewModel.SelectedActionIndex - 1);
            }
            else
            {
                if (LinkedEventModule != null)
                {
                    EventCueActionValueEventArgs linkedCueAction =
                        EventActionsViewModel.ActionListParams.CueActionList.Find(IsSelectedCueAction);
                    // linkedCueAction is the action that LinkedEventModule found, so it is
                    // non-null here. Its module id is used because LinkedEventModule.EventModule
                    // can be null.
                    EventActionsViewModel.UnlinkFromCueAction(LinkedEventModule.Event.UniqueId, linkedCueAction.EventModuleUniqueId);
                }
            }
        }

        /// <summary>
        /// Event actions take no state from the input or output actions lists.
        /// </summary>
        public override void UpdateFromInputActionsListViewModel(AutomationInputActionsListViewModel inputActionVm) { }
        public override void UpdateFromOutputActionsListViewModel(AutomationOutputActionsListViewModel outputActionVm) { }

        #endregion

        #region ILoadsInAssignerScope

        /// <summary>
        /// Connects the cue action list and cue list children to the assigner controls named
        /// ActionsListDisplay and CueListDisplay.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControl(EventActionsViewModel, "ActionsListDisplay");
            assignerScope.BuildAssignerControl(CueListReporter, "CueListDisplay");
        }

        #endregion

        #region Predicates for find methods only used within this class

        /// <summary>
        /// SelectedActionIndex is one-based and ActionIndex is zero-based, so a selected index of 3
        /// matches ActionIndex 2.
        /// </summary>
        private bool IsSelectedCueAction(EventCueActionValueEventArgs cueAction)
        {
            return
                cueAction.CueUniqueId == ActionsViewModel.SelectedCueId &&
                cueAction.ActionIndex == ActionsViewModel.SelectedActionIndex - 1;
        }

        private bool IsSelectedEvent(Event @event)
        {
            return @event.UniqueId == ActionsViewModel.SelectedActionEventUniqueId;
        }

        private bool IsSelectedEventModule(EventModule eventModule)
        {
            return eventModule.UniqueId == ActionsViewModel.SelectedActionEventModuleUniqueId;
        }

        /// <summary>
        /// Returns null when the event is not in the list, so AutomationEventModules can drop it.
        /// The module is searched on the side chosen by IsInput and may be null.
        /// </summary>
        private EventAndEventModule ToEventAndEventModule(EventCueActionValueEventArgs cueAction)
        {
            Event @event = EventListViewModel.EventList.FirstOrDefault(e => e.UniqueId == cueAction.EventUniqueId);

            if (@event != null)
            {
                EventModule selectedEventModule = null;

                selectedEventModule =
                        IsInput ?
                        @event.Destinations.Cast<EventModule>().FirstOrDefault(em => em.UniqueId == cueAction.EventModuleUniqueId) :
                        @event.Sources.Cast<EventModule>().FirstOrDefault(em => em.UniqueId == cueAction.EventModuleUniqueId);
                return new EventAndEventModule(@event, selectedEventModule);
            }

            return null;
        }
        #endregion
    }
}
