using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using NetworkDatabasePeer;
using PRIRORA.NetworkDatabaseLib;
using Xunit;

namespace NetworkDatabaseLib.Tests
{
    /// <summary>Another program (NetworkDatabasePeer) registered as an AudioServer in group "Studio1".</summary>
    public sealed class PeerProcess : IDisposable
    {
        public const int Port = 47702;
        private readonly Process m_process;

        public PeerProcess()
        {
            string peer = Path.Combine(Path.GetDirectoryName(typeof(PeerProcess).Assembly.Location), "NetworkDatabasePeer.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            m_process = Process.Start(new ProcessStartInfo(mono ? "mono" : peer, (mono ? "\"" + peer + "\" " : "") + Port + " Studio1")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            // The peer's traces share its output; its endpoint is the line that starts with "Endpoint ".
            string line;
            while ((line = m_process.StandardOutput.ReadLine()) != null && !line.StartsWith("Endpoint "))
            {
            }
            LocalInformationEndpoint = line?.Substring("Endpoint ".Length);
            new Thread(() => m_process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        public string LocalInformationEndpoint { get; }

        public void Dispose()
        {
            m_process.StandardInput.Close();
            if (!m_process.WaitForExit(5000))
            {
                m_process.Kill();
            }
        }
    }

    public class NetworkDatabaseTests : IClassFixture<PeerProcess>
    {
        private readonly PeerProcess m_peer;

        public NetworkDatabaseTests(PeerProcess peer)
        {
            m_peer = peer;
        }

        private static NetworkDatabase NewDatabase(int port, string networkGroup)
        {
            var settings = new NetworkDatabaseSettings
            {
                InterfaceAddress = IPAddress.Loopback, Port = port, ReplyWait = TimeSpan.FromSeconds(1),
            };
            return new NetworkDatabase(settings, new NetworkGroupManager(networkGroup, MachineRank.Slave, 2, false));
        }

        /// <summary>Starts discovering and waits for the first pass.</summary>
        private static void DiscoverOnce(NetworkDatabase database)
        {
            var passed = new ManualResetEventSlim();
            database.DiscoveryComplete += (sender, e) => passed.Set();
            database.StartDiscovering(NetworkComponentType.SetupMenu);
            Assert.True(passed.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void FindsTheServiceAnotherProgramRegisteredAndCallsIt()
        {
            using (var database = NewDatabase(PeerProcess.Port, "Studio1"))
            {
                DiscoverOnce(database);

                Uri endpoint = database.GetAllEndpointsOfTypeAndSchemeForComponent(typeof(IPeerEcho).ToString(),
                    Uri.UriSchemeNetTcp, NetworkComponentType.AudioServer).Single();
                var factory = new ChannelFactory<IPeerEcho>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(endpoint));
                Assert.Equal("peer: hello", factory.CreateChannel().Echo("hello"));
                factory.Close();
            }
        }

        [Fact]
        public void LooksUpEndpointsByComponentTypeAndNetworkGroup()
        {
            using (var database = NewDatabase(PeerProcess.Port, "Studio1"))
            {
                DiscoverOnce(database);

                Assert.Equal(new[] { "127.0.0.1" }, database.FindMachinesProvidingComponentInGivenNetworkGroup(NetworkComponentType.AudioServer, "Studio1"));
                Assert.Empty(database.FindMachinesProvidingComponentInGivenNetworkGroup(NetworkComponentType.AudioServer, "Studio2"));
                Assert.Empty(database.GetAllEndpointsOfTypeForComponent(typeof(IPeerEcho), NetworkComponentType.ControlSurface));
                Assert.Single(database.FindAllGroupedEndpoints(typeof(IPeerEcho), NetworkComponentType.AudioServer));
                Assert.NotNull(database.FindEndpoint(typeof(IPeerEcho).ToString(), Uri.UriSchemeNetTcp, NetworkComponentType.AudioServer, "127.0.0.1"));
                Assert.True(database.MachineInSameNetworkGroupAsUs("127.0.0.1"));
            }
            using (var otherGroup = NewDatabase(PeerProcess.Port, "Studio2"))
            {
                DiscoverOnce(otherGroup);

                Assert.Empty(otherGroup.FindAllGroupedEndpoints(typeof(IPeerEcho), NetworkComponentType.AudioServer));
                Assert.False(otherGroup.MachineInSameNetworkGroupAsUs("127.0.0.1"));
            }
        }

        [Fact]
        public void FindsTheProgramsOfThisMachineFromTheirLocalInformationEndpoints()
        {
            // No discovery pass runs: only the endpoint handed in (as the start sequencer does) reaches the peer.
            using (var database = NewDatabase(PeerProcess.Port, "Studio1"))
            {
                var passed = new ManualResetEventSlim();
                database.DeliverLocalEndpoints += (sender, e) => database.InformLocalEndpoints(new List<string> { m_peer.LocalInformationEndpoint });
                database.DiscoveryComplete += (sender, e) => passed.Set();

                database.StartLocalDiscovery();

                Assert.True(passed.Wait(TimeSpan.FromSeconds(10)));
                Assert.Single(database.GetAllEndpointsOfTypeForComponent(typeof(IPeerEcho), NetworkComponentType.AudioServer));
            }
        }
    }
}

namespace NetworkDatabaseLib.Tests
{
    public class NetworkComponentTypeHelperTests
    {
        [Fact]
        public void AnAppRegisteredUnderOneNameOfItsKindIsFoundUnderAnother()
        {
            string id = NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.SOFT_KEY_MENU1);

            Assert.Equal(id, NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.BCV1));
            Assert.True(NetworkComponentTypeHelper.CheckSystemStartSequencerIdExists(id));
            Assert.False(NetworkComponentTypeHelper.CheckSystemStartSequencerIdExists("NoSuchApp"));
            // The id the effects menu registers under, and the app manager launches it by.
            Assert.Equal("TempestBroadcast.BroadcastEffectsMenu", NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.EffectsMenu));
        }
    }
}
