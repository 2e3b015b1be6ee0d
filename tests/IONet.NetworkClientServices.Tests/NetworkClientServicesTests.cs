using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;
using Xunit;
using static IONet.NetworkClientServices.Tests.Served;

namespace IONet.NetworkClientServices.Tests
{
    /// <summary>One class: the tests share the server's one network state (NetManager.Instance), so they run in turn.</summary>
    public class NetworkClientServicesTests
    {
        private static void Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "not in time");
                Thread.Sleep(20);
            }
        }

        private static IAccessesService<T> Connect<T>() where T : class, PRIRORA.NetworkUtils.Platform.IKeepAlive
        {
            var client = new ConnectedSimplexManagedClient<T>(NetworkComponentType.AudioServer, typeof(T).ToString(), false, new NetTcpBinding(SecurityMode.None));
            client.StartConnecting();
            return new ManagedClientServiceAccessor<T>(client);
        }

        [Fact]
        public void TagsAndLogicalDevicesMadeThroughTheServicesAreSeenThroughTheRemoteCachesOn127001()
        {
            var mic = PublishIo("Stagebox");
            OpenOverTcp();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var serverDatabase = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                serverDatabase.StartDiscovering(NetworkComponentType.AudioServer);
                serverDatabase.MakeDiscoverable();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.SetupMenu);

                // A client makes a global tag and a logical device for the mic, and tags the device.
                var tagFactory = Connect<ITagFactoryService>();
                var logicalsFactory = Connect<ILogicalsFactoryService>();
                var tagging = Connect<ITaggingService>();
                Until(() => tagFactory.AccessService(service => service.CreateGlobalTag("Drums", true)));
                Address logical = null;
                Until(() => (logical = logicalsFactory.AccessService(service => service.CreateLogical(Logical("Kick", mic)))) != null);
                Until(() => tagging.AccessService(service => service.AddGlobalTagToDomain("Drums", logical)));

                // Another client's caches fill from the query service: the logical device comes with its component
                // standing for the mic, and its tag resolved against the cached global tags.
                var callback = new NetQueryServiceCallback();
                var query = new ConnectedDuplexManagedClient<INetQueryService, INetQueryServiceCallback>(callback, NetworkComponentType.AudioServer,
                    typeof(INetQueryService).ToString(), false, new NetTcpBinding(SecurityMode.None));
                var connector = new ManagedServiceCallbackConnector<INetQueryService, INetQueryServiceCallback>(query, callback);
                var tags = new GlobalTagsCache(connector.ServiceAccessor, callback);
                var domains = new DomainsCache(connector.ServiceAccessor, callback, tags);
                query.StartConnecting();
                Until(() => tags.Tags.Any(tag => tag.Name == "Drums"));
                var cached = domains.GetDomain(logical);
                Assert.Equal("Kick", cached.Name);
                Assert.Equal(new[] { "Drums" }, cached.Tags.Select(tag => tag.Name));
                Assert.Equal(mic.Address, cached.SubDomains.Single().SubDomains.Single().Aliasing);

                // A tag made later reaches the cache as the query service announces it. (Under Mono a client hears
                // one announcement: see IONet.Remote.Tests.)
                Assert.True(tagFactory.AccessService(service => service.CreateGlobalTag("Vocals", false)));
                Until(() => tags.Tags.Any(tag => tag.Name == "Vocals"));
            }
        }

        [Fact]
        public void GlobalTagsAreUniqueByNameMoveWithinTheListAndGoOnDomainsOnlyWhenBothAreKnown()
        {
            var factory = Service<ITagFactoryService>();
            var tagging = Service<ITaggingService>();
            var io = PublishIo("Tag desk");

            Assert.True(factory.CreateGlobalTag("Keys", false));
            Assert.False(factory.CreateGlobalTag("Keys", true));
            Assert.True(factory.CreateGlobalTag("Brass", false));
            Assert.True(factory.MoveGlobalTag("Brass", 0));
            Assert.True(factory.MoveGlobalTag("Keys", -1));
            Assert.Equal("Brass", Net.GlobalTagsRegistry.AllTags.First().Name);
            Assert.Equal("Keys", Net.GlobalTagsRegistry.AllTags.Last().Name);
            Assert.False(factory.MoveGlobalTag("Keys", Net.GlobalTagsRegistry.AllTags.Length));
            Assert.False(factory.MoveGlobalTag("Strings", 0));

            Assert.False(tagging.AddGlobalTagToDomain("Strings", io.Address));
            Assert.False(tagging.AddGlobalTagToDomain("Keys", io.Address.CreateNested(9, IoStyle.Source)));
            Assert.True(tagging.AddGlobalTagToDomain("Keys", io.Address));
            Assert.False(tagging.AddGlobalTagToDomain("Keys", io.Address));
            Assert.Equal(Net.GlobalTagsRegistry.GetTag("Keys").Uid, ((GlobalTagReference)io.Tags.Single()).Uid);
            Assert.True(tagging.RemoveGlobalTagFromDomain("Keys", io.Address));
            Assert.False(tagging.RemoveGlobalTagFromDomain("Keys", io.Address));
            Assert.True(factory.DeleteGlobalTag("Keys"));
            Assert.False(factory.DeleteGlobalTag("Keys"));
        }

        [Fact]
        public void LogicalDevicesAreMadeOnlyOverPublishedDomainsReAliasedOnlyInTheirComponentsAndDestroyedWithTheirLabel()
        {
            var factory = Service<ILogicalsFactoryService>();
            var labelling = Service<ILabellingService>();
            var mic = PublishIo("Logicals desk");
            var spare = PublishIo("Spare desk");

            Assert.Equal(Address.FullyMasked, factory.CreateLogical(Logical("Ghost", mic, new Io((Slot)mic.Parent, 2, IoStyle.Source, "Mic 2", Signals.Audio, 1))));
            var logical = factory.CreateLogical(Logical("Vox", mic));
            Assert.Contains(logical, Net.LogicalDevicesRegistry.AllLogicalDeviceDomains.Select(slot => slot.Address));

            var component = (Component)Net.Domains.GetDomain(logical).SubDomains.Single().SubDomains.Single();
            Assert.False(factory.ReplaceLogicalComponentAlias(mic.Address, spare.Address));
            Assert.True(factory.ReplaceLogicalComponentAlias(component.Address, spare.Address));
            Assert.Equal(spare.Address, component.Aliasing);

            // The label goes first, even where no logical device is.
            Assert.True(labelling.RegisterLabelAssociation(spare.Address, 4));
            Assert.False(labelling.RegisterLabelAssociation(spare.Address, 5));
            Assert.False(factory.DestroyLogical(spare.Address));
            Assert.False(labelling.UpdateLabelAssociation(spare.Address, 5));
            Assert.True(labelling.RegisterLabelAssociation(logical, 6));
            Assert.True(factory.DestroyLogical(logical));
            Assert.Null(Net.Domains.GetDomain(logical));
            Assert.DoesNotContain(logical, Net.LogicalDevicesRegistry.AllLogicalDeviceDomains.Select(slot => slot.Address));
            Assert.False(labelling.DeregisterLabelAssociation(logical));
            Assert.False(factory.DestroyLogical(logical));
        }

        [Fact]
        public void QueriesFilterLogicalsByStyleThenTagsAndManagementDeletesOnlyOfflineHosts()
        {
            var query = Service<INetQueryService>();
            var management = Service<IDomainsManagementService>();
            var factory = Service<ILogicalsFactoryService>();
            Service<ITagFactoryService>().CreateGlobalTag("Horns", true);
            var source = factory.CreateLogical(Logical("Horn in", PublishIo("Horn box")));
            var destination = factory.CreateLogical(Logical("Horn out", PublishIo("Horn amp", IoStyle.Destination)));
            Service<ITaggingService>().AddGlobalTagToDomain("Horns", source);

            Assert.Contains(destination, query.GetLogicals(null, false, IoStyle.None));
            Assert.DoesNotContain(source, query.GetLogicals(null, false, IoStyle.None));
            Assert.Contains(source, query.GetLogicals(null, true, IoStyle.None));
            Assert.Equal(new[] { source }, query.GetLogicals(new[] { "Horns" }, false, IoStyle.Source));
            Assert.Empty(query.GetLogicals(new[] { "Horns" }, false, IoStyle.Destination));

            var online = (Host)Net.Domains.GetDomain(new Address(PublishIo("Online box").Address.HostID));
            var offline = (Host)Net.Domains.GetDomain(new Address(PublishIo("Offline box").Address.HostID));
            online.NetStatus = NetworkStatus.Online;
            Assert.Empty(query.GetHostIdsInGroup("Remote"));
            Net.Domains.AssignToGroup(online.Address, new GroupingID("Remote"));
            Assert.Equal(new[] { online.HostID }, query.GetHostIdsInGroup("Remote"));
            Assert.Equal(GroupingID.None.Name, query.GetHostGroupingId(new HostID(ushort.MaxValue)).Name);

            Assert.True(management.SetDomainName(offline.Address, "Spare box"));
            Assert.False(management.DeleteOfflineHost(online.HostID));
            var purged = management.PurgeOfflineHosts();
            Assert.Contains(offline.Address, purged);
            Assert.DoesNotContain(online.Address, purged);
            Assert.NotNull(Net.Domains.GetDomain(online.Address));
            Assert.False(management.DeleteOfflineHost(offline.HostID));
        }
    }
}
