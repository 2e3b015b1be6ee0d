using PRIRORA.CmdInterp;
using PRIRORA.EventManagement;

namespace EventManagement
{
    class ReferenceDictionaryPluginEventArgs : CmdLevel
    {
        #region Member Fields

        private readonly int m_eventRoutingId;

        #endregion


        internal ReferenceDictionaryPluginEventArgs(int eventRoutingId, int destinationRoutingId)
            : base(string.Format("E{0}", eventRoutingId), string.Format("Commands for Event {0} ({1})", eventRoutingId, destinationRoutingId))
        {
            // The field and every child command get destinationRoutingId, while the level's name
            // and description are built from eventRoutingId.
            m_eventRoutingId = destinationRoutingId;

            new WindowTablePluginEventArgs(this, destinationRoutingId);

            new ProjectInvokerPluginEventArgs(this, destinationRoutingId);

            new ActivatorTypePluginEventArgs(this, destinationRoutingId);
            new SymbolTablePluginEventArgs(this, destinationRoutingId);
            new PaneScopePluginEventArgs(this, destinationRoutingId);
        }
    }
}
