/*
 * Base for per-event console commands. The constructor stores the routing id and registers a Cmd
 * on the parent level whose handler is the subclass's SaveConfig, passing any arguments through.
 */
using PRIRORA.CmdInterp;

namespace EventManagement
{
    abstract class EventCommandBase
    {
        #region Member Fields

        protected readonly int m_eventRoutingId;

        #endregion

        protected EventCommandBase(CmdLevel parentLevel, int eventRoutingId, string command, string description, params Argument[] arguments)
        {
            m_eventRoutingId = eventRoutingId;
            parentLevel.AddCmd(new Cmd(command, description, SaveConfig, arguments));
        }

        protected abstract void SaveConfig(UserArgumentValues collectionToTabulate);
    }
}
