using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Clients;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;
using Xunit;
using Imports = PRIRORA.IONet.ViewModels.Imports;

namespace IONet.NetworkUIClient.Tests
{
    public class ServicesInitTests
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

        [Fact]
        public void ServicesInitStoresEachClientServiceAndCachesThatFillFromTheQueryServiceOn127001()
        {
            // The audio server's query service, over plain net.tcp and found through the network database on 127.0.0.1
            // (the port is this test's own, as in App.config).
            var server = new IONet.Remote.Tests.QueryServer();
            new SingletonManagedService<INetQueryService>(server, new Binding[] { new NetTcpBinding(SecurityMode.None) }).OpenService();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47104, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var serverDatabase = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                serverDatabase.StartDiscovering(NetworkComponentType.AudioServer);
                serverDatabase.MakeDiscoverable();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.SetupMenu);

                // A menu's init step: construction returns at once, the components arrive in the imports later.
                Container components = null;
                new ServicesInit();
                Imports.Instance.CallWhenReady(container => components = container);
                Until(() => components != null);

                Assert.NotNull(components.Get<IAccessesService<INetQueryService>>());
                Assert.NotNull(components.Get<IAccessesService<IDomainsManagementService>>());
                Assert.NotNull(components.Get<IAccessesService<ILogicalsFactoryService>>());
                Assert.NotNull(components.Get<IAccessesService<ITaggingService>>());
                Assert.NotNull(components.Get<IAccessesService<ITagFactoryService>>());
                Assert.NotNull(components.Get<IAccessesService<ILabellingService>>());

                // The caches share the connected query service and its callback; the domains cache resolves global tag
                // references through the stored tags cache.
                var tags = components.Get<GlobalTagsCache>();
                var labels = components.Get<LabellingCache>();
                var mic = server.Mic.Address;
                Until(() => tags.Tags.Length == 2 && labels.TryGetLabelId(mic, out var id) && id == 7);
                Assert.Equal(new[] { "Drums", "local" }, components.Get<DomainsCache>().GetDomain(mic).Tags.Select(tag => tag.Name));
            }
        }
    }
}
