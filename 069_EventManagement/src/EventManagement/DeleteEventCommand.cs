/*
 * Console command "DELeteevent", bound to one event's routing id. When run, it asks the shared
 * EventManager instance to delete that event and then prints a confirmation. It takes no
 * arguments, so the parameter values are never read.
 */
using PRIRORA.CmdInterp;
using PRIRORA.EventManagement;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    class DeleteEventCommand : EventCommandBase
    {
        #region Member Fields
        private const string COMMAND = "DELeteevent";
        private const string DESCRIPTION = "Delete Event from the EventManager.";
        #endregion

        internal DeleteEventCommand(CmdLevel parentLevel, int eventRoutingId)
            : base(parentLevel, eventRoutingId, COMMAND, DESCRIPTION)
        {
        }

        protected override void SaveConfig(UserArgumentValues collectionToTabulate)
        {
            Singleton<EventManager>.Instance.DeleteEvent(m_eventRoutingId);
            System.Console.WriteLine(@"Event {0} deleted.", m_eventRoutingId);
        }
    }
}
