/*
 * Lets the user pick which event and destination pair is linked to the current path for AFV. It
 * wraps a shared EventListDisplayViewModel and a child EventModulePathListDisplayViewModel; a
 * property change on either rebuilds the selectable list and re-raises SelectedAfvModule.
 * SetCurrentPath sets the path type and id used for both filtering and linking. SelectEventModule
 * writes the chosen pair, or zero ids, back through the path list.
 */
namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using PRIRORA.NetworkTypes;
    using PRIRORA.ViewModel.Events;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.NetworkTypes.Events;
    using PRIRORA.UIConfig;


    public class AfvEventsViewModel : ContainerViewModel, PRIRORA.UIFramework.Assigner.ILoadsInAssignerScope
    {
        private readonly EventListDisplayViewModel eventList;
        private readonly EventModulePathListDisplayViewModel eventModulePathList;
        private AssignerRegularity pathType;
        /// <summary>
        /// These hold their default values until SetCurrentPath is called, so the constructor's
        /// first refresh filters by those defaults.
        /// </summary>
        private int pathId;

        public AfvEventsViewModel(EventListDisplayViewModel eventList)
        {
            this.eventList = eventList;
            
            // set up event module browser
            AddChildren(new UIFramework.ViewModel[] { eventModulePathList = new EventModulePathListDisplayViewModel { EventList = this.eventList } });

            eventList.PropertyChanged += new PropertyChangedEventHandler(OnSourcePropertyChanged);
            eventModulePathList.PropertyChanged += new PropertyChangedEventHandler(OnSourcePropertyChanged);

            // Created once; later refreshes clear and refill this same instance, so bound views
            // get Clear and Add notifications instead of losing their binding.
            SelectableAfvEventModules = new ObservableCollection<EventAndDestinationContainer>();
            RefreshSelectableAfvEventModules();
        }

        private ObservableCollection<EventAndDestinationContainer> selectableAfvEventModules;
        public ObservableCollection<EventAndDestinationContainer> SelectableAfvEventModules
        {
            get { return selectableAfvEventModules; }
            private set { selectableAfvEventModules = value; }
        }

        /// <summary>
        /// A new container is built on every get from the path list's stored link; because
        /// containers compare by ids, two reads of the same link are equal.
        /// </summary>
        public EventAndDestinationContainer SelectedAfvModule
        {
            get
            {
                return new EventAndDestinationContainer(
                    eventModulePathList.EventForPath(pathType, pathId),
                    eventModulePathList.EventDestinationForPath(pathType, pathId));
            }
        }

        public void SelectEventModule(EventAndDestinationContainer eventModule)
        {
            // A null selection or one missing either part unlinks the path by passing zero for
            // both ids.
            if (eventModule != null && eventModule.Event != null && eventModule.Destination != null)
                eventModulePathList.LinkEventToPath(eventModule.Event.UniqueId, eventModule.Destination.UniqueId, pathType, pathId);
            else
                eventModulePathList.LinkEventToPath(0, 0, pathType, pathId);
        }

        void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshSelectableAfvEventModules();
            OnPropertyChanged("SelectedAfvModule");
        }

        void RefreshSelectableAfvEventModules()
        {
            SelectableAfvEventModules.Clear();
            // If the current path type is not AFV-controlled, the list stays empty.
            if ( PathRegularityConfig.ControlledByAfv(pathType) )
            {
                // The leading null/null entry stands for no module; its DisplayString is null.
                SelectableAfvEventModules.Add(new EventAndDestinationContainer(null, null));
                if(this.eventModulePathList.ModulePathListParams != null)
                    foreach (EventModulePathValueEventArgs o in this.eventModulePathList.ModulePathListParams.ModulePathList)
                        if (o.PathRegularity == AssignerRegularity.None || (o.PathRegularity == pathType && o.PathRegular == pathId))
                            SelectableAfvEventModules.Add(new EventAndDestinationContainer(eventList.EventWithUniqueId(o.EventUniqueId), eventList.EventDestinationWithUniqueIds(o.EventUniqueId, o.ModuleUniqueId)));
            }
        }

        public void SetCurrentPath(AssignerRegularity regularity, int regular)
        {
            pathType = regularity;
            pathId = regular;
            RefreshSelectableAfvEventModules();
            OnPropertyChanged("SelectedAfvModule");
        }

        public void SetCurrentPath(RegularityRegularValueEventArgs e)
        {
            SetCurrentPath(e.Regularity, e.Regular);
        }

        #region ILoadsInAssignerScope

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Registers the child path list under the key "AudioFollowVideos" so the assigner
            // scope builds its controls.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, String> {
                { eventModulePathList, "AudioFollowVideos" }
            });
        }

        #endregion

        #region EventAndDestinationContainer

        /// <summary>
        /// Pairs an event with one of its destinations; identity is defined by the two UniqueIds,
        /// with null counting as 0.
        /// </summary>
        public class EventAndDestinationContainer : UIFramework.ViewModel
        {
            private readonly Event eventObj;
            private readonly EventDestination destObj;

            public EventAndDestinationContainer(Event eventObj, EventDestination destObj)
            {
                this.eventObj = eventObj;
                this.destObj = destObj;
            }

            public Event Event { get { return eventObj; } }
            public EventDestination Destination { get { return destObj; } }
            public int DestinationIndex
            {
                // Finds the list position of the destination whose UniqueId matches this one.
                // First throws if the event has no such destination. A match at the third entry
                // gives 2.
                get { return (Event != null && Destination != null) ? Event.Destinations.IndexOf(Event.Destinations.First(IsCurrentDestination)) : 0; }
            }

            public String DisplayString
            {
                // Shows the index one-based; for example, index 2 yields "Name [3]".
                get { return (Event != null && Destination != null) ? Event.Name + " [" + (DestinationIndex + 1) + "]" : null; }
            }

            public override int GetHashCode()
            {
                // XOR of the two ids, with null as 0, so containers that are equal under Equals
                // hash alike.
                return (Event != null ? Event.UniqueId : 0) ^ (Destination != null ? Destination.UniqueId : 0);
            }
            public override bool Equals(object obj)
            {
                if (obj is EventAndDestinationContainer)
                {
                    EventAndDestinationContainer e = obj as EventAndDestinationContainer;
                    bool eventIdEquals = (e.Event != null ? e.Event.UniqueId : 0) == (Event != null ? Event.UniqueId : 0);
                    bool destIdEquals = (e.Destination != null ? e.Destination.UniqueId : 0) == (Destination != null ? Destination.UniqueId : 0);
                    return eventIdEquals && destIdEquals;
                }
                else
                    return false;
            }
            public override String ToString()
            {
                return "EventAndDestinationContainer:" + (Event != null ? Event.UniqueId : 0) + "|" + (Destination != null ? Destination.UniqueId : 0);
            }

            private bool IsCurrentDestination(EventDestination destination)
            {
                return destination.UniqueId == Destination.UniqueId;
            }
        }

        #endregion
    }
}
