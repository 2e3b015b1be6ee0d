/*
 * Command level for one event, named "E" followed by the first id and described using both ids.
 * The constructor registers select, delete, rename, list-sources and list-destinations commands on
 * itself, and binds each one to the second id.
 */
using PRIRORA.CmdInterp;
using PRIRORA.EventManagement;

namespace EventManagement
{
    class EventCommands : CmdLevel
    {
        #region Member Fields

        private readonly int m_eventRoutingId;

        #endregion


        internal EventCommands(int eventRoutingId, int destinationRoutingId)
            : base(string.Format("E{0}", eventRoutingId), string.Format("Commands for Event {0} ({1})", eventRoutingId, destinationRoutingId))
        {
            m_eventRoutingId = destinationRoutingId;

            new SelectEventCommand(this, destinationRoutingId);

            new DeleteEventCommand(this, destinationRoutingId);

            new RenameEventCommand(this, destinationRoutingId);
            new ListSourcesCommand(this, destinationRoutingId);
            new ListDestsCommand(this, destinationRoutingId);
        }
    }
}
