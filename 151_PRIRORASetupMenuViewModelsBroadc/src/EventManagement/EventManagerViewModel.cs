/*
 * Coordinates the event manager screen: it builds and owns the child view models for the event
 * list, event states, selected event, its source and destination, the automation cue list and
 * seven assigner switches, and relays their change notifications as its own events. When a
 * source's or destination's settings change, it registers itself as their committer and lends them
 * a shared routing view model and routed-domains query. Committed settings then come back through
 * CommitEventModuleSettings and go out as configure requests for the selected event. Attaching the
 * first view and detaching the last start and stop those queries, and the last detach also resets
 * edit mode and the set of events being edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.ViewModel.Events;
using PRIRORA.ViewModel.Routing;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement
{
    /// <summary>
    /// Receives committed module settings from the selected source or destination settings, because
    /// ApplySource and ApplyDestination register this instance as their committer.
    /// </summary>
    public class EventManagerViewModel : ContainerViewModel, ICommitsEventModuleSettings
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EventManagerViewModel");


        private readonly QuickControlLabelsViewModel m_quickControlLabelsViewModel;
        private readonly EventListDisplayViewModel m_allNamesListViewModel;
        private readonly EventStatesDisplayViewModel m_stateListViewModel;
        private readonly EventDisplayViewModel m_selectedNameViewModel;
        private readonly EventSourceDisplayViewModel m_selectedNameSourceViewModel;
        private readonly EventDestinationDisplayViewModel m_selectedNameDestinationViewModel;
        private readonly CueListDisplayViewModel m_automationCueListViewModel;

        private readonly LedSwitchAssignerControlViewModel m_new;
        private readonly LedSwitchAssignerControlViewModel m_duplicate;
        private readonly LedSwitchAssignerControlViewModel m_delete;
        private readonly LedSwitchAssignerControlViewModel m_addSource;
        private readonly LedSwitchAssignerControlViewModel m_addDestination;
        private readonly LedSwitchAssignerControlViewModel m_removeSource;
        private readonly LedSwitchAssignerControlViewModel m_removeDestination;

        /// <summary>
        /// Holds the ids of events marked as being edited. Through the methods below an id is never
        /// added twice, but EditingEventIds hands out this same list, not a copy.
        /// </summary>
        private readonly List<int> m_editingNameIds = new List<int>();

        private bool m_canEditDetails;
        /// <summary>
        /// Starts true, so the details panel is shown until the setter is called.
        /// </summary>
        private bool m_showDetailsPanel = true;
        private bool m_isEditModeOn;

        public event EventHandler EditingEventIdsChanged;

        protected virtual void OnEditingEventIdsChanged()
        {
            EditingEventIdsChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<IntValueEventArgs> EventEnabledStateChanged;

        protected virtual void OnEventEnabledStateChanged(int enabledStateEventId)
        {
            EventEnabledStateChanged?.Invoke(this, new IntValueEventArgs(enabledStateEventId));
        }

        public EventManagerViewModel(QuickControlLabelsViewModel quickControlLabels)
        {
            m_quickControlLabelsViewModel = quickControlLabels;

            // One context provider is shared by both routing view models and both query view
            // models built below.
            var serviceClientContextProvider = new ServiceClientContextProvider(GetType().ToString());

            // The cue list is created and added before the next two lines, so the reporters handed
            // to the cue source and destination settings are never null.
            AddChildren(
                        m_automationCueListViewModel =
                        new CueListDisplayViewModel()
                       );

            CueEventSourceSettings.CueListReporter = m_automationCueListViewModel;
            CueEventDestinationSettings.CueListReporter = m_automationCueListViewModel;

            // Arguments are evaluated left to right, so the list, event, source and destination
            // fields are already assigned when their properties are read for the states view
            // model's constructor; moving that line earlier would pass nulls.
            AddChildren(
                        m_allNamesListViewModel = new EventListDisplayViewModel(null),
                        m_selectedNameViewModel = new EventDisplayViewModel(),
                        m_selectedNameSourceViewModel = new EventSourceDisplayViewModel(new Dictionary<int, EventSource>()),
                        m_selectedNameDestinationViewModel = new EventDestinationDisplayViewModel(new Dictionary<int, EventDestination>()),
                        m_stateListViewModel = new EventStatesDisplayViewModel(ListViewModel, SelectedEventViewModel,
                           SelectedEventSourceViewModel, SelectedEventDestinationViewModel),
                        SourceRouting = new SingleSubjectRoutingViewModel(serviceClientContextProvider),
                        DestinationRouting = new SingleSubjectRoutingViewModel(serviceClientContextProvider),
                        SourceRoutedQueryViewModel = new RoutedDomainsQueryViewModel(serviceClientContextProvider),
                        DestRoutedQueryViewModel = new RoutedDomainsQueryViewModel(serviceClientContextProvider),
                        m_new = new LedSwitchAssignerControlViewModel(),
                        m_duplicate = new LedSwitchAssignerControlViewModel(),
                        m_delete = new LedSwitchAssignerControlViewModel(),
                        m_addSource = new LedSwitchAssignerControlViewModel(),
                        m_addDestination = new LedSwitchAssignerControlViewModel(),
                        m_removeSource = new LedSwitchAssignerControlViewModel(),
                        m_removeDestination = new LedSwitchAssignerControlViewModel()
                       );

            // The handlers are attached only after every child has been constructed.
            m_allNamesListViewModel.EventEnabledStateChanged += OnEventEnabledStateChanged;

            SelectedEventViewModel.EventUpdated += UpdateEvent;
            SelectedEventSourceViewModel.EventSourceChanged += UpdateEventSource;
            SelectedEventDestinationViewModel.EventDestinationChanged += UpdateEventDestination;
            // A change to the source's settings reaches ApplySource, which rewires routing, while
            // EventSourceChanged reaches UpdateEventSource.
            SelectedEventSourceViewModel.EventSourceSettingsChanged += ApplySource;
            SelectedEventDestinationViewModel.EventDestinationSettingsChanged += ApplyDestination;
        }

        public QuickControlLabelsViewModel QuickControlLabelsViewModel => m_quickControlLabelsViewModel;

        public EventListDisplayViewModel ListViewModel => m_allNamesListViewModel;

        public EventStatesDisplayViewModel StatesListViewModel => m_stateListViewModel;

        public EventDisplayViewModel SelectedEventViewModel => m_selectedNameViewModel;

        public EventSourceDisplayViewModel SelectedEventSourceViewModel => m_selectedNameSourceViewModel;

        public EventDestinationDisplayViewModel SelectedEventDestinationViewModel => m_selectedNameDestinationViewModel;

        public SingleSubjectRoutingViewModel SourceRouting {get;internal set;}

        public SingleSubjectRoutingViewModel DestinationRouting {get;internal set;}

        public RoutedDomainsQueryViewModel SourceRoutedQueryViewModel {get;internal set;}

        public RoutedDomainsQueryViewModel DestRoutedQueryViewModel {get;internal set;}

        public LedSwitchAssignerControlViewModel New => m_new;

        public LedSwitchAssignerControlViewModel Duplicate => m_duplicate;

        public LedSwitchAssignerControlViewModel Delete => m_delete;

        public LedSwitchAssignerControlViewModel AddSource => m_addSource;

        public LedSwitchAssignerControlViewModel AddDestination => m_addDestination;

        public LedSwitchAssignerControlViewModel RemoveSource => m_removeSource;

        public LedSwitchAssignerControlViewModel RemoveDestination => m_removeDestination;

        public List<int> EditingEventIds => m_editingNameIds;

        /// <summary>
        /// Toggles only when the current membership differs from the requested one. For example,
        /// with id 5 absent, (false != true) adds it; a second call with true finds (true != true)
        /// false and raises nothing.
        /// </summary>
        public void SetIsEditingEvent(int eventId, bool isEditing = true)
        {
            if (m_editingNameIds.Contains(eventId) != isEditing)
            {
                ToggleEditingEvent(eventId);
            }
        }

        /// <summary>
        /// Adds the id when absent and removes it when present, then raises both the property
        /// notification and EditingEventIdsChanged.
        /// </summary>
        public void ToggleEditingEvent(int eventId)
        {
            if (m_editingNameIds.Contains(eventId))
            {
                m_editingNameIds.Remove(eventId);
            }
            else
            {
                m_editingNameIds.Add(eventId);
            }

            OnPropertyChanged(nameof(EditingEventIds));
            OnEditingEventIdsChanged();
        }

        /// <summary>
        /// Both notifications are raised even when the list was already empty.
        /// </summary>
        public void ClearEditingEvents()
        {
            m_editingNameIds.Clear();
            OnPropertyChanged(nameof(EditingEventIds));
            OnEditingEventIdsChanged();
        }

        public bool CanEditDetails
        {
            get { return m_canEditDetails; }
            // The notification is raised on every set, including when the value does not change;
            // the two setters below behave the same way.
            set
            {
                m_canEditDetails = value;
                OnPropertyChanged(nameof(CanEditDetails));
            }
        }

        public bool ShowDetailsPanel
        {
            get { return m_showDetailsPanel; }
            set
            {
                m_showDetailsPanel = value;
                OnPropertyChanged(nameof(ShowDetailsPanel));
            }
        }

        public bool IsEditModeOn
        {
            get { return m_isEditModeOn; }
            // Only ToggleEditMode and LastViewDetached change this value.
            private set
            {
                m_isEditModeOn = value;
                OnPropertyChanged(nameof(IsEditModeOn));
            }
        }

        /// <summary>
        /// Null arguments are dropped; otherwise the list's event id is re-raised as this view
        /// model's EventEnabledStateChanged.
        /// </summary>
        private void OnEventEnabledStateChanged(object sender, IntValueEventArgs e)
        {
            if (e != null)
            {
                OnEventEnabledStateChanged(e.IntValue);
            }
        }

        /// <summary>
        /// Raises SelectedEventChanged first and then refreshes the source's tally availability
        /// against the newly selected event.
        /// </summary>
        private void UpdateEvent(object sender, EventArgs e)
        {
            OnSelectedEventChanged();
            DebugAblePrint();
        }

        /// <summary>
        /// Unlike the event and source handlers, this one does not refresh tally availability.
        /// </summary>
        private void UpdateEventDestination(object sender, EventArgs e)
        {
            OnSelectedEventDestinationChanged();
        }

        /// <summary>
        /// The committer is registered even when the settings are not routable. The destination
        /// query is stopped before the shared routing objects are handed to new settings; settings
        /// that are not routable get neither object, and the query stays stopped.
        /// </summary>
        private void ApplyDestination(object sender, EventArgs e)
        {
            var settings = SelectedEventDestinationViewModel?.EventDestination?.Settings;
            settings?.SetModuleSettingsCommitter(this);

            DestRoutedQueryViewModel.Stop();
            if (settings is IRoutableEventModuleSettings routable)
            {
                routable.Routing = DestinationRouting;
                routable.RoutedDomainsQueryViewModel = DestRoutedQueryViewModel;

                // With no view attached, the query is stopped once more after the hand-over; with
                // a view attached it stays as the assignments left it.
                if (!AnyViewsAttached)
                {
                    DestRoutedQueryViewModel.Stop();
                }
            }
        }

        private void UpdateEventSource(object sender, EventArgs e)
        {
            OnSelectedEventSourceChanged();
            DebugAblePrint();
        }

        /// <summary>
        /// Same steps as ApplyDestination, using the source's routing view model and query,
        /// followed by a tally availability refresh.
        /// </summary>
        private void ApplySource(object sender, EventArgs e)
        {
            var settings = SelectedEventSourceViewModel?.EventSource?.Settings;
            settings?.SetModuleSettingsCommitter(this);

            SourceRoutedQueryViewModel.Stop();
            if (settings is IRoutableEventModuleSettings routable)
            {
                routable.Routing = SourceRouting;
                routable.RoutedDomainsQueryViewModel = SourceRoutedQueryViewModel;

                if (!AnyViewsAttached)
                {
                    SourceRoutedQueryViewModel.Stop();
                }
            }
            DebugAblePrint();
        }

        /// <summary>
        /// Returns early unless both a selected event and a selected source exist; otherwise passes
        /// the event's tally source id to the source view model to set whether the tally is
        /// available.
        /// </summary>
        private void DebugAblePrint()
        {
            if (SelectedEventSourceViewModel?.EventSource == null || SelectedEventViewModel?.Event == null)
            {
                return;
            }

            var id = SelectedEventViewModel.Event.EventTallySourceId;
            SelectedEventSourceViewModel.SetIsEventTallyAvailable(id);
        }

        /// <summary>
        /// base.Load runs first, then the assigner controls are built inside one regular scope at
        /// index 0, which is disposed when the using block ends.
        /// </summary>
        public override void Load()
        {
            base.Load();

            using (var scope = new AssignerScope
            {
                Regularity = AssignerRegularity.Regular,
                Regular = 1,
                Index = 0
            })
            {
                // Children are loaded with the base scope; the named controls below are built
                // under the scope extended by "Manager.".
                LoadAllScopedChildren(scope);

                // Each of the thirteen controls is paired with the name it is built under in the
                // extended scope.
                scope.Extend("Manager.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {m_allNamesListViewModel, "EventListDisplay"},
                    {StatesListViewModel, "EventStateListDisplay"},
                    {SelectedEventViewModel, "SelectedEventDisplay"},
                    {SelectedEventSourceViewModel, "SelectedEventSourceDisplay"},
                    {SelectedEventDestinationViewModel, "SelectedEventDestinationDisplay"},
                    {m_automationCueListViewModel, "AutomationCueListDisplay"},
                    {New, "New"},
                    {Duplicate, "Duplicate"},
                    {Delete, "Delete"},
                    {AddSource, "AddSource"},
                    {AddDestination, "AddDestination"},
                    {RemoveSource, "RemoveSource"},
                    {RemoveDestination, "RemoveDestination"}
                });
            }

        }

        public event EventHandler SelectedEventChanged;

        protected virtual void OnSelectedEventChanged()
        {
            SelectedEventChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectedEventSourceChanged;

        protected virtual void OnSelectedEventSourceChanged()
        {
            SelectedEventSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectedEventDestinationChanged;

        protected virtual void OnSelectedEventDestinationChanged()
        {
            SelectedEventDestinationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Re-raises all three selection events so that handlers subscribed by now get the current
        /// selection. Queries start only for routable source or destination settings, and
        /// base.FirstViewAttached runs last.
        /// </summary>
        public override void FirstViewAttached()
        {
            OnSelectedEventChanged();
            OnSelectedEventSourceChanged();
            OnSelectedEventDestinationChanged();

            var routables = SelectedEventSourceViewModel?.EventSource?.Settings;
            if (routables is IRoutableEventModuleSettings routable)
            {
                routable.StartQuery();
            }
            var routables2 = SelectedEventDestinationViewModel?.EventDestination?.Settings;
            if (routables2 is IRoutableEventModuleSettings routable2)
            {
                routable2.StartQuery();
            }

            base.FirstViewAttached();
        }

        /// <summary>
        /// Edit mode is switched off and the editing ids are cleared before the routable queries
        /// are stopped and the base runs, so a later first attach starts with no events marked for
        /// editing.
        /// </summary>
        public override void LastViewDetached()
        {
            IsEditModeOn = false;
            ClearEditingEvents();

            var routables = SelectedEventSourceViewModel?.EventSource?.Settings;
            if (routables is IRoutableEventModuleSettings routable)
            {
                routable.StopQuery();
            }
            var routables2 = SelectedEventDestinationViewModel?.EventDestination?.Settings;
            if (routables2 is IRoutableEventModuleSettings routable2)
            {
                routable2.StopQuery();
            }
            base.LastViewDetached();
        }

        /// <summary>
        /// Turning edit mode off clears the editing ids and raises their change events; turning it
        /// on leaves the list as it is.
        /// </summary>
        public void ToggleEditMode()
        {
            IsEditModeOn = !IsEditModeOn;

            if (!IsEditModeOn)
            {
                ClearEditingEvents();
            }
        }

        /// <summary>
        /// Picks the branch by the runtime type of the arguments. Nothing is configured unless an
        /// event is selected along with the matching source or destination, so in that case the
        /// commit is dropped silently.
        /// </summary>
        public void CommitEventModuleSettings(EventModuleSettingsValueEventArgs moduleSettingsArgs)
        {
            if (moduleSettingsArgs is EventSourceSettingsValueEventArgs sourceSettingsValueEventArgs)
            {
                if (SelectedEventViewModel?.Event != null)
                {
                    if (SelectedEventSourceViewModel?.EventSource != null)
                    {
                        // The configure request carries the selected event's unique id, the
                        // selected source's unique id and the committed settings.
                        var args = new ConfigureEventSourceValueEventArgs(SelectedEventViewModel.Event.UniqueId, SelectedEventSourceViewModel.EventSource.UniqueId, sourceSettingsValueEventArgs);
                        SelectedEventSourceViewModel.Configure(args);
                    }
                }
            }

            if (moduleSettingsArgs is EventDestinationSettingsValueEventArgs destinationSettingsValueEventArgs)
            {
                if (SelectedEventViewModel?.Event != null)
                {
                    if (SelectedEventDestinationViewModel?.EventDestination != null)
                    {
                        // Mirrors the source branch, sending the destination's unique id and
                        // settings to the destination view model.
                        var args = new ConfigureEventDestinationValueEventArgs(SelectedEventViewModel.Event.UniqueId, SelectedEventDestinationViewModel.EventDestination.UniqueId, destinationSettingsValueEventArgs);
                        SelectedEventDestinationViewModel.Configure(args);
                    }
                }
            }
        }
    }
}
