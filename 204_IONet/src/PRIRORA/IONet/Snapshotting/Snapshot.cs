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
        /// The ID of the snapshot the network was last configured from: the network's version once it was loaded
        /// (the ID <see cref="GetCurrentSnapshot"/> gives out); 0 while none is, or after
        /// <see cref="ClearSnapshotableData"/>.
        /// </summary>
        public ulong SnapshotId { get; private set; }

        /// <summary>Forgets the snapshot the network was configured from, so that the next one loaded is not taken as on top of it.</summary>
        public void ClearSnapshotableData()
        {
            SnapshotId = 0;
        }

        /// <summary>
        /// Configures the network from <paramref name="snapshot"/> and loads it: it becomes the snapshot the network
        /// is configured from, and <see cref="LoadedSnapshot"/> is raised, which runs the post-snapshot configuration
        /// steps (<see cref="NetManager.RegisterPostSnapshotLoadConfigurationStep"/>). False, loading nothing, for a
        /// snapshot without hosts.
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
