/*
 * Holds the latest event module path list pushed to this assigner control and answers which event,
 * source or destination is linked to a path. A path is identified by regularity and regular, and
 * optionally by a control index. Lookups find the matching path entry to get an event and module
 * unique id pair, then ask the attached event list for the object with those ids. Linking sends
 * back a list that first unlinks whatever the path held and then links the new pair, with 0 ids
 * meaning no link. The path list is replaced only through HandleDisplay.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework.Assigner;


namespace PRIRORA.ViewModel.Events
{
    public class EventModulePathListDisplayViewModel : AssignerControlViewModel
    {
        private EventModulePathListValueEventArgs m_currentPaths;
        private EventListDisplayViewModel m_eventList;


        public EventModulePathListDisplayViewModel()
        {
        }


        public EventModulePathListValueEventArgs ModulePathListParams
        {
            get
            {
                return m_currentPaths;
            }
            set
            {
                // Equals skips the change notice when the same list, or one equal to it, is set
                // again.
                if (Equals(value, m_currentPaths)) return;
                m_currentPaths = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The getter is private, so the list can be attached from outside but read only here. The
        /// handler is moved from the old list to the new one so a replaced list stops notifying
        /// this view model.
        /// </summary>
        public EventListDisplayViewModel EventList
        {
            private get
            {
                return m_eventList;
            }
            set
            {
                if (m_eventList != null)
                {
                    m_eventList.PropertyChanged -= OnEventListItemChanged;
                }

                m_eventList = value;

                if (m_eventList != null)
                {
                    m_eventList.PropertyChanged += OnEventListItemChanged;
                }
            }
        }


        private void OnEventListItemChanged(object sender, PropertyChangedEventArgs e)
        {

        }


        /// <summary>
        /// Matches on regularity and regular only and takes the first entry. No path list or no
        /// match gives 0 for both ids, which the lookups and LinkEventToPath treat as no link.
        /// </summary>
        private void FindPathParams(AssignerRegularity regularity, int regular, out int eventUniqueId, out int moduleUniqueId)
        {
            var pathArgs = m_currentPaths?.ModulePathList.FirstOrDefault(p => p.PathRegularity == regularity && p.PathRegular == regular);

            if (pathArgs != null)
            {
                eventUniqueId = pathArgs.EventUniqueId;
                moduleUniqueId = pathArgs.ModuleUniqueId;
            }
            else
            {
                eventUniqueId = 0;
                moduleUniqueId = 0;
            }
        }


        /// <summary>
        /// Returns null with no event list attached. Otherwise it looks up the event id found for
        /// the path, so an unlinked path asks the list for id 0.
        /// </summary>
        public Event EventForPath(AssignerRegularity regularity, int regular)
        {
            if (EventList == null)
            {
                return null;
            }

            FindPathParams(regularity, regular, out var eventUniqueId, out var moduleUniqueId);

            return EventList.EventWithUniqueId(eventUniqueId);
        }


        public EventSource EventSourceForPath(AssignerRegularity regularity, int regular)
        {
            if (EventList == null)
            {
                return null;
            }

            FindPathParams(regularity, regular, out var eventUniqueId, out var moduleUniqueId);

            return EventList.EventSourceWithUniqueIds(eventUniqueId, moduleUniqueId);
        }


        public EventDestination EventDestinationForPath(AssignerRegularity regularity, int regular)
        {
            if (EventList == null)
            {
                return null;
            }

            FindPathParams(regularity, regular, out var eventUniqueId, out var moduleUniqueId);

            return EventList.EventDestinationWithUniqueIds(eventUniqueId, moduleUniqueId);
        }


        public Event EventForPathWithIndex(AssignerRegularity regularity, int regular, int pathIndex)
        {
            if (EventList == null)
            {
                return null;
            }

            FindPathParams(regularity, regular, pathIndex, out var eventUniqueId, out var moduleUniqueId);

            return EventList.EventWithUniqueId(eventUniqueId);
        }


        public EventSource EventSourceForPathWithIndex(AssignerRegularity regularity, int regular, int pathIndex)
        {
            if (EventList == null)
            {
                return null;
            }

            FindPathParams(regularity, regular, pathIndex, out var eventUniqueId, out var moduleUniqueId);

            return EventList.EventSourceWithUniqueIds(eventUniqueId, moduleUniqueId);
        }


        public EventDestination EventDestinationForPathWithIndex(AssignerRegularity regularity, int regular, int pathIndex)
        {
            if (EventList == null)
            {
                return null;
            }

            FindPathParams(regularity, regular, pathIndex, out var eventUniqueId, out var moduleUniqueId);

            return EventList.EventDestinationWithUniqueIds(eventUniqueId, moduleUniqueId);
        }


        /// <summary>
        /// Like the two-key overload, but also matches the control index, for paths that hold
        /// several controls.
        /// </summary>
        private void FindPathParams(AssignerRegularity regularity, int regular, int pathIndex, out int eventUniqueId, out int moduleUniqueId)
        {
            var pathArgs = m_currentPaths?.ModulePathList.FirstOrDefault(p => p.PathRegularity == regularity && p.PathRegular == regular && p.PathControlIndex == pathIndex);

            if (pathArgs != null)
            {
                eventUniqueId = pathArgs.EventUniqueId;
                moduleUniqueId = pathArgs.ModuleUniqueId;
            }
            else
            {
                eventUniqueId = 0;
                moduleUniqueId = 0;
            }
        }


        public void LinkEventToPath(int eventUniqueId, int moduleUniqueId, AssignerRegularity pathRegularity, int pathRegular)
        {
            if (EventAssignerControl != null)
            {
                List<EventModulePathValueEventArgs> pathList = new List<EventModulePathValueEventArgs>();

                // The current link on this path is found first so it can be released in the same
                // message that sets the new one.
                FindPathParams(pathRegularity, pathRegular, out var existingEventUniqueId, out var existingModuleUniqueId);
                
                if (existingEventUniqueId != 0 && existingModuleUniqueId != 0)
                {
                    // The old pair is sent with regularity Nil and regular 0, which moves it off
                    // the path. Example: the path holds event 4 module 9 and event 6 module 2 is
                    // linked; the list sent is (4,9,Nil,0) then (6,2,regularity,regular).
                    pathList.Add(new EventModulePathValueEventArgs(existingEventUniqueId, existingModuleUniqueId, AssignerRegularity.Nil, 0));
                }

                // Passing 0 for either id adds no link, so the message only clears the path. If
                // the path was empty as well, an empty list is sent.
                if (eventUniqueId != 0 && moduleUniqueId != 0)
                {
                    pathList.Add(new EventModulePathValueEventArgs(eventUniqueId, moduleUniqueId, pathRegularity, pathRegular));
                }

                // Nothing is sent while no assigner control is attached.
                EventAssignerControl.Send(new EventModulePathListValueEventArgs(pathList));
            }
        }


        public void LinkEventToPathWithIndex(int eventUniqueId, int moduleUniqueId, AssignerRegularity pathRegularity, int pathRegular, int pathControlIndex)
        {
            if (EventAssignerControl != null)
            {
                List<EventModulePathValueEventArgs> pathList = new List<EventModulePathValueEventArgs>();

                FindPathParams(pathRegularity, pathRegular, pathControlIndex, out var existingEventUniqueId, out var existingModuleUniqueId);
                
                if (existingEventUniqueId != 0 && existingModuleUniqueId != 0)
                {
                    // Same unlink-then-link order as LinkEventToPath, but each entry keeps the
                    // control index so only that control's link is released.
                    pathList.Add(new EventModulePathValueEventArgs(existingEventUniqueId, existingModuleUniqueId, AssignerRegularity.Nil, 0, pathControlIndex));
                }

                if (eventUniqueId != 0 && moduleUniqueId != 0)
                {
                    pathList.Add(new EventModulePathValueEventArgs(eventUniqueId, moduleUniqueId, pathRegularity, pathRegular, pathControlIndex));
                }

                EventAssignerControl.Send(new EventModulePathListValueEventArgs(pathList));
            }
        }


        /// <summary>
        /// Args of any other type are ignored and the last path list stays in place.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            var modulePathListParams = e as EventModulePathListValueEventArgs;

            if (modulePathListParams != null)
            {
                ModulePathListParams = modulePathListParams;
            }
        }
    }
}
