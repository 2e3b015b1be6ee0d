using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.EventManagement
{
    /// <summary>
    /// An assigner function for the event manager
    /// </summary>
    public abstract class EventManagerAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">the name of the assigner function</param>
        /// <param name="regularity">the regularity of the assigner function</param>
        /// <param name="regular">the regularity of the assigner function</param>
        /// <param name="index">the index of the assigner function</param>
        /// <param name="display">how the assigner function is displayed</param>
        /// <param name="eventManager">the event manager</param>
        protected EventManagerAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs display, EventManager eventManager)
            : base(name, regularity, regular, index, display, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Generic, LedColourType.None, true)
        {
            // Derived functions forward their input to this manager, so it must be set for those
            // inputs to be handled.
            this.m_eventManager = eventManager;
        }

        /// <summary>
        /// The event commands that the event manager's clients send to the event list and selected
        /// event functions (the setup menu's event view models, 196), handed to the event manager.
        /// Any other input is ignored.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            switch (e)
            {
                case SetEventNameValueEventArgs name: m_eventManager.SetEventName(name.UniqueId, name.Name); break;
                case SetEventTypeValueEventArgs type: m_eventManager.SetEventType(type.UniqueId, type.Type); break;
                case SetEventTriggerTypeValueEventArgs trigger: m_eventManager.SetEventTriggerType(trigger.UniqueId, trigger.TriggerType); break;
                case SetEventTallySourceIdValueEventArgs tally: m_eventManager.SetEventSourceTallyId(tally.UniqueId, tally.EventTallySourceId); break;
                case SetEventEnabledValueEventArgs enabled: m_eventManager.SetEventEnabled(enabled.UniqueId, enabled.Enabled); break;
                case SelectEventValueEventArgs select: m_eventManager.SelectEvent(select.UniqueId); break;
                case DeleteEventValueEventArgs delete: m_eventManager.DeleteEvent(delete.UniqueId); break;
                case DuplicateEventValueEventArgs duplicate: m_eventManager.DuplicateEvent(duplicate.UniqueId); break;
                case AddEventSourceValueEventArgs addSource: m_eventManager.CreateEventSourceInEvent(addSource.UniqueId); break;
                case AddEventDestinationValueEventArgs addDestination: m_eventManager.CreateEventDestinationInEvent(addDestination.UniqueId); break;
                case SetEventSourceTypeValueEventArgs sourceType: m_eventManager.SetEventSourceType(sourceType.UniqueId, sourceType.SourceUniqueId, sourceType.Type); break;
                case DeleteEventSourceValueEventArgs deleteSource: m_eventManager.RemoveEventSourceFromEvent(deleteSource.UniqueId, deleteSource.SourceUniqueId); break;
                case SelectEventSourceValueEventArgs selectSource: m_eventManager.SelectEventSource(selectSource.UniqueId, selectSource.SourceUniqueId); break;
                case ConfigureEventSourceValueEventArgs configureSource: m_eventManager.ConfigureEventSource(configureSource.UniqueId, configureSource.SourceUniqueId, configureSource); break;
                case TestEventSourceValueEventArgs testSource: m_eventManager.TestEventSource(testSource.UniqueId, testSource.SourceUniqueId, testSource.On); break;
                case SetEventDestinationTypeValueEventArgs destinationType: m_eventManager.SetEventDestinationType(destinationType.UniqueId, destinationType.DestinationUniqueId, destinationType.Type); break;
                case DeleteEventDestinationValueEventArgs deleteDestination: m_eventManager.RemoveEventDestinationFromEvent(deleteDestination.UniqueId, deleteDestination.DestinationUniqueId); break;
                case SelectEventDestinationValueEventArgs selectDestination: m_eventManager.SelectEventDestination(selectDestination.UniqueId, selectDestination.DestinationUniqueId); break;
                case ConfigureEventDestinationValueEventArgs configureDestination: m_eventManager.ConfigureEventDestination(configureDestination.UniqueId, configureDestination.DestinationUniqueId, configureDestination); break;
                case TestEventDestinationValueEventArgs testDestination: m_eventManager.TestEventDestination(testDestination.UniqueId, testDestination.DestinationUniqueId, testDestination.On); break;
            }
        }

        /// <summary>
        /// The event manager instance
        /// </summary>
        protected readonly EventManager m_eventManager;
    }
}
