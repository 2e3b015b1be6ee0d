using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.Connections
{
    /// <summary>
    /// The connections between the terminals of hosts, and the chains of them that lead from one
    /// host to another.
    /// </summary>
    public sealed class ConnectionsManager
    {
        private readonly Dictionary<ConnectionID, Connection> connections = new Dictionary<ConnectionID, Connection>();

        /// <summary>The terminals that devices open while they run, with their protocols.</summary>
        public DynamicPortsRegistry DynamicPortsRegistry { get; } = new DynamicPortsRegistry();

        /// <summary>False if a connection with the same ID is registered.</summary>
        public bool Register(Connection connection)
        {
            lock (connections)
            {
                if (connections.ContainsKey(connection.NetID)) { return false; }
                connections.Add(connection.NetID, connection);
                return true;
            }
        }

        /// <summary>Registers the connections in order; returns those refused (their ID is taken).</summary>
        public IEnumerable<Connection> Register(params Connection[] newConnections)
        {
            return newConnections.Where(connection => !Register(connection)).ToArray();
        }

        /// <summary>Raised before a registered connection is withdrawn.</summary>
        public event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionToBeDeregistered;

        public bool Deregister(ConnectionID id)
        {
            if (GetConnection(id) == null) { return false; }
            ConnectionToBeDeregistered?.Invoke(this, new RegistrationEventArgs<ConnectionID>(id));
            lock (connections) { return connections.Remove(id); }
        }

        /// <summary>Withdraws the connections in order; returns the IDs that were not registered (064's TDM connections auto builder).</summary>
        public IEnumerable<ConnectionID> Deregister(params ConnectionID[] ids)
        {
            return ids.Where(id => !Deregister(id)).ToArray();
        }

        public Connection[] AllConnections
        {
            get { lock (connections) { return connections.Values.ToArray(); } }
        }

        public Connection GetConnection(ConnectionID id)
        {
            lock (connections) { return connections.TryGetValue(id, out var connection) ? connection : null; }
        }

        /// <summary>
        /// The chains of connections (each from a terminal of one host to a terminal of the next)
        /// that carry <paramref name="signal"/> from <paramref name="from"/> to
        /// <paramref name="to"/>, passing no host twice and at most
        /// <paramref name="maxLength"/> connections long; the shortest first. Null if there is none.
        /// </summary>
        public ConnectionID[][] GetConnectionChains(HostID from, HostID to, Signals signal, ushort maxLength)
        {
            var usable = AllConnections.Where(connection => (connection.SupportedSignals & signal) == signal).ToArray();
            var chains = new List<ConnectionID[]>();
            var chain = new Stack<ConnectionID>();
            var visited = new HashSet<HostID> { from };

            void Walk(HostID host)
            {
                if (host == to)
                {
                    chains.Add(chain.Reverse().ToArray());
                    return;
                }
                if (chain.Count == maxLength) { return; }
                foreach (var connection in usable.Where(c => c.NetID.FromTerminal.HostID == host))
                {
                    var next = connection.NetID.ToTerminal.HostID;
                    if (!visited.Add(next)) { continue; }
                    chain.Push(connection.NetID);
                    Walk(next);
                    chain.Pop();
                    visited.Remove(next);
                }
            }

            if (from != to) { Walk(from); }
            return chains.Count == 0 ? null : chains.OrderBy(found => found.Length).ToArray();
        }
    }
}
