using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.EventManagement.Functions
{
    /// <summary>
    /// Function that passes each received value to an action
    /// </summary>
    public class EventModulePathListAssignerFunction : EventManagerAssignerFunction
    {
        private readonly Action<ValueEventArgs> m_triggerAction;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="regularity"></param>
        /// <param name="regular"></param>
        /// <param name="index"></param>
        /// <param name="eventManager"></param>
        /// <param name="triggerAction">Action to invoke with each received value</param>
        public EventModulePathListAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,  EventManager eventManager,  Action<ValueEventArgs> triggerAction)
            : base(name, regularity, regular, index, DisplayAs.EventModulePathList, eventManager)
        {
            m_triggerAction = triggerAction;
        }

        /// <summary>
        /// Null values are dropped, so the action never receives null.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            if (e != null)
            {
                m_triggerAction(e);
            }
        }

    }
}
