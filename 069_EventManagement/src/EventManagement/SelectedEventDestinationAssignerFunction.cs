using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventManagement;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;

namespace EventManagement
{
    /// <summary>
    /// An assigner function for configuring and testing event destinations
    /// </summary>
    class SelectedEventDestinationAssignerFunction : PRIRORA.EventManagement.EventManagerAssignerFunction
    {
        /// <summary>
        /// The trace source instance for the event destination display
        /// </summary>
        static readonly SeverityTraceSource TraceSourceInstance = new SeverityTraceSource("EventDestinationDisplay");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">the name of the assigner function</param>
        /// <param name="regularity">the regularity of this assigner function</param>
        /// <param name="regular">the regularity of this assigner function</param>
        /// <param name="index">the index of the assigner function</param>
        /// <param name="eventManager">the event manager</param>
        public SelectedEventDestinationAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, DisplayAs.EventDestinationPictureList, eventManager)
        {
        }

        /// <summary>
        /// The input method for this assigner function
        /// </summary>
        /// <param name="e">the value that is to be set</param>
        protected override void Input(ValueEventArgs e)
        {
            // Configure and test commands are told apart by their argument type; any other input
            // is ignored.
            if (e is ConfigureEventDestinationValueEventArgs)
            {
                ConfigureEventDestinationValueEventArgs eventArgs = e as ConfigureEventDestinationValueEventArgs;
                // The event's unique ID and the destination's unique ID together select the
                // destination to configure.
                m_eventManager.ConfigureEventDestination(eventArgs.UniqueId, eventArgs.DestinationUniqueId, eventArgs);
            }
            else if (e is TestEventDestinationValueEventArgs)
            {
                TestEventDestinationValueEventArgs eventArgs = e as TestEventDestinationValueEventArgs;
                // On switches the test on or off for the destination selected by the two IDs.
                m_eventManager.TestEventDestination(eventArgs.UniqueId, eventArgs.DestinationUniqueId, eventArgs.On);
            }
        }
    }
}
