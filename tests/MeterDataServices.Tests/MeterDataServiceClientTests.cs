using System;
using System.Collections.Concurrent;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using MeterDataServices;
using PRIRORA.MeterDataServices;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;
using Xunit;

namespace MeterDataServices.Tests
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RecordingRawMeterDataService : KeepAliveService, IRawMeterDataService
    {
        public readonly BlockingCollection<string> Calls = new BlockingCollection<string>();

        public void SubscribeForMeterData(string endpoint) => Calls.Add("subscribe " + endpoint);

        public void UnsubscribeForMeterData(string endpoint) => Calls.Add("unsubscribe " + endpoint);

        public int RawMeterDataServiceVersion() => 1;
    }

    public class MeterDataServiceClientTests
    {
        private static string Next(BlockingCollection<string> calls)
        {
            Assert.True(calls.TryTake(out string call, TimeSpan.FromSeconds(15)), "no call came in time");
            return call;
        }

        [Fact]
        public void SubscribesItsMeterDataEndpointOnceConnectedAndWithdrawsItBeforeItDisconnects()
        {
            var service = new RecordingRawMeterDataService();
            var host = new SingletonManagedService<IRawMeterDataService>(service, new Binding[] { new NetTcpBinding(SecurityMode.None) });
            host.OpenService();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47761, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var server = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                server.StartDiscovering(NetworkComponentType.MeterDataManagerService);
                server.MakeDiscoverable();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.BroadcastControlSurface);

                var client = new RawMeterDataServiceClient();
                var hosts = new BlockingCollection<string>();
                client.ServiceHostIpChanged += (sender, e) => hosts.Add(e.MeterDataServiceHostIpAddress?.ToString());
                client.ConnectToServiceIfNotConnected();

                // The endpoint the meter data is to go to: this host's main address and its meter port.
                string subscription = Next(service.Calls);
                Assert.StartsWith("subscribe " + Singleton<HostNetworkInfo>.Instance.GetMainIpAddress() + ":", subscription);
                Assert.True(client.IsConnected);
                Assert.Equal(client.GetServiceEndpointIp().ToString(), Next(hosts));

                client.DisconnectFromService();
                Assert.Equal("un" + subscription, Next(service.Calls));
            }
            host.Dispose();
        }
    }
}
