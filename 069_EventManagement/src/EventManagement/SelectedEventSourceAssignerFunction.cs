using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;

namespace EventManagement
{
    /// <summary>
    /// An assigner function for configuring and testing event sources
    /// </summary>
    class SelectedEventSourceAssignerFunction : PRIRORA.EventManagement.EventManagerAssignerFunction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">the name of the assigner function</param>
        /// <param name="regularity">the regularity of this assigner function</param>
        /// <param name="regular">the regularity of this assigner function</param>
        /// <param name="index">the index of the assigner function</param>
        /// <param name="eventManager">the event manager</param>
        public SelectedEventSourceAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, DisplayAs.EventSourceToolbox, eventManager)
        {
        }

        /// <summary>
        /// The input method for this assigner function
        /// </summary>
        /// <param name="e">the value that is to be set</param>
        protected override void Input(ValueEventArgs e)
        {
            // Configure and test commands for sources are told apart by their argument type; other
            // inputs are ignored.
            if (e is ConfigureEventSourceValueEventArgs)
            {
                ConfigureEventSourceValueEventArgs eventArgs = e as ConfigureEventSourceValueEventArgs;
                // The event's unique ID and the source's unique ID together select the source to
                // configure.
                m_eventManager.ConfigureEventSource(eventArgs.UniqueId, eventArgs.SourceUniqueId, eventArgs);
            }
            else if (e is TestEventSourceValueEventArgs)
            {
                TestEventSourceValueEventArgs eventArgs = e as TestEventSourceValueEventArgs;
                // On carries the test state for the source selected by the two IDs.
                m_eventManager.TestEventSource(eventArgs.UniqueId, eventArgs.SourceUniqueId, eventArgs.On);
            }
        }
    }
}
