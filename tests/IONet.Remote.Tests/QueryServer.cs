using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;

namespace IONet.Remote.Tests
{
    /// <summary>
    /// The audio server's side of the query service as the tests need it (103 serves it in the
    /// program): its domains, global tags and label associations, and its announcements.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class QueryServer : ServiceWithCallback<INetQueryServiceCallback>, INetQueryService
    {
        public readonly DomainsManager Domains = new DomainsManager(new HostsManager());
        public readonly List<GlobalTag> Tags = new List<GlobalTag> { new GlobalTag(1, "Drums"), new GlobalTag(2, "Vocals") };
        public readonly List<LabelAssociation> Labels = new List<LabelAssociation>();
        public readonly Host Host = new Host("Stagebox", new DeviceID("SB-1"), new Classification("Stagebox"));
        public readonly Slot Slot;
        public readonly Io Mic;
        public int DomainFetches;

        public QueryServer() : base("QueryServer", new TraceSource("QueryServer"))
        {
            var card = new SubHost(Host, 1, "Card");
            Slot = new Slot(card, 1, "Inputs", Arrangement.Full);
            Mic = new Io(Slot, 1, IoStyle.Source, "Mic 1", Signals.Audio, 1);
            Mic.ReplaceTags(new ITag[] { new GlobalTagReference(Tags[0]), new Tag("local") });
            Domains.Register(Host, card, Slot, Mic);
            Labels.Add(new LabelAssociation(Mic.Address, 7));
        }

        public void Announce(Action<INetQueryServiceCallback> announcement) => MakeAnnouncement(announcement);

        public DomainSerializationContainer GetDomainByAddress(Address address)
        {
            Interlocked.Increment(ref DomainFetches);
            var domain = Domains.GetDomain(address);
            return domain == null ? null : new DomainSerializationContainer(domain);
        }

        public GlobalTag[] GetGlobalTags() { lock (Tags) return Tags.ToArray(); }
        public LabelAssociation[] GetLabelAssociations() => Labels.ToArray();

        public int QueriesDomainsVersion() => 1;
        public HostID[] GetHostIdsInGroup(string groupName) => throw new NotSupportedException();
        public GroupingID GetHostGroupingId(HostID hostId) => throw new NotSupportedException();
        public HostID GetLocalHostId() => throw new NotSupportedException();
        public SubHostIdProvider GetSubHostIdProvider(string name) => throw new NotSupportedException();
        public int QueriesTagsVersion() => 1;
        public int QueriesLabelAssociationsVersion() => 1;
        public int QueriesLogicalsVersion() => 1;
        public Address[] GetLogicals(string[] tags, bool inverse, IoStyle ioStyle) => throw new NotSupportedException();
        public int NetQueryServiceVersion() => 1;
    }

    /// <summary>Reaches the query server in this process, as a connected client reaches it.</summary>
    public sealed class LocalAccessor : IAccessesService<INetQueryService>
    {
        private readonly INetQueryService service;

        public LocalAccessor(INetQueryService service) => this.service = service;

        public bool AccessService(Action<INetQueryService> action) { action(service); return true; }
        public TResult AccessService<TResult>(Func<INetQueryService, TResult> func) => func(service);
    }
}
