using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using Xunit;

namespace IONet.Remote.Tests
{
    public class RemoteCachesTests
    {
        private static readonly TimeSpan s_wait = TimeSpan.FromSeconds(15);

        private static void Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + s_wait;
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "not in time");
                Thread.Sleep(20);
            }
        }

        private static ushort Label(LabellingCache labels, Address address) => labels.TryGetLabelId(address, out var id) ? id : (ushort)0;

        [Fact]
        public void CachesFillFromTheQueryServiceOn127001AndFollowItsAnnouncements()
        {
            // Mono's WCF has no reliable session: the service and its client are joined over plain net.tcp (as
            // RemotingFramework's tests join them), found through the network database on 127.0.0.1.
            var server = new QueryServer();
            new SingletonManagedService<INetQueryService>(server, new Binding[] { new NetTcpBinding(SecurityMode.None) }).OpenService();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47778, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var serverDatabase = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                serverDatabase.StartDiscovering(NetworkComponentType.AudioServer);
                serverDatabase.MakeDiscoverable();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.SetupMenu);

                var callback = new NetQueryServiceCallback();
                var client = new ConnectedDuplexManagedClient<INetQueryService, INetQueryServiceCallback>(callback, NetworkComponentType.AudioServer,
                    typeof(INetQueryService).ToString(), false, new NetTcpBinding(SecurityMode.None));
                var connector = new ManagedServiceCallbackConnector<INetQueryService, INetQueryServiceCallback>(client, callback);
                var tags = new GlobalTagsCache(connector.ServiceAccessor, callback);
                var labels = new LabellingCache(connector.ServiceAccessor, callback);
                var domains = new DomainsCache(connector.ServiceAccessor, callback, tags);
                client.StartConnecting();

                // Once subscribed the caches fill from the server; a domain comes with its host, its global tag
                // references resolved against the cached tags.
                var mic = server.Mic.Address;
                Until(() => tags.Tags.Length == 2 && Label(labels, mic) == 7);
                var cachedMic = domains.GetDomain(mic);
                Assert.Equal(new[] { "Drums", "local" }, cachedMic.Tags.Select(tag => tag.Name));
                Assert.Equal(new[] { "Stagebox", "Card", "Inputs" }, new[] { cachedMic.Parent.Parent.Parent, cachedMic.Parent.Parent, cachedMic.Parent }.Select(domain => domain.Name));

                // The cache follows the server's announcements. (Mono's WCF hands the reply to a two-way callback to the
                // service's dispatcher, so the server waits on the first announcement to a client until the client's
                // next call, then drops it: one announcement is all a client hears under Mono.)
                server.Announce(announce => announce.HandleDomainNameChanged(mic, "Kick"));
                Until(() => cachedMic.Name == "Kick");
            }
        }

        [Fact]
        public void DomainsCacheLoadsAHostOnceFollowsRegistrationsAndTagsAndForgetsAllWhenTheSubscriptionIsLost()
        {
            var server = new QueryServer();
            var callback = new NetQueryServiceCallback();
            INetQueryServiceCallback announce = callback;
            var accessor = new LocalAccessor(server);
            var domains = new DomainsCache(accessor, callback, new GlobalTagsCache(accessor, callback));

            // The first request brings the whole host; what the server lacks is asked for once and is null.
            Assert.Equal("Mic 1", domains.GetDomain(server.Mic.Address).Name);
            Assert.Same(domains.GetDomain(server.Slot.Address), domains.GetDomain(server.Mic.Address).Parent);
            Assert.Equal(1, server.DomainFetches);
            Assert.Null(domains.GetDomain(server.Slot.Address.CreateNested(9, IoStyle.Source)));
            Assert.Equal(2, server.DomainFetches);

            // A domain registered below a loaded host is fetched when announced.
            var mic2 = new Io(server.Slot, 2, IoStyle.Source, "Mic 2", Signals.Audio, 1);
            server.Domains.Register(mic2);
            announce.HandleDomainRegistered(mic2.Address);
            Assert.Equal(3, server.DomainFetches);
            Assert.Same(domains.GetDomain(server.Slot.Address), domains.GetDomain(mic2.Address).Parent);

            // New tags: global tag references (sent by uid only) are resolved against the global tags cache, which has
            // dropped a destroyed tag though it came as another instance.
            announce.HandleGlobalTagDestroyed(new GlobalTag(2, "Vocals"));
            var references = new[] { new GlobalTagReference(new GlobalTag(1, null)), new GlobalTagReference(new GlobalTag(2, null)) };
            announce.HandleDomainTagsChanged(mic2.Address, new[] { new Tag("spare") }, references);
            Assert.Equal(new[] { "spare", "Drums", null }, domains.GetDomain(mic2.Address).Tags.Select(tag => tag.Name));

            // Losing the subscription drops the hosts: the next request fetches again.
            var invalidated = new ManualResetEventSlim();
            domains.Invalidated += (sender, e) => invalidated.Set();
            callback.SubscribeToService(server);
            callback.HandleDisconnectedFromService();
            Assert.True(invalidated.Wait(s_wait));
            Assert.Equal(3, server.DomainFetches);
            Assert.Equal("Mic 2", domains.GetDomain(mic2.Address).Name);
            Assert.Equal(4, server.DomainFetches);
        }

        [Fact]
        public void LabellingCacheKeepsAnAddresssFirstLabelAndTellsOnlyOfRealChanges()
        {
            var server = new QueryServer();
            var callback = new NetQueryServiceCallback();
            INetQueryServiceCallback announce = callback;
            var labels = new LabellingCache(new LocalAccessor(server), callback);
            var told = new List<string>();
            labels.LabelAssociationChanged += (sender, e) => told.Add($"changed {e.LabelAssociation.LabelId}");
            labels.LabelAssociationDeregistered += (sender, e) => told.Add($"gone {e.LabelAssociation.LabelId}");
            var mic = server.Mic.Address;
            var slot = server.Slot.Address;

            announce.HandleLabelAssociationRegistered(new LabelAssociation(mic, 8));
            announce.HandleLabelAssociationChanged(new LabelAssociation(mic, 7));
            announce.HandleLabelAssociationChanged(new LabelAssociation(slot, 3));
            Assert.Equal(7, Label(labels, mic));
            Assert.Empty(told);

            announce.HandleLabelAssociationRegistered(new LabelAssociation(slot, 3));
            announce.HandleLabelAssociationChanged(new LabelAssociation(mic, 9));
            announce.HandleLabelAssociationDeregistered(slot);
            announce.HandleLabelAssociationDeregistered(slot);
            Assert.Equal(new[] { "changed 3", "changed 9", "gone 0" }, told);
            Assert.False(labels.TryGetLabelId(slot, out _));
        }

        [Fact]
        public void CallbackHandsOnTagsAsOneListKeepsSubscriberFaultsFromTheServerAndIsSilentOnceDisposed()
        {
            var callback = new NetQueryServiceCallback();
            INetQueryServiceCallback announce = callback;
            var address = new Address(new HostID(1));
            ITag[] told = null;
            callback.DomainTagsChanged += (sender, e) => told = e.Tags;
            callback.DomainTagsChanged += (sender, e) => throw new InvalidOperationException("subscriber fault");

            announce.HandleDomainTagsChanged(address, new[] { new Tag("local") }, new[] { new GlobalTagReference(new GlobalTag(1, "Drums")) });
            Assert.Equal(new[] { "local", "Drums" }, told.Select(tag => tag.Name));

            callback.Dispose();
            told = null;
            announce.HandleDomainTagsChanged(address, new Tag[0], new GlobalTagReference[0]);
            Assert.Null(told);
        }
    }
}
