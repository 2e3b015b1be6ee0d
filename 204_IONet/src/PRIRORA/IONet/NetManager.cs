using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet
{
    /// <summary>
    /// One machine's view of the I/O network: its hosts, published domains, connections and
    /// permissions, and the ID of its own host. The machine's program uses the one
    /// <see cref="Instance"/>.
    /// </summary>
    public sealed class NetManager
    {
        private static readonly Lazy<NetManager> instance = new Lazy<NetManager>(() => new NetManager());

        public NetManager()
        {
            Hosts = new HostsManager();
            Domains = new DomainsManager(Hosts);
            Permissions = new PermissionsManager(Domains);
            Connections = new ConnectionsManager();
            AllowedDevicesDatabase = new AllowedDevicesDatabase();
            Snapshotter = new Snapshotting.Snapshotter(Hosts, Domains);
        }

        /// <summary>The network as this machine's program sees it.</summary>
        public static NetManager Instance => instance.Value;

        private Tagging.GlobalTagsRegistry globalTagsRegistry;
        private Logicals.LogicalDevicesRegistry logicalDevicesRegistry;

        /// <summary>The global tags of the network.</summary>
        public Tagging.GlobalTagsRegistry GlobalTagsRegistry =>
            System.Threading.LazyInitializer.EnsureInitialized(ref globalTagsRegistry, () => new Tagging.GlobalTagsRegistry());

        /// <summary>The logical devices of the network, published among its domains.</summary>
        public Logicals.LogicalDevicesRegistry LogicalDevicesRegistry =>
            System.Threading.LazyInitializer.EnsureInitialized(ref logicalDevicesRegistry, () => new Logicals.LogicalDevicesRegistry(Domains));

        public HostsManager Hosts { get; }
        public DomainsManager Domains { get; }
        public PermissionsManager Permissions { get; }
        public ConnectionsManager Connections { get; }
        public AllowedDevicesDatabase AllowedDevicesDatabase { get; }
        public Snapshotting.Snapshotter Snapshotter { get; }

        /// <summary>
        /// Runs <paramref name="step"/> on this network each time its <see cref="Snapshotter"/> has loaded a snapshot,
        /// after the steps registered before it.
        /// </summary>
        public void RegisterPostSnapshotLoadConfigurationStep(IPostSnapshotLoadConfigurationStep step)
        {
            Snapshotter.LoadedSnapshot += (sender, e) => step.Configure(this);
        }

        /// <summary>
        /// The ID of this machine's own host, set once that host is registered.
        /// </summary>
        public HostID LocalId { get; set; }

        /// <summary>The ID of the host of the logical devices (143's query results count its domains complete only when aliased).</summary>
        public HostID LogicalId => LogicalDevicesRegistry.LogicalsHost.HostID;

        /// <summary>
        /// The name of this machine's own host, or the text of its ID while no host is published
        /// under it.
        /// </summary>
        public string LocalName => Domains.GetDomain(new Address(LocalId))?.Name ?? LocalId.ToString();

        /// <summary>
        /// The audio sample rate that the hosts of all <paramref name="domains"/> run at, or
        /// <see cref="SampleRate.None"/> if they differ; <paramref name="sampleRates"/> gets each
        /// host's rate, in the order of the domains.
        /// </summary>
        public SampleRate GetCommonAudioSampleRate(IEnumerable<Domain> domains, out SampleRate[] sampleRates)
        {
            sampleRates = domains.Select(domain => HostOf(domain)?.AudioSampleRate ?? SampleRate.None).ToArray();
            var distinct = sampleRates.Distinct().ToArray();
            return distinct.Length == 1 ? distinct[0] : SampleRate.None;
        }

        /// <summary>
        /// The audio sample rate that governs <paramref name="domain"/>: its host's, or
        /// <see cref="SampleRate.None"/> where it has no host (143's routing query compares it).
        /// </summary>
        public SampleRate GetGoverningAudioSampleRate(Domain domain) => HostOf(domain)?.AudioSampleRate ?? SampleRate.None;

        private static Host HostOf(Domain domain)
        {
            while (domain != null && !(domain is Host)) { domain = domain.Parent; }
            return (Host)domain;
        }
    }
}
