using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.MeterDataManager;
using PRIRORA.MeterDataServices;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace MeterDataManager.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>
    /// This process is a master meter data manager (App.config, read in the tests' own app domain) in the standard
    /// connectivity mode: it hosts the raw meter data service and forwards what the DSP sends it.
    /// </summary>
    public class MeterDataManagerTests
    {
        private static readonly MeterDataForwarder Forwarder;

        static MeterDataManagerTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
            // The system connectivity mode, which turns standard once the manager is up.
            var connectivityMode = new ReadonlyEnumAssignerFunction<ConnectivityMode>("ConnectivityMode", AssignerRegularity.Global, 0, 0, ConnectivityMode.Isolated);
            Forwarder = new MeterDataForwarder();
            connectivityMode.SendEnumValueToDisplays(ConnectivityMode.Standard);
            // What the other meter data managers find this one's services by (a program does not discover itself).
            var server = new NetworkDatabase(new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47762, ReplyWait = TimeSpan.FromSeconds(1) },
                NetworkGroupManager.Instance);
            server.StartDiscovering(NetworkComponentType.MeterDataManagerService);
            server.MakeDiscoverable();
            NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.MeterDataManagerService);
        }

        private static IRawMeterDataService RawMeterDataService()
        {
            string address = NetworkServiceManager.Instance.Services.Single(s => s.ServiceTypeName == typeof(IRawMeterDataService).ToString())
                .BaseAddresses.Single(a => a.StartsWith("net.tcp:"));
            return new ChannelFactory<IRawMeterDataService>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        private static byte[] Receive(UdpClient client)
        {
            try
            {
                IPEndPoint from = null;
                return client.Receive(ref from);
            }
            catch (SocketException)
            {
                return null;
            }
        }

        [Fact]
        public void ForwardsTheActiveDspFeedToEachSubscribedEndpointAndTakesOverTheOtherFeedWhenItFallsSilent()
        {
            using (var meterClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var dsp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                meterClient.Client.ReceiveTimeout = 500;
                string endpoint = "127.0.0.1:" + ((IPEndPoint)meterClient.Client.LocalEndPoint).Port;
                IRawMeterDataService service = RawMeterDataService();
                service.SubscribeForMeterData(endpoint);
                Forwarder.SetNewMeterSourceIpAddress(ForwardedMeterSource.DspPrimary, "127.0.0.1");

                // The primary DSP feed comes in on its UDP port once the listener is up.
                byte[] received = null;
                for (int i = 0; i < 20 && received == null; i++)
                {
                    dsp.Send(new byte[] { 1 }, 1, new IPEndPoint(IPAddress.Loopback, 15850));
                    received = Receive(meterClient);
                }
                Assert.Equal(new byte[] { 1 }, received);
                while (Receive(meterClient) != null)
                {
                }

                // The secondary feed is dropped while the primary one is recent, and taken over once it falls silent.
                Forwarder.ProcessIncomingMeterData(ForwardedMeterSource.DspPrimary, new byte[] { 2 });
                Forwarder.ProcessIncomingMeterData(ForwardedMeterSource.DspSecondary, new byte[] { 3 });
                Assert.Equal(new byte[] { 2 }, Receive(meterClient));
                Assert.Null(Receive(meterClient));
                Forwarder.ProcessIncomingMeterData(ForwardedMeterSource.DspSecondary, new byte[] { 4 });
                Forwarder.ProcessIncomingMeterData(ForwardedMeterSource.DspPrimary, new byte[] { 5 });
                Assert.Equal(new byte[] { 4 }, Receive(meterClient));
                Assert.Null(Receive(meterClient));

                // A withdrawn subscription gets nothing more.
                service.UnsubscribeForMeterData(endpoint);
                Forwarder.ProcessIncomingMeterData(ForwardedMeterSource.DspSecondary, new byte[] { 6 });
                Assert.Null(Receive(meterClient));
            }
        }

        [Fact]
        public void TheClientsManagerConnectsToTheRawMeterDataServiceOnAMasterInTheStandardMode()
        {
            MeterDataServiceClientsManager clientsManager = Singleton<MeterDataServiceClientsManager>.Instance;
            for (int i = 0; i < 100 && !clientsManager.IsConnectedToRawMeterDataService; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(clientsManager.IsConnectedToRawMeterDataService);
            Assert.False(clientsManager.IsConnectedToMeterDataForwarderService);
        }
    }
}
