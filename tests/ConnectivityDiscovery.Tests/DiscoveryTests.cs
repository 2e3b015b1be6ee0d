using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ConnectivityDiscovery.Tests
{
    /// <summary>
    /// A server on 127.0.0.1 as the front panel finds it: a managed interface answering discovery, whose server name
    /// service reports protocol 7.0.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly NetworkDatabase m_server;
        private readonly SingletonManagedService<IServerNameService> m_nameService;

        public ServerFixture()
        {
            m_nameService = new SingletonManagedService<IServerNameService>(
                new ServerNameService(ApplicationClassCode.SimController, 0) { CurrentVersionString = "Control Software: 7.1" },
                new Binding[] { new NetTcpBinding(SecurityMode.None) });
            m_nameService.OpenService();
            var settings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47738, ReplyWait = TimeSpan.FromSeconds(1) };
            m_server = new NetworkDatabase(settings, new NetworkGroupManager("Server", MachineRank.Master, 1, false));
            m_server.StartDiscovering(NetworkComponentType.ManagedInterface);
            m_server.MakeDiscoverable();
        }

        public string LocalInformationEndpoint => m_server.LocalInformationEndpoint;

        public void Dispose()
        {
            m_server.Dispose();
            m_nameService.Dispose();
        }
    }

    public class DiscoveryTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture m_server;
        private readonly object m_lock = new object();
        private List<ServerConnectionData> m_latest = new List<ServerConnectionData>();

        public DiscoveryTests(ServerFixture server)
        {
            m_server = server;
            PRIRORA.ConnectivityDiscoveryLib.ConnectivityDiscovery.Instance.ConnectionsChanged += (sender, e) =>
            {
                lock (m_lock)
                {
                    m_latest = e.ConnectionList.OfType<ServerConnectionData>().ToList();
                    Monitor.PulseAll(m_lock);
                }
            };
        }

        private ServerConnectionData WaitFor(Func<ServerConnectionData, bool> match)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            lock (m_lock)
            {
                ServerConnectionData found;
                while ((found = m_latest.FirstOrDefault(match)) == null && DateTime.UtcNow < end)
                {
                    Monitor.Wait(m_lock, 200);
                }
                return found;
            }
        }

        /// <summary>A discovery pass that probes the server directly.</summary>
        private ServerConnectionData Discover()
        {
            NetworkDatabase.Instance.InformLocalEndpoints(new List<string> { m_server.LocalInformationEndpoint });
            return WaitFor(c => c.EndpointNetworkComponentType == "ManagedInterface" && c.ConnectionProtocolMajorVer == 7);
        }

        [Fact]
        public void DiscoveredServerIsAddedWithTheDetailsItsNameServiceGives()
        {
            ServerConnectionData server = Discover();

            Assert.NotNull(server);
            Assert.Equal("127.0.0.1", server.EndPointIpAddress);
            Assert.Equal(Environment.MachineName, server.EndpointUserName);
            Assert.Equal("Control Software: 7.1", server.ControlSoftwareVersion);
            Assert.Equal(ServerDiscoveryStatus.Discovered, server.DiscoveryStatus);
            Assert.NotEqual(ServerConnectionStatus.VersionMismatch, server.ServerStatus);
        }

        [Fact]
        public void AuthenticationWithTheServerUpdatesItsStatusAndIndex()
        {
            Assert.NotNull(Discover());

            NetworkAuthenticationClient.Instance.Authenticate(new LettingInService(), "127.0.0.1", NetworkComponentType.ManagedInterface,
                "127.0.0.1", NetworkComponentType.Pathfinder);

            ServerConnectionData server = WaitFor(c => c.EndPointIpAddress == "127.0.0.1" && c.ServerStatus == ServerConnectionStatus.LocalAuthenticated);
            Assert.NotNull(server);
            Assert.Equal(3, server.Index);
        }

        /// <summary>A server's authentication service that needs no password and lets this client in on index 3.</summary>
        private class LettingInService : IAuthenticationService
        {
            public void OneWayKeepAlive(string message) { }
            public int AuthenticationVersion() => AuthenticationService.CurrentVersion;
            public void Subscribe(string ipAddress, string componentType) { }
            public void SubscribeWithSessionId(string ipAddress, string componentType, int sessionId) { }
            public void Unsubscribe(string ipAddress, string componentType) { }
            public bool CheckKeyValidity(string ipAddress, string componentType, int key) => key == 42;
            public bool IsPasswordRequired(string ipAddress, string componentType) => false;
            public int? GetKeyForIpAddress(string ipAddress, string componentType) => 42;
            public int? GetKeyForIpAddressWithPassword(string ipAddress, string componentType, string password) => null;
            public bool CheckPasswordValidity(string ipAddress, string componentType, string password) => false;
            public bool AreRemoteConnectionsAllowed(string ipAddress, string componentType) => true;
            public int? GetConnectionIndex(string ipAddress, string componentType) => 3;
            public bool CheckWeAreKnownAbout(string ipAddress, string componentType) => true;
        }
    }
}
