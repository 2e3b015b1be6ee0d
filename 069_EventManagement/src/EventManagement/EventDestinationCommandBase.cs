/*
 * Base for commands aimed at one destination within an event. It keeps both routing ids for
 * subclasses and registers on the parent level a Cmd whose handler is the abstract
 * ResolveTreeNode, so constructing a subclass is enough to make the command available.
 */
using PRIRORA.CmdInterp;

namespace EventManagement
{
    abstract class EventDestinationCommandBase
    {
        #region Member Fields

        protected readonly int m_eventRoutingId;
        protected readonly int m_destinationRoutingId;

        #endregion

        protected EventDestinationCommandBase(CmdLevel parentLevel, int eventRoutingId, int destinationRoutingId, string command, string description,
            params Argument[] arguments)
        {
            m_eventRoutingId = eventRoutingId;
            m_destinationRoutingId = destinationRoutingId;
            parentLevel.AddCmd(new Cmd(command, description, ResolveTreeNode, arguments));
        }

        protected abstract void ResolveTreeNode(UserArgumentValues collectionToTabulate);
    }
}
