using PRIRORA.NetworkTypes;

namespace PRIRORA.EventManagement
{
    /// <summary>
    /// Displays the events that hold a user key source ("EventManagerUserKeys"); the event manager
    /// sends it their list on every change of those events.
    /// </summary>
    public class UserKeysListDisplayAssignerFunction : EventManagerAssignerFunction
    {
        public UserKeysListDisplayAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, DisplayAs.EventList, eventManager)
        {
        }
    }
}
