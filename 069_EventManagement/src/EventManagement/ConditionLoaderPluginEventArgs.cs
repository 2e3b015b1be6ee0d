/*
 * Event manager assigner function shown as an event state display. Its Input override is empty, so
 * it makes no use of any value it receives.
 */
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;

namespace EventManagement
{
    class ConditionLoaderPluginEventArgs : EventManagerAssignerFunction
    {
        public ConditionLoaderPluginEventArgs(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, DisplayAs.EventStateDisplay, eventManager)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
