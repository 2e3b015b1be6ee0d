using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using PRIRORA.IONet.Connections;

namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Base for per-protocol factories that resolve terminals on the local host for a TDM port
    /// index.
    /// </summary>
    public abstract class LocalHostTdmConnectionFactory
    {
        private readonly TdmCommunicationsProtocol _communicationsProtocol;
        private readonly HostID _localHostId;

        protected LocalHostTdmConnectionFactory(TdmCommunicationsProtocol communicationsProtocol)
        {
            PriroraAssert.Assert(communicationsProtocol != null);
            _communicationsProtocol = communicationsProtocol;
            // The local host id is read once at construction and does not follow later changes in
            // NetManager.
            _localHostId = NetManager.Instance.LocalId;
        }

        public TdmCommunicationsProtocol CommunicationsProtocol { get { return _communicationsProtocol; } }

        public HostID LocalHostId
        {
            get
            {
                return _localHostId;
            }
        }

        /// <summary>
        /// Callers pass SignalFlows.Tx for a transmit terminal and SignalFlows.Rx for a receive
        /// terminal.
        /// </summary>
        public abstract Terminal GetLocalTerminal(short localTdmPortIndex, SignalFlows signalFlow);

        /// <summary>
        /// The two connections between a local TDM port and a remote terminal: from the port's
        /// transmit terminal to the remote one, and from the remote one to the port's receive
        /// terminal (064's TDM connections auto builder registers them).
        /// </summary>
        public Connection[] BuildConnections(short localTdmPortIndex, Terminal remoteTerminal)
        {
            return new[]
            {
                _communicationsProtocol.BuildConnection(new ConnectionID(GetLocalTerminal(localTdmPortIndex, SignalFlows.Tx), remoteTerminal, SignalFlows.Tx)),
                _communicationsProtocol.BuildConnection(new ConnectionID(remoteTerminal, GetLocalTerminal(localTdmPortIndex, SignalFlows.Rx), SignalFlows.Tx)),
            };
        }
    }//class END
}//namespace END
