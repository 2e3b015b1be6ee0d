using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace EventManagement
{
    /// <summary>
    /// An assigner function for the event display
    /// </summary>
    class SelectedEventAssignerFunction : PRIRORA.EventManagement.EventManagerAssignerFunction
    {
        /// <summary>
        /// The global tracing source instance for the event display
        /// </summary>
        static readonly SeverityTraceSource TraceSourceInstance = new SeverityTraceSource("EventDisplay");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">the name of the assigner function</param>
        /// <param name="regularity">the regularity of the assigner function</param>
        /// <param name="regular">the regularity of the assigner function</param>
        /// <param name="index">the index of the assigner function</param>
        /// <param name="eventManager">the event manager</param>
        public SelectedEventAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, DisplayAs.EventDisplay, eventManager)
        {
        }
    }
}
