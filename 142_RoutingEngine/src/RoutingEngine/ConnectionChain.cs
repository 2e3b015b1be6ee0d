/*
 * Wraps an ordered chain of connection IDs and answers routing questions about it: its end
 * terminals, whether its connections are still present and whether every host it passes through
 * has a streaming node. Visited hosts and the possible dynamic through node are computed once in
 * the constructor, while Connections, NoConnectionRemoved and AllHostsHaveNodes query the managers
 * afresh on every access.
 */
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal sealed class ConnectionChain
    {
        private readonly HostID[] _visitedHostIds;

        private readonly ConnectionID[] _connectionIds;

        private readonly DynamicStreamingNode _dynamicThroughNode;

        public ConnectionChain(ConnectionID[] connectionIds) {
            // At least one connection ID is required; FirstTerminal and LastTerminal index the
            // first and last entries.
            PriroraAssert.Assert(connectionIds != null && connectionIds.Length != 0, "no connection IDs supplied");
            _connectionIds = connectionIds;
            _visitedHostIds = connectionIds.VisitedHosts().ToArray();
            // Only a chain through exactly three hosts has a through node, the middle one; the
            // field stays null when that node is missing or is not a DynamicStreamingNode.
            if (VisitedHostIds.Length == 3) {
                _dynamicThroughNode = Router.Instance.RouteStreamer.Nodes.Get(VisitedHostIds[1]) as DynamicStreamingNode;
            }
        }

        private HostID[] VisitedHostIds => _visitedHostIds;

        public ConnectionID[] ConnectionIds => _connectionIds;

        public Connection[] Connections {
            get {
                var connectionsManager = NetManager.Instance.Connections;
                return ConnectionIds.Select(connectionsManager.GetConnection).ToArray();
            }
        }

        public Terminal FirstTerminal => ConnectionIds[0].FromTerminal;

        public Terminal LastTerminal => ConnectionIds[ConnectionIds.Length - 1].ToTerminal;

        /// <summary>
        /// Rebuilds Connections on each call, so the answer reflects the connection manager's
        /// current state.
        /// </summary>
        public bool NoConnectionRemoved => Connections.All(connection => connection.NetStatus != NetworkStatus.Removed);

        public bool AllHostsHaveNodes {
            get {
                var nodes = Router.Instance.RouteStreamer.Nodes;
                return VisitedHostIds.Select(nodes.Get).All(node => node != null);
            }
        }

        public DynamicStreamingNode DynamicThroughNode => _dynamicThroughNode;

        public override string ToString() {
            return ConnectionIds.Select(connectionId => connectionId.ToDecoratedString(DecoratedStringFlags.AddressesDescribed)).AsString(false, false);
        }
    }
}
