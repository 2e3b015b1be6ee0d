using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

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
            : base(name, regularity, regular, index, display, null, InputValidity.READ_WRITE, OutputValidity.READABLE, DisplayUnits.Generic, LedColourType.None, true)
        {
            // Derived functions forward their input to this manager, so it must be set for those
            // inputs to be handled.
            this.m_eventManager = eventManager;
        }

        /// <summary>
        /// The event manager instance
        /// </summary>
        protected readonly EventManager m_eventManager;
    }
}
