using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;

namespace PRIRORA.IONet
{
    /// <summary>
    /// One machine's view of the I/O network: its hosts, published domains and permissions, and
    /// the ID of its own host.
    /// </summary>
    public sealed class NetManager
    {
        public NetManager()
        {
            Hosts = new HostsManager();
            Domains = new DomainsManager(Hosts);
            Permissions = new PermissionsManager(Domains);
        }

        public HostsManager Hosts { get; }
        public DomainsManager Domains { get; }
        public PermissionsManager Permissions { get; }

        /// <summary>
        /// The ID of this machine's own host, set once that host is registered.
        /// </summary>
        public HostID LocalId { get; set; }
    }
}
