using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;

namespace PRIRORA.RoutingEngine
{
    /// <summary>
    /// The IO network's core components that the routing engine works with: those of this
    /// machine's network (<see cref="NetManager.Instance"/>).
    /// </summary>
    internal static class CoreComponentsImporter
    {
        public static DomainsManager DomainsManager => NetManager.Instance.Domains;

        public static ConnectionsManager ConnectionsManager => NetManager.Instance.Connections;
    }

    /// <summary>The event IDs that the routing engine's trace messages carry.</summary>
    internal enum TraceId
    {
        TraceInfo = 0,
    }

    /// <summary>
    /// How many connections long a chain between two hosts may be: the transport manager (TM)
    /// joins a host to another directly or through one host between them.
    /// </summary>
    internal enum ManagerLevel : ushort
    {
        TM = 2,
    }
}
