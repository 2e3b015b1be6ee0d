using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;
using Xunit;

namespace RemotingFramework.Tests
{
    public interface IGreetingCallback : IKeepAlive
    {
        [OperationContract(IsOneWay = true)]
        void Greeted(string greeting);
    }

    [ServiceContract(CallbackContract = typeof(IGreetingCallback))]
    public interface IGreetingService : ISubscribesServiceCallbacks, IKeepAlive
    {
        [OperationContract]
        void Greet(string name);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class GreetingService : ServiceWithCallback<IGreetingCallback>, IGreetingService
    {
        public GreetingService() : base("Greetings", new TraceSource("Greetings")) {}

        public void Greet(string name) => MakeAnnouncement(callback => callback.Greeted("hello " + name));
    }

    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class GreetingCallback : ServiceCallback<IGreetingService>, IGreetingCallback
    {
        public readonly BlockingCollection<string> Greetings = new BlockingCollection<string>();
        public readonly BlockingCollection<bool> States = new BlockingCollection<bool>();

        public GreetingCallback() => SubscriptionStateChanged += (sender, e) => States.Add(IsSubscribed);

        public void Greeted(string greeting) => Greetings.Add(greeting);

        public void OneWayKeepAlive(string message) {}
    }

    public class GreetingCountCache : ServerDataCache<IGreetingService>
    {
        public readonly BlockingCollection<string> Syncs = new BlockingCollection<string>();

        public GreetingCountCache(IAccessesService<IGreetingService> accessor, ISubscribesToService subscriber) : base(accessor, subscriber) {}

        // Refilling reads the service through the accessor.
        protected override void SyncCacheWithService() => Syncs.Add(ServiceAccessor.AccessService(service => service.Greet("cache")) ? "synced" : "not connected");
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class PerCallGreetingService : GreetingService {}

    public class NoBehaviourGreetingService : GreetingService {}

    public class RemotingFrameworkTests
    {
        private static readonly TimeSpan s_wait = TimeSpan.FromSeconds(15);

        private static T Next<T>(BlockingCollection<T> items)
        {
            Assert.True(items.TryTake(out T item, s_wait), "nothing came in time");
            return item;
        }

        [Fact]
        public void ConnectedClientSubscribesItsCallbackRefillsItsCacheAndHearsTheServicesAnnouncements()
        {
            // Mono's NetTcpBinding has no reliable session, so ServiceBindingsBuilder's bindings (and with them
            // BuildAndOpenManagedService and ServiceConnector) cannot run here: the service and client are joined
            // as ServiceConnector joins them, over a plain TCP binding.
            var host = new SingletonManagedService<IGreetingService>(new GreetingService(), new Binding[] { new NetTcpBinding(SecurityMode.None) });
            host.OpenService();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var server = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                server.StartDiscovering(NetworkComponentType.AudioServer);
                server.MakeDiscoverable();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.SetupMenu);

                var callback = new GreetingCallback();
                var client = new ConnectedDuplexManagedClient<IGreetingService, IGreetingCallback>(callback, NetworkComponentType.AudioServer,
                    typeof(IGreetingService).ToString(), false, new NetTcpBinding(SecurityMode.None));
                var connector = new ManagedServiceCallbackConnector<IGreetingService, IGreetingCallback>(client, callback);
                var cache = new GreetingCountCache(connector.ServiceAccessor, callback);
                client.StartConnecting();

                // Connected, the connector subscribes the callback; the cache refills through the service, whose
                // announcement reaches the subscribed callback.
                Assert.True(Next(callback.States));
                Assert.Equal("synced", Next(cache.Syncs));
                Assert.Equal("hello cache", Next(callback.Greetings));
                Assert.True(connector.ServiceAccessor.AccessService(service => service.Greet("desk")));
                Assert.Equal("hello desk", Next(callback.Greetings));
            }
        }

        [Fact]
        public void DescriptorsOpenOnlySingleOrPerSessionServicesThatSayWhichTheyAre()
        {
            Assert.Equal(InstanceContextMode.Single, new ServiceDescriptor<GreetingService, IGreetingService>().GetServiceInstanceContextMode());
            Assert.Throws<ArgumentException>(() => new ServiceDescriptor<NoBehaviourGreetingService, IGreetingService>().GetServiceInstanceContextMode());
            Assert.Throws<NotSupportedException>(() => new ServiceDescriptor<PerCallGreetingService, IGreetingService>().BuildAndOpenManagedService());
        }

        [Fact]
        public void ImportsRunWhatWaitedForTheComponentsOnceStoredAndTakeThemOnlyOnce()
        {
            var imports = new Imports();
            var calls = new List<string>();
            Assert.Equal(0, imports.UseComponent<List<string>, int>(list => list.Count));
            imports.CallWhenReady(container => calls.Add("waited " + container.Get<List<string>>().Count));

            var components = new Container();
            components.Register(new List<string> { "a" });
            imports.StoreComponents(components);
            imports.CallWhenReady(container => calls.Add("at once"));

            Assert.Equal(new[] { "waited 1", "at once" }, calls);
            Assert.Equal(1, imports.UseComponent<List<string>, int>(list => list.Count));
            Assert.Throws<InvalidOperationException>(() => imports.StoreComponents(new Container()));
        }
    }
}
