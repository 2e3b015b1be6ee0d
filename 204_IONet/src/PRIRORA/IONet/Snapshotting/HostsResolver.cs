using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Snapshotting
{
    /// <summary>
    /// A host of a snapshot together with the ID of the host registered for it now (unset when
    /// none is).
    /// </summary>
    public sealed class SnapshottedHost
    {
        public SnapshottedHost(HostID snapshotId, HostID registeredId)
        {
            SnapshotId = snapshotId;
            RegisteredId = registeredId;
        }

        public HostID SnapshotId { get; }

        public HostID RegisteredId { get; }
    }

    /// <summary>
    /// Finds the hosts of a snapshot on the network as it is now: a host may have been given
    /// another ID since, so hosts are matched by name.
    /// </summary>
    public sealed class HostsResolver : Singleton<HostsResolver>
    {
        private HostsResolver()
        {
        }

        public SnapshottedHost[] ResolveHostsInSnapshot(Snapshot snapshot)
        {
            var registered = NetManager.Instance.Hosts.AllHosts;
            return snapshot.Hosts
                .Select(entry => new SnapshottedHost(entry.HostID,
                    registered.FirstOrDefault(host => host.Name == entry.Name)?.HostID ?? HostID.Default))
                .ToArray();
        }

        /// <summary>
        /// The address under the host registered now for the address's snapshotted host, or
        /// <see cref="Address.FullyMasked"/> when that host is not registered.
        /// </summary>
        public Address GetRegisteredAddress(SnapshottedHost[] hosts, Address address)
        {
            var registeredId = GetRegisteredHostId(hosts, address.HostID);
            return registeredId.IsSet ? new Address(registeredId).SuperimposeOn(address) : Address.FullyMasked;
        }

        /// <summary>
        /// The ID registered now for the snapshotted host, or <see cref="HostID.Default"/>.
        /// </summary>
        public HostID GetRegisteredHostId(SnapshottedHost[] hosts, HostID snapshotId)
        {
            return hosts.FirstOrDefault(host => host.SnapshotId == snapshotId)?.RegisteredId ?? HostID.Default;
        }
    }
}
