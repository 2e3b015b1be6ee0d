/*
 * Applies incoming state reports for Events and their sources and destinations to the Event
 * Manager view models. HandleDisplay receives a state list, can dump it to the trace, and then
 * writes each module state into three places: the matching settings in the event list, the
 * selected source or destination view model, and the matching entry of the selected Event. The
 * list view model is required. The three selection view models may be null and are reached only
 * through null-conditional checks.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Events
{
    /// <summary>
    /// Concrete ViewModel for the states of an EventList for the Event Manager GUI.
    /// </summary>
    public class EventStatesDisplayViewModel : AssignerControlViewModel
    {
        #region Members
        private readonly EventListDisplayViewModel m_eventList;
        private readonly EventDisplayViewModel m_selectedEvent;
        private readonly EventSourceDisplayViewModel m_selectedEventSource;
        private readonly EventDestinationDisplayViewModel m_selectedEventDestination;   
        /// <summary>
        /// One trace source shared by every instance. It is created at Warning level, so the
        /// Verbose dump in HandleDisplay runs only if its switch is raised to Verbose.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EventManagerVM.EventStatesDisplayViewModel", SourceLevels.Warning);
        #endregion

        #region Constructors

        /// <summary>
        /// eventList is asserted non-null because every state update goes through it;
        /// selectedEvent, selectedEventSource and selectedEventDestination are kept as given and
        /// may be null.
        /// </summary>
        public EventStatesDisplayViewModel(EventListDisplayViewModel eventList, EventDisplayViewModel selectedEvent, EventSourceDisplayViewModel selectedEventSource, EventDestinationDisplayViewModel selectedEventDestination)
        {
            PriroraAssert.Assert(eventList != null);
            m_eventList = eventList;
            m_selectedEvent = selectedEvent;  
            m_selectedEventSource = selectedEventSource;
            m_selectedEventDestination = selectedEventDestination;   
        }
        #endregion

        #region Methods
        /// <summary>
        /// Ignores any ValueEventArgs that is not an EventStateListValueEventArgs. Each state is
        /// handled by type: a source state is tested before a destination state, and a state of
        /// neither kind updates no settings.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs commandText)
        {
            EventStateListValueEventArgs stateList = commandText as EventStateListValueEventArgs;
            if (stateList != null)
            {
                // ShouldTrace is checked first, so the whole logging loop over the states is
                // skipped when Verbose output is off.
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "EventManager received states list:");
                    foreach (EventStateValueEventArgs stateObj in stateList.States)
                    {
                        // Module states are logged with both the event id and the module id; any
                        // other non-null state is logged with the event id alone, and null entries
                        // are skipped.
                        EventModuleStateValueEventArgs moduleStateObj = stateObj as EventModuleStateValueEventArgs;
                        if (moduleStateObj != null)
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Event {0} Module {1} State: {2}", moduleStateObj.EventUniqueId, moduleStateObj.ModuleUniqueId, moduleStateObj.State);
                        }
                        else if (stateObj != null)
                        {
                            EventStateValueEventArgs genericEventStateObj = stateObj;
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Event {0} State: {1}", genericEventStateObj.EventUniqueId, genericEventStateObj.State);
                        }
                    }
                }
                foreach (EventStateValueEventArgs eventStateObj in stateList.States)
                {
                    //--- Source State Change
                    EventSourceStateValueEventArgs eventSourceStateObj = eventStateObj as EventSourceStateValueEventArgs;
                    if (eventSourceStateObj != null)
                    {
                        // The null-conditional keeps a report for an unknown event or source from
                        // failing; in that case nothing in the list changes.
                        EventModuleSettings settings = m_eventList.EventSourceWithUniqueIds(
                            eventSourceStateObj.EventUniqueId, eventSourceStateObj.ModuleUniqueId)?.Settings;
                        if (settings != null)
                        {
                            settings.State = eventSourceStateObj.State;
                        }

                        EventSourceDisplayViewModel sourceViewModel = m_selectedEventSource;
                        // The second clause also proves that the selected view model and its
                        // source are non-null, so the assignment below cannot dereference null; a
                        // report for another module id is skipped.
                        if(sourceViewModel?.EventSource?.UniqueId == eventSourceStateObj.ModuleUniqueId &&
                            sourceViewModel?.EventSource?.Settings != null)
                        {
                            sourceViewModel.EventSource.Settings.State = eventStateObj.State;
                        }

                        // Only the currently selected Event is touched: its source list is
                        // searched by module id, and that entry's settings receive the new state.
                        if (m_selectedEvent?.Event?.UniqueId == eventSourceStateObj.EventUniqueId)
                        {
                            var sourceIndex = m_selectedEvent.Event.IndexOfEventSourceWithUniqueId(eventSourceStateObj.ModuleUniqueId);
                            if (m_selectedEvent.Event.Sources[sourceIndex]?.Settings != null)
                            {
                                m_selectedEvent.Event.Sources[sourceIndex].Settings.State = eventStateObj.State;
                            }
                        }
                    }
                    //--- Destination State Change
                    else
                    {
                        EventDestinationStateValueEventArgs eventDestinationStateObj = eventStateObj as EventDestinationStateValueEventArgs;
                        if (eventDestinationStateObj != null)
                        {
                            // Same three-step update as for sources, applied to the destination
                            // lists and the selected destination view model.
                            EventModuleSettings settings = m_eventList.EventDestinationWithUniqueIds(
                                eventDestinationStateObj.EventUniqueId, eventDestinationStateObj.ModuleUniqueId)?.Settings;
                            if (settings != null)
                            {
                                settings.State = eventDestinationStateObj.State;
                            }

                            EventDestinationDisplayViewModel destViewModel = m_selectedEventDestination;
                            if (destViewModel?.EventDestination?.UniqueId == eventDestinationStateObj.ModuleUniqueId &&
                                destViewModel?.EventDestination?.Settings != null)
                            {
                                destViewModel.EventDestination.Settings.State = eventStateObj.State;
                            }

                            if (m_selectedEvent?.Event?.UniqueId == eventDestinationStateObj.EventUniqueId)
                            {
                                var destIndex = m_selectedEvent.Event.IndexOfEventDestinationWithUniqueId(eventDestinationStateObj.ModuleUniqueId);
                                if (m_selectedEvent.Event.Destinations[destIndex]?.Settings != null)
                                {
                                    m_selectedEvent.Event.Destinations[destIndex].Settings.State = eventStateObj.State;
                                }
                            }
                        }
                        else
                        {
                            m_eventList.EventWithUniqueId(eventStateObj.EventUniqueId);
                        }
                    }

                }
            }
        }
        #endregion
    }
}
