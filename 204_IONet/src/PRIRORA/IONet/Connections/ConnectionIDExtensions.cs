using System.Collections.Generic;

namespace PRIRORA.IONet.Connections
{
    public static class ConnectionIDExtensions
    {
        /// <summary>
        /// The hosts a chain of connections visits, in order: the host the first one leaves from,
        /// then the host each one leads to.
        /// </summary>
        public static IEnumerable<HostID> VisitedHosts(this IEnumerable<ConnectionID> chain)
        {
            var first = true;
            foreach (var connectionId in chain)
            {
                if (first) { yield return connectionId.FromTerminal.HostID; first = false; }
                yield return connectionId.ToTerminal.HostID;
            }
        }
    }
}
