using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace PRIRORA.NetworkUtils.Tests
{
    /// <summary>An adapter that tests can readdress; its address stays on the loopback interface.</summary>
    internal class LoopbackAdapter : IHostNetworkInfoProvider
    {
        public event EventHandler<IpAddressChangeEventArgs> IpAddressChanged;

        public string IpAddress { get; set; }

        public string MacAddress => "0A0B0C0D0E0F";

        public string RegisterForIpAddressChanges(EventHandler<IpAddressChangeEventArgs> args)
        {
            IpAddressChanged += args;
            return IpAddress;
        }

        public void ChangeTo(string ipAddress)
        {
            string old = IpAddress;
            IpAddress = ipAddress;
            IpAddressChanged?.Invoke(this, new IpAddressChangeEventArgs(old, ipAddress));
        }
    }

    public class HostNetworkInfoTests
    {
        [Fact]
        public void InitialisedInfoGivesTheAdapterAddressesAndRegistersForChanges()
        {
            var adapter = new LoopbackAdapter { IpAddress = "10.1.2.3" };
            var info = new HostNetworkInfo();
            IpAddressChangeEventArgs initialised = null;
            info.HostProviderInitialised += (s, e) => initialised = e;
            info.InitialiseFromHostProvider(adapter);

            Assert.Equal("127.0.0.1", initialised.OldIpAddress);
            Assert.Equal("10.1.2.3", initialised.NewIpAddress);
            Assert.Equal("10.1.2.3", info.GetMainIpAddress());
            Assert.Equal("0A0B0C0D0E0F", info.GetMainMacAddress());

            string changedTo = null;
            Assert.True(info.RegisterAndGetCurrentIpAddress((s, e) => changedTo = e.NewIpAddress, out string current));
            Assert.Equal("10.1.2.3", current);
            adapter.ChangeTo("10.1.2.4");
            Assert.Equal("10.1.2.4", changedTo);
        }

        [Fact]
        public void WithoutAUsableAdapterLoopbackAndTheFixedMacAreGiven()
        {
            var info = new HostNetworkInfo();
            Assert.Equal("127.0.0.1", info.GetMainIpAddress());
            Assert.Equal("001122334455", info.GetMainMacAddress());
            Assert.False(info.RegisterAndGetCurrentIpAddress((s, e) => { }, out string current));
            Assert.Equal("127.0.0.1", current);

            info.InitialiseFromHostProvider(new LoopbackAdapter { IpAddress = "0.0.0.0" });
            Assert.Equal("127.0.0.1", info.GetMainIpAddress());
        }
    }

    public class PriroraUdpClientTests
    {
        // 127.0.0.2 is this machine's loopback interface; the client treats "127.0.0.1" as no address.
        private const string LoopbackAdapterAddress = "127.0.0.2";

        private static int FreePort()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        /// <summary>Sends to 127.0.0.1 until the client hands this packet up, or 20 s pass.</summary>
        private static bool SendUntilReceived(BlockingCollection<byte[]> received, int port, byte data)
        {
            using (var sender = new UdpClient())
            {
                for (int i = 0; i < 100; i++)
                {
                    sender.Send(new[] { data }, 1, new IPEndPoint(IPAddress.Loopback, port));
                    while (received.TryTake(out byte[] packet, 200))
                        if (packet.Length == 1 && packet[0] == data)
                            return true;
                }
            }
            return false;
        }

        [Fact]
        public void ReceivedPacketsReachTheHandlerAndFollowPortAndAddressChanges()
        {
            var adapter = new LoopbackAdapter { IpAddress = "0.0.0.0" };
            var received = new BlockingCollection<byte[]>();
            var client = new PriroraUdpClient(adapter, "test");
            client.SetReceivedPacketHandler(received.Add);
            int port = FreePort();
            client.SetPort(port);
            client.ReceiveEnabled = true;

            // No usable address yet: nothing is bound until the adapter reports one.
            adapter.ChangeTo(LoopbackAdapterAddress);
            Assert.True(SendUntilReceived(received, port, 1));

            int newPort = FreePort();
            client.SetPort(newPort);
            Assert.True(SendUntilReceived(received, newPort, 2));

            client.ReceiveEnabled = false;
        }

        [Fact]
        public void ADisposedClientBindsNoNewSocketAndReceivesNothing()
        {
            var received = new BlockingCollection<byte[]>();
            var client = new PriroraUdpClient(new LoopbackAdapter { IpAddress = LoopbackAdapterAddress }, "test");
            client.SetReceivedPacketHandler(received.Add);
            int port = FreePort();
            client.SetPort(port);
            client.ReceiveEnabled = true;
            Assert.True(SendUntilReceived(received, port, 1));

            client.Dispose();

            // Past the Rx thread's one-second pause after its socket is closed: no new one is bound.
            Thread.Sleep(2000);
            using (var sender = new UdpClient())
                sender.Send(new byte[] { 2 }, 1, new IPEndPoint(IPAddress.Loopback, port));
            while (received.TryTake(out byte[] packet, 1000))
                Assert.NotEqual(2, packet[0]);
        }
    }
}
