/*
 * Pairs an Event with one of its modules so both can be shown as one list item, and works out
 * where that module sits inside the Event. The pair is fixed at construction and exposed
 * read-only, and EventModuleIndex recomputes the position on every read by trying the module first
 * as a source, then as a destination.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Events
{
    /// <summary>
    /// Consolidates the ViewModels for an Event and one of its EventModules
    /// into a single item for the Event Manager Event ListView.
    /// </summary>
    public class EventAndEventModule : UIFramework.ViewModel
    {
        #region Members
        private readonly Event m_event;
        private readonly EventModule m_eventModule;

        #endregion

        #region Constructors

        public EventAndEventModule(Event eventObj, EventModule eventModuleObj)
        {
            m_event = eventObj;
            m_eventModule = eventModuleObj;
        }
       
        #endregion

        #region ViewModelAttributes
        public Event Event
        {
            get { return m_event; }
        }

        public EventModule EventModule
        {  
            get { return m_eventModule; }
        }

        /// <summary>
        /// Looks the module up by UniqueId in the Event's source list or its destination list,
        /// depending on the module's runtime type; a module that is neither an EventSource nor an
        /// EventDestination gives -1.
        /// </summary>
        public int EventModuleIndex
        {
            get
            {
                EventSource sourceObj = this.EventModule as EventSource;
                if (sourceObj != null)
                {
                    return this.Event.IndexOfEventSourceWithUniqueId(sourceObj.UniqueId);
                }
                EventDestination destObj = this.EventModule as EventDestination;
                if (destObj != null)
                {
                    return this.Event.IndexOfEventDestinationWithUniqueId(destObj.UniqueId);
                }
                return -1;
            }
        }
        #endregion        
    }
}
