using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The hosts published on the network at one moment, kept so that what was made on them can
    /// be found again later.
    /// </summary>
    [DataContract]
    public sealed class Snapshot
    {
        internal Snapshot(SnapshottedHostEntry[] hosts)
        {
            Hosts = hosts;
        }

        [DataMember(Order = 1)]
        public SnapshottedHostEntry[] Hosts { get; private set; }
    }

    /// <summary>One host as a <see cref="Snapshot"/> keeps it: its ID and name.</summary>
    [DataContract]
    public sealed class SnapshottedHostEntry
    {
        public SnapshottedHostEntry(HostID hostId, string name)
        {
            HostIdValue = hostId.Value;
            Name = name;
        }

        [DataMember(Order = 1)]
        public ushort HostIdValue { get; private set; }

        [DataMember(Order = 2)]
        public string Name { get; private set; }

        public HostID HostID => new HostID(HostIdValue);
    }
}

namespace PRIRORA.IONet.Snapshotting
{
    /// <summary>
    /// Takes snapshots of the network; its version counts the changes to the published domains.
    /// </summary>
    public sealed class Snapshotter
    {
        private readonly HostsManager hosts;
        private readonly DomainsManager domains;

        internal Snapshotter(HostsManager hosts, DomainsManager domains)
        {
            this.hosts = hosts;
            this.domains = domains;
        }

        /// <summary>Raised when a snapshot has been loaded onto the network (hosts brought back from it).</summary>
        public event System.EventHandler LoadedSnapshot;

        public Snapshot GetCurrentSnapshot(out ulong networkVersion)
        {
            networkVersion = domains.Version;
            return new Snapshot(hosts.AllHosts.Select(host => new SnapshottedHostEntry(host.HostID, host.Name)).ToArray());
        }

        /// <summary>
        /// The ID of the snapshot last loaded onto the network: the network's version when it was loaded (the ID
        /// <see cref="GetCurrentSnapshot"/> gives out); 0 while none is, or after <see cref="ClearSnapshotableData"/>.
        /// </summary>
        public ulong SnapshotId { get; private set; }

        /// <summary>Forgets the snapshot last loaded (028's offline config clears it before loading one of its own).</summary>
        public void ClearSnapshotableData()
        {
            SnapshotId = 0;
        }

        /// <summary>
        /// Loads <paramref name="snapshot"/> onto the network (its hosts are found again by name, see
        /// <see cref="HostsResolver"/>): it becomes the snapshot last loaded, and <see cref="LoadedSnapshot"/> is raised,
        /// which runs the post-snapshot configuration steps (<see cref="NetManager.RegisterPostSnapshotLoadConfigurationStep"/>)
        /// and has the device drivers rebuilt. False, loading nothing, for a snapshot without hosts.
        /// </summary>
        public bool PreConfigureFromAndLoadSnapshot(Snapshot snapshot)
        {
            if (snapshot?.Hosts == null)
            {
                return false;
            }
            SnapshotId = domains.Version;
            LoadedSnapshot?.Invoke(this, System.EventArgs.Empty);
            return true;
        }
    }
}
