using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.EventManagement
{
    /// <summary>
    /// An assigner function for the event list display
    /// </summary>
    public class EventListDisplayAssignerFunction : EventManagerAssignerFunction
    {
        /// <summary>
        /// The trace source instance for the event list display
        /// </summary>
        static readonly SeverityTraceSource TraceSourceInstance = new SeverityTraceSource("EventListDisplay");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">the name of the assigner function</param>
        /// <param name="regularity">the regularity of this assigner function</param>
        /// <param name="regular">the regularity of this assigner function</param>
        /// <param name="index">the index of the assigner function</param>
        /// <param name="eventManager">the event manager</param>
        public EventListDisplayAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, DisplayAs.EventList, eventManager)
        {
        }
    }
}
