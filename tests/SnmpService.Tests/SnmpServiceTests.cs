using System;
using System.Net;
using System.Threading;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.SnmpService;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.UtilsLib;
using Xunit;

namespace SnmpService.Tests
{
    public class SnmpServiceTests
    {
        [Fact]
        public void ClientConnectedToTheSnmpServicePollsItsDataSourcesOverAndOver()
        {
            new SnmpServiceManager().StartSnmpService();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var server = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                server.StartDiscovering(NetworkComponentType.AudioServer);
                server.MakeDiscoverable();
                var discovered = new ManualResetEventSlim();
                NetworkDatabase.Instance.DiscoveryComplete += (sender, e) => discovered.Set();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.ControlSurface);
                Assert.True(discovered.Wait(TimeSpan.FromSeconds(10)));

                // The service is known, so the client connects while it is made. The data source is registered once the
                // client is made, as the programs do: the polls that follow the connection find it.
                // (What a poll sends does not get through under Mono, whose WCF keeps its data contract serializer
                // whatever protobuf-net's endpoint behaviour says, and SysHealthDataType's subtypes are protobuf's only.)
                var polls = new SemaphoreSlim(0);
                var client = new SnmpServiceClientManager(NetworkComponentType.AudioServer);
                client.RegisterRemoteDataSource(SysHealthInfoType.MainFppCpuTemperature, () =>
                {
                    polls.Release();
                    return new SysHealthFloatData(41.5f);
                });

                Assert.True(polls.Wait(TimeSpan.FromSeconds(8)), "not polled");
                Assert.True(polls.Wait(TimeSpan.FromSeconds(8)), "not polled again");
            }
        }

        [Fact]
        public void ServiceCachesTheDataItIsSent()
        {
            ((ISnmpService)new PRIRORA.SnmpService.SnmpService()).SendData(SysHealthInfoType.MeterBridgeStorageUsage, new SysHealthIntData(73));
            Assert.Equal(73, Assert.IsType<SysHealthIntData>(Singleton<DataCache>.Instance.GetCachedData(SysHealthInfoType.MeterBridgeStorageUsage)).IntValue);
        }
    }
}
