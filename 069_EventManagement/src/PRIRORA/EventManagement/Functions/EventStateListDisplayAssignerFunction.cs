/*
 * Event manager assigner function that uses the event module path list display. Its empty Input
 * override leaves every received value unused.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.EventManagement.Functions
{
    public class EventStateListDisplayAssignerFunction : EventManagerAssignerFunction
    {
        public EventStateListDisplayAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, DisplayAs.EventModulePathList, eventManager)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }

    }
}
