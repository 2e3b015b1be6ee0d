/*
 * Lets a user pick, for one currently selected path (a regularity plus an index), an event and its
 * source for each of three path slots. An event list and a path list view model built on it supply
 * the data. Changes on either rebuild three selectable collections and re-raise the three computed
 * selections. SelectPathEventModule writes the chosen pair, or an all-zero link that clears the
 * slot, back to the path list for the current path. SetCurrentPath chooses which path the lists
 * and selections reflect, and LoadInScope binds the child assigner controls by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Events;
using PRIRORA.UtilsLib;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow {
    public class PathEventsViewModel : ContainerViewModel, ILoadsInAssignerScope {
        private readonly EventListDisplayViewModel _eventList;
        private readonly EventModulePathListDisplayViewModel _eventPathList;

        /// <summary>
        /// Start at the enum default and 0 until SetCurrentPath runs; the selection getters,
        /// RefreshPathListViewModels and SelectPathEventModule all read these two fields.
        /// </summary>
        private AssignerRegularity _currentPathRegularity;
        private int _currentPathIndex;

        /// <summary>
        /// Keys 1 to 3 are slot numbers; key 0 holds null, and the members here read only keys 1 to
        /// 3.
        /// </summary>
        private readonly Dictionary<int, ObservableCollection<PathEventAndSourceContainer>> _pathEventAndSourceContainers;

        private readonly LedSwitchAssignerControlViewModel _assignedPathEventModule1;
        private readonly LedSwitchAssignerControlViewModel _assignedPathEventModule2;
        private readonly LedSwitchAssignerControlViewModel _assignedPathEventModule3;

        private readonly LedAssignerControlViewModel _pathEventGuiEnable;

        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource(nameof(PathEventsViewModel));

        public PathEventsViewModel(EventListDisplayViewModel eventList) {
            _eventList = eventList;
            // Each field is assigned inside the argument list, so the fields and the registered
            // children are the same instances; the path list receives the event list before any
            // handler is attached.
            AddChildren(
                _eventPathList = new EventModulePathListDisplayViewModel { EventList = _eventList },
                _assignedPathEventModule1 = new LedSwitchAssignerControlViewModel(),
                _assignedPathEventModule2 = new LedSwitchAssignerControlViewModel(),
                _assignedPathEventModule3 = new LedSwitchAssignerControlViewModel(),
                _pathEventGuiEnable = new LedAssignerControlViewModel()
            );

            // Both handlers are attached before the first refresh, so later changes on either list
            // keep the slot lists current.
            _eventList.PropertyChanged += HandleListPropertyChanged;
            _eventPathList.PropertyChanged += HandleListPropertyChanged;

            _pathEventAndSourceContainers = new Dictionary<int, ObservableCollection<PathEventAndSourceContainer>>
                                                {
                                                    { 0, null }
                                                };
            // Each collection is created once and only cleared and refilled later, so the
            // SelectablePathEventModules properties keep returning the same instances and bound
            // views see item changes rather than needing a property notification.
            for (var i = 1; i <= 3; i++) {
                _pathEventAndSourceContainers[i] = new ObservableCollection<PathEventAndSourceContainer>();
            }
            // The first build uses the default path, so it holds only the none entry, global
            // entries and entries for that default path.
            RefreshPathListViewModels();
        }

        public ObservableCollection<PathEventAndSourceContainer> SelectablePathEventModules1 {
            get { return _pathEventAndSourceContainers[1]; }
        }

        public ObservableCollection<PathEventAndSourceContainer> SelectablePathEventModules2 {
            get { return _pathEventAndSourceContainers[2]; }
        }

        public ObservableCollection<PathEventAndSourceContainer> SelectablePathEventModules3 {
            get { return _pathEventAndSourceContainers[3]; }
        }

        /// <summary>
        /// A new container is built on every read; Equals compares event id, source id and slot, so
        /// a view can match it against an entry in SelectablePathEventModules1.
        /// </summary>
        public PathEventAndSourceContainer SelectedPathEventModule1 {
            get {
                return new PathEventAndSourceContainer(
                    eventObj: _eventPathList.EventForPathWithIndex(
                        _currentPathRegularity,
                        _currentPathIndex,
                        1),
                    sourceObj: _eventPathList.EventSourceForPathWithIndex(
                        _currentPathRegularity,
                        _currentPathIndex,
                        1),
                    pathIndex: 1);
            }
        }

        public PathEventAndSourceContainer SelectedPathEventModule2 {
            get {
                return new PathEventAndSourceContainer(
                    eventObj: _eventPathList.EventForPathWithIndex(
                        _currentPathRegularity,
                        _currentPathIndex,
                        2),
                    sourceObj: _eventPathList.EventSourceForPathWithIndex(
                        _currentPathRegularity,
                        _currentPathIndex,
                        2),
                    pathIndex: 2);
            }
        }

        public PathEventAndSourceContainer SelectedPathEventModule3 {
            get {
                return new PathEventAndSourceContainer(
                    eventObj: _eventPathList.EventForPathWithIndex(
                        _currentPathRegularity,
                        _currentPathIndex,
                        3),
                    sourceObj: _eventPathList.EventSourceForPathWithIndex(
                        _currentPathRegularity,
                        _currentPathIndex,
                        3),
                    pathIndex: 3);
            }
        }

        public LedSwitchAssignerControlViewModel AssignedPathEventModule1 {
            get { return _assignedPathEventModule1; }
        }

        public LedSwitchAssignerControlViewModel AssignedPathEventModule2 {
            get { return _assignedPathEventModule2; }
        }

        public LedSwitchAssignerControlViewModel AssignedPathEventModule3 {
            get { return _assignedPathEventModule3; }
        }

        public LedAssignerControlViewModel PathEventGuiEnable {
            get { return _pathEventGuiEnable; }
        }

        /// <summary>
        /// pathIndex is the slot number, 1 to 3. A container missing its event or source, such as
        /// the shared none entry, takes the else branch and clears the slot.
        /// </summary>
        public void SelectPathEventModule(PathEventAndSourceContainer eventModule, int pathIndex) {
            if (eventModule?.Event != null && eventModule.Source != null) {
                _eventPathList.LinkEventToPathWithIndex(
                    eventUniqueId: eventModule.Event.UniqueId,
                    moduleUniqueId: eventModule.Source.UniqueId,
                    pathRegularity: _currentPathRegularity,
                    pathRegular: _currentPathIndex,
                    pathControlIndex: pathIndex
                );
            }
            else {
                // Zero ids for both event and module stand for an empty link on this slot of the
                // current path.
                _eventPathList.LinkEventToPathWithIndex(
                    eventUniqueId: 0,
                    moduleUniqueId: 0,
                    pathRegularity: _currentPathRegularity,
                    pathRegular: _currentPathIndex,
                    pathControlIndex: pathIndex);
            }
        }

        private void RefreshPathListViewModels() {
            for (var i = 1; i <= 3; i++) {
                // Clearing first keeps repeated refreshes from piling up duplicate entries.
                _pathEventAndSourceContainers[i].Clear();
            }

            // One none instance with null event and source and slot 0 is shared by all three lists
            // and always comes first.
            var eventPathListNone = new PathEventAndSourceContainer(null, null, 0);
            for (var i = 1; i <= 3; i++) {
                _pathEventAndSourceContainers[i].Add(eventPathListNone);
            }

            // With no parameters, each list holds only the none entry.
            if (_eventPathList.ModulePathListParams != null) {
                foreach (var globalValue in _eventPathList.ModulePathListParams.ModulePathList) {
                    // Global entries ignore the current path and slot; the same instance, with
                    // slot 0, is added to all three lists.
                    if (globalValue.PathRegularity == AssignerRegularity.Global) {
                        var eventPathListGlobal = new PathEventAndSourceContainer(
                            eventObj: _eventList.EventWithUniqueId(globalValue.EventUniqueId),
                            sourceObj: _eventList.EventSourceWithUniqueIds(globalValue.EventUniqueId, globalValue.ModuleUniqueId),
                            pathIndex: 0
                        );
                        for (var i = 1; i <= 3; i++) {
                            _pathEventAndSourceContainers[i].Add(eventPathListGlobal);
                        }
                    }
                    else if ((globalValue.PathControlIndex <= 0 || globalValue.PathControlIndex > 3)) {
                        Tracer.TraceEvent(
                            System.Diagnostics.TraceEventType.Error,
                            0,
                            $"Invalid path control index: {globalValue.PathControlIndex}");
                    }
                    else if (globalValue.PathRegularity == _currentPathRegularity && globalValue.PathRegular == _currentPathIndex) {
                        _pathEventAndSourceContainers[globalValue.PathControlIndex].Add(
                            new PathEventAndSourceContainer(
                            eventObj: _eventList.EventWithUniqueId(globalValue.EventUniqueId),
                            sourceObj: _eventList.EventSourceWithUniqueIds(globalValue.EventUniqueId, globalValue.ModuleUniqueId),
                            pathIndex: globalValue.PathControlIndex
                        ));
                    }
                }
            }
        }

        /// <summary>
        /// Any property change on either list, whatever its name, rebuilds the slot lists and
        /// re-raises all three selections.
        /// </summary>
        private void HandleListPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RefreshPathListViewModels();
            OnPropertyChanged(nameof(SelectedPathEventModule1));
            OnPropertyChanged(nameof(SelectedPathEventModule2));
            OnPropertyChanged(nameof(SelectedPathEventModule3));
        }

        /// <summary>
        /// Fields are set before the notifications so that the selection getters read the new path;
        /// the lists are rebuilt for that path before the notifications.
        /// </summary>
        public void SetCurrentPath(AssignerRegularity regularity, int regular) {
            _currentPathRegularity = regularity;
            _currentPathIndex = regular;
            RefreshPathListViewModels();
            OnPropertyChanged(nameof(SelectedPathEventModule1));
            OnPropertyChanged(nameof(SelectedPathEventModule2));
            OnPropertyChanged(nameof(SelectedPathEventModule3));
        }

        /// <summary>
        /// Unpacks the event args and runs the same update as the other overload.
        /// </summary>
        public void SetCurrentPath(RegularityRegularValueEventArgs e) {
            SetCurrentPath(
                regularity: e.Regularity,
                regular: e.Regular);
        }

        /// <summary>
        /// Immutable pair of an event and one of its sources, tagged with the slot it belongs to;
        /// slot 0 marks the none entry and global entries.
        /// </summary>
        public class PathEventAndSourceContainer : UIFramework.ViewModel {
            private readonly Event _eventObj;
            private readonly EventSource _sourceObj;
            private readonly int _pathIndex;

            public PathEventAndSourceContainer(Event eventObj, EventSource sourceObj, int pathIndex) {
                _eventObj = eventObj;
                _sourceObj = sourceObj;
                _pathIndex = pathIndex;
            }

            public Event Event {
                get { return _eventObj; }
            }

            public EventSource Source {
                get { return _sourceObj; }
            }

            public int PathControlIndex {
                get { return _pathIndex; }
            }

            /// <summary>
            /// False for the none entry and whenever either lookup returned nothing.
            /// </summary>
            public bool IsValid {
                get {
                    return Event != null && Source != null;
                }
            }

            /// <summary>
            /// Position of the source within Event.Sources, matched by UniqueId. First throws if no
            /// source in that list carries the id; with a missing event or source the result is 0.
            /// </summary>
            public int SourceIndex {
                get {
                    return Event != null && Source != null
                               ? Event.Sources.IndexOf(Event.Sources.First(captionSet => captionSet.UniqueId == Source.UniqueId))
                               : 0;
                }
            }

            /// <summary>
            /// The position is shown one-based. For example, an event named Alarm whose source sits
            /// at position 0 displays as "Alarm [1]"; without an event and a source the result is
            /// null.
            /// </summary>
            public string DisplayString {
                get {
                    return Event != null & Source != null
                               ? Event.Name + " [" + (SourceIndex + 1).ToString() + "]"
                               : null;
                }
            }

            /// <summary>
            /// XOR of both ids and the slot. For example, event 5, source 3 and slot 1 give 5^3 =
            /// 6, then 6^1 = 7.
            /// </summary>
            public override int GetHashCode() {
                return Event != null && Source != null
                           ? Event.UniqueId ^ Source.UniqueId ^ PathControlIndex
                           : base.GetHashCode();
            }

            /// <summary>
            /// A missing event or source counts as id 0, so two containers compare equal when both
            /// ids and the slot match, whatever instances they wrap.
            /// </summary>
            public override bool Equals(object obj) {
                var container = obj as PathEventAndSourceContainer;
                if (container != null) {
                    return
                        (container.Event?.UniqueId ?? 0) == (Event?.UniqueId ?? 0) &&
                        (container.Source?.UniqueId ?? 0) == (Source?.UniqueId ?? 0) &&
                        container.PathControlIndex == PathControlIndex;
                }
                else {
                    return false;
                }
            }

            /// <summary>
            /// Produces, for example, "PathEventAndSourceContainer:5|3|1" for event 5, source 3 and
            /// slot 1, with 0 for a missing part.
            /// </summary>
            public override string ToString() {
                return "PathEventAndSourceContainer:" +
                       (Event?.UniqueId ?? 0) + "|" +
                       (Source?.UniqueId ?? 0) + "|" +
                       PathControlIndex;
            }
        }

        /// <summary>
        /// The path list is built in the outer scope under "PathControls". The slot and GUI-enable
        /// controls are built in a child scope created from it with NamePrefix "PathEvents.", which
        /// is disposed once building ends.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope) {
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string> {
                    { _eventPathList, "PathControls" }
                });
            using (var scope = new AssignerScope(assignerScope) { NamePrefix = "PathEvents." }) {
                scope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string> {
                        { AssignedPathEventModule1, "PathEventControl1" },
                        { AssignedPathEventModule2, "PathEventControl2" },
                        { AssignedPathEventModule3, "PathEventControl3" },
                        { PathEventGuiEnable, "PathEventGuiEnable" }
                    });
            }
        }
    }
}
