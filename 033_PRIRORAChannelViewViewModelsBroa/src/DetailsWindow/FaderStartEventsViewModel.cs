/*
 * Offers two pick lists of event and source pairs, one for fader-open triggers and one for
 * fader-close triggers, filtered to the current path, and writes the user's pick back as a link on
 * that path. Two path-list child view models, one per direction, hold the module path entries, and
 * the shared event list turns the unique ids in those entries into Event and EventSource objects.
 * A property change on the event list or on either child, or a call to SetCurrentPath, rebuilds
 * both lists and then raises change notifications for the two selected properties. The current
 * path fields are shared state, read by the filtering, the selected getters and the linking, so
 * SetCurrentPath should come first; until then those fields hold their default values.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class FaderStartEventsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly EventListDisplayViewModel eventList;
        private readonly EventModulePathListDisplayViewModel openPathListDisplayViewModel;
        private readonly EventModulePathListDisplayViewModel closePathListDisplayViewModel;

        /// <summary>
        /// Current path as a regularity and regular number; it is set only by SetCurrentPath.
        /// </summary>
        private AssignerRegularity componentRegularity;
        private int componentRegular;

        private ObservableCollection<EventAndSourceContainer> selectableFaderOpenEventModules;
        private ObservableCollection<EventAndSourceContainer> selectableFaderCloseEventModules;

        public FaderStartEventsViewModel(EventListDisplayViewModel eventList)
        {
            this.eventList = eventList;

            // The children are assigned inside the AddChildren call so the readonly fields are set
            // in the constructor, and both share the same event list for id lookups.
            AddChildren(openPathListDisplayViewModel = new EventModulePathListDisplayViewModel { EventList = this.eventList, }, closePathListDisplayViewModel = new EventModulePathListDisplayViewModel { EventList = this.eventList, });
            this.eventList.PropertyChanged += UpdateState;
            openPathListDisplayViewModel.PropertyChanged += UpdateState;
            closePathListDisplayViewModel.PropertyChanged += UpdateState;
            // The collections are created once here and afterwards only cleared and refilled, so a
            // bound view keeps the same instances; they must exist before the first rebuild below.
            SelectableFaderOpenEventModules = new ObservableCollection<EventAndSourceContainer>();
            SelectableFaderCloseEventModules = new ObservableCollection<EventAndSourceContainer>();
            UpdateEventsCollections();
        }

        public ObservableCollection<EventAndSourceContainer> SelectableFaderOpenEventModules
        {
            get
            {
                return selectableFaderOpenEventModules;
            }
            private set { selectableFaderOpenEventModules = value; }
        }

        public ObservableCollection<EventAndSourceContainer> SelectableFaderCloseEventModules
        {
            get
            {
                return selectableFaderCloseEventModules;
            }
            private set { selectableFaderCloseEventModules = value; }
        }

        /// <summary>
        /// A new container is built on each read; because Equals compares event and source unique
        /// ids, it still matches the equal entry in the selectable list.
        /// </summary>
        public EventAndSourceContainer SelectedFaderOpenEventModule { get { return new EventAndSourceContainer(openPathListDisplayViewModel.EventForPath(componentRegularity, componentRegular), openPathListDisplayViewModel.EventSourceForPath(componentRegularity, componentRegular)); } }
        public EventAndSourceContainer SelectedFaderCloseEventModule { get { return new EventAndSourceContainer(closePathListDisplayViewModel.EventForPath(componentRegularity, componentRegular), closePathListDisplayViewModel.EventSourceForPath(componentRegularity, componentRegular)); } }

        /// <summary>
        /// Routes by SourceType: FaderOpen goes to the open child, FaderClose to the close child,
        /// and a null argument or any other type does nothing.
        /// </summary>
        public void SelectFaderStartEventModule(EventAndSourceContainer eventModule)
        {
            if (eventModule == null)
            {
                return;
            }

            EventModulePathListDisplayViewModel eventModulePathListDisplayViewModel = null;
            if (eventModule.SourceType == EventSourceType.FaderOpen)
            {
                eventModulePathListDisplayViewModel = openPathListDisplayViewModel;
            }
            else if (eventModule.SourceType == EventSourceType.FaderClose)
            {
                eventModulePathListDisplayViewModel = closePathListDisplayViewModel;
            }

            if (eventModulePathListDisplayViewModel == null)
            {
                return;
            }

            // A placeholder entry has no event or source, so picking it links ids 0 and 0 to the
            // current path.
            if (eventModule.Event != null && eventModule.Source != null)
            {
                eventModulePathListDisplayViewModel.LinkEventToPath(eventModule.Event.UniqueId, eventModule.Source.UniqueId, componentRegularity, componentRegular);
            }
            else
            {
                eventModulePathListDisplayViewModel.LinkEventToPath(0, 0, componentRegularity, componentRegular);
            }
        }

        /// <summary>
        /// Each list starts with a placeholder that carries only its source type, followed by the
        /// child's entries whose path is Local or equals the current path; if the child has no
        /// ModulePathListParams, only the placeholder remains.
        /// </summary>
        private void UpdateEventsCollections()
        {
            SelectableFaderOpenEventModules.Clear();
            SelectableFaderCloseEventModules.Clear();

            SelectableFaderOpenEventModules.Add(new EventAndSourceContainer(EventSourceType.FaderOpen));
            if (openPathListDisplayViewModel.ModulePathListParams != null)
            {
                foreach (EventModulePathValueEventArgs moduleIndexPathValue in openPathListDisplayViewModel.ModulePathListParams.ModulePathList)
                {
                    // Local entries pass whatever their regular number; others need both parts to
                    // match, so with current regular 3, an entry of the same regularity but
                    // regular 4 is dropped.
                    if (moduleIndexPathValue.PathRegularity == AssignerRegularity.Local || (moduleIndexPathValue.PathRegularity == componentRegularity && moduleIndexPathValue.PathRegular == componentRegular))
                    {
                        // The event is looked up by its id alone, and the source by the event id
                        // and module id together.
                        SelectableFaderOpenEventModules.Add(new EventAndSourceContainer(eventList.EventWithUniqueId(moduleIndexPathValue.EventUniqueId), eventList.EventSourceWithUniqueIds(moduleIndexPathValue.EventUniqueId, moduleIndexPathValue.ModuleUniqueId)));
                    }
                }
            }

            // Same rebuild for the close list, using the close child's entries.
            SelectableFaderCloseEventModules.Add(new EventAndSourceContainer(EventSourceType.FaderClose));
            if (closePathListDisplayViewModel.ModulePathListParams != null)
            {
                foreach (EventModulePathValueEventArgs moduleIndexPathValue in closePathListDisplayViewModel.ModulePathListParams.ModulePathList)
                {
                    if (moduleIndexPathValue.PathRegularity == AssignerRegularity.Local || (moduleIndexPathValue.PathRegularity == componentRegularity && moduleIndexPathValue.PathRegular == componentRegular))
                    {
                        SelectableFaderCloseEventModules.Add(new EventAndSourceContainer(eventList.EventWithUniqueId(moduleIndexPathValue.EventUniqueId), eventList.EventSourceWithUniqueIds(moduleIndexPathValue.EventUniqueId, moduleIndexPathValue.ModuleUniqueId)));
                    }
                }
            }
        }

        /// <summary>
        /// Raises the selection notifications after the rebuild, so the selections are in the lists
        /// when told of, and runs again on every property change of any of the three sources.
        /// </summary>
        private void UpdateState(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateEventsCollections();

            OnPropertyChanged("SelectedFaderOpenEventModule");
            OnPropertyChanged("SelectedFaderCloseEventModule");
        }

        public void SetCurrentPath(AssignerRegularity regularity, int regular)
        {
            // The path is stored before the rebuild because the filter and the selected getters
            // read these fields.
            componentRegularity = regularity;
            componentRegular = regular;

            UpdateEventsCollections();

            OnPropertyChanged("SelectedFaderOpenEventModule");
            OnPropertyChanged("SelectedFaderCloseEventModule");
        }

        /// <summary>
        /// Overload that unpacks the path from event args.
        /// </summary>
        public void SetCurrentPath(RegularityRegularValueEventArgs e)
        {
            SetCurrentPath(e.Regularity, e.Regular);
        }

        /// <summary>
        /// The two keys name the assigner controls that the scope builds for the open and close
        /// children.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {
                    openPathListDisplayViewModel, "FaderStartOpens"
                },
                {
                    closePathListDisplayViewModel, "FaderStartCloses"
                },
            });
        }

        /// <summary>
        /// Pairs an Event with one of its sources; identity, hashing and text all go by the two
        /// unique ids, with a missing part counting as 0.
        /// </summary>
        public class EventAndSourceContainer : UIFramework.ViewModel
        {
            private readonly Event eventObject;

            private readonly EventSource source;

            private readonly EventSourceType sourceType;

            public EventAndSourceContainer(Event eventObj, EventSource sourceObj)
            {
                eventObject = eventObj;
                source = sourceObj;

                // The type comes from the source, or None when there is no source.
                sourceType = sourceObj != null ? sourceObj.Type : EventSourceType.None;
            }

            /// <summary>
            /// Placeholder constructor: Event and Source stay null and only the type is set, so the
            /// selection code can still route it to the right child.
            /// </summary>
            public EventAndSourceContainer(EventSourceType defaultType)
            {
                sourceType = defaultType;
            }

            public Event Event
            {
                get
                {
                    return eventObject;
                }
            }

            public EventSource Source
            {
                get
                {
                    return source;
                }
            }

            public EventSourceType SourceType
            {
                get
                {
                    return sourceType;
                }
            }

            /// <summary>
            /// Zero-based position of Source in Event.Sources, found by matching unique ids; for
            /// example, a source third in the list gives 2. It is 0 when either part is missing.
            /// </summary>
            public int SourceIndex
            {
                get
                {
                    if (Event == null || Source == null)
                    {
                        return 0;
                    }

                    return Event.Sources.IndexOf(Event.Sources.First(s => s.UniqueId == Source.UniqueId));
                }
            }

            public string DisplayString
            {
                get
                {
                    if (Event == null || Source == null)
                    {
                        return null;
                    }

                    // Shown one-based, so that source appears as "Name [3]"; placeholders return
                    // null.
                    return $"{Event.Name} [{SourceIndex + 1}]";
                }
            }

            public override int GetHashCode()
            {
                // XOR of the two ids, matching the ids Equals compares, so equal containers hash
                // alike; for example, event 5 with source 3 gives 6.
                return (Event != null ? Event.UniqueId : 0) ^ (Source != null ? Source.UniqueId : 0);
            }

            public override bool Equals(object obj)
            {
                if (obj is EventAndSourceContainer)
                {
                    EventAndSourceContainer other = obj as EventAndSourceContainer;
                    // Missing parts count as 0 on both sides, and SourceType is not compared, so
                    // an open placeholder equals a close placeholder.
                    bool equal1 = ((other.Event != null ? other.Event.UniqueId : 0) == (Event != null ? Event.UniqueId : 0));
                    bool equal2 = ((other.Source != null ? other.Source.UniqueId : 0) == (Source != null ? Source.UniqueId : 0));

                    return equal1 && equal2;
                }

                return false;
            }

            public override string ToString()
            {
                // Produces text such as "EventAndSourceContainer:5|3", with 0 for a missing part.
                return "EventAndSourceContainer:" + (Event != null ? Event.UniqueId : 0) + "|" + (Source != null ? Source.UniqueId : 0);
            }
        }
    }
}
