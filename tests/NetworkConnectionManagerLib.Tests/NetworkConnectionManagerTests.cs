using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace NetworkConnectionManagerLib.Tests
{
    [ServiceContract]
    public interface IEcho
    {
        [OperationContract]
        string Echo(string text);
    }

    public class Echo : IEcho
    {
        string IEcho.Echo(string text) => text;
    }

    /// <summary>
    /// Programs on this machine (127.0.0.1), each a network database that answers discovery as one kind of
    /// component with this process's IEcho service; and the network database of the program under test.
    /// </summary>
    public sealed class Network : IDisposable
    {
        private static readonly ManagedService s_service = OpenService();
        private readonly List<NetworkDatabase> m_databases = new List<NetworkDatabase>();
        private readonly int m_port;

        public Network(int port)
        {
            m_port = port;
        }

        private static ManagedService OpenService()
        {
            var service = new SingletonManagedService<IEcho>(new Echo(), new Binding[] { new NetTcpBinding(SecurityMode.None) });
            service.OpenService();
            return service;
        }

        private NetworkDatabase NewDatabase(string networkGroup, MachineRank machineRank, int networkIndex)
        {
            var settings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = m_port, ReplyWait = TimeSpan.FromSeconds(1) };
            var database = new NetworkDatabase(settings, new NetworkGroupManager(networkGroup, machineRank, networkIndex, false));
            m_databases.Add(database);
            return database;
        }

        public void AddProgram(NetworkComponentType componentType, string networkGroup, MachineRank machineRank, int networkIndex)
        {
            NetworkDatabase database = NewDatabase(networkGroup, machineRank, networkIndex);
            database.StartDiscovering(componentType);
            database.MakeDiscoverable();
        }

        /// <summary>The connection manager of a program in that group, once it has discovered the others.</summary>
        public NetworkConnectionManager Discover(string networkGroup)
        {
            NetworkDatabase database = NewDatabase(networkGroup, MachineRank.Slave, 5);
            var passed = new ManualResetEventSlim();
            database.DiscoveryComplete += (sender, e) => passed.Set();
            database.StartDiscovering(NetworkComponentType.SetupMenu);
            Assert.True(passed.Wait(TimeSpan.FromSeconds(10)));
            return new NetworkConnectionManager(database, new NetworkGroupManager(networkGroup, MachineRank.Slave, 5, false));
        }

        public void Dispose()
        {
            m_databases.ForEach(database => database.Dispose());
        }
    }

    public class ResolveRulesTests
    {
        private static readonly string Echo = typeof(IEcho).ToString();
        private static readonly string[] Tcp = { Uri.UriSchemeNetTcp };

        [Fact]
        public void AMachineSetForAComponentTypeIsTheOnlyOneUsed()
        {
            using (var network = new Network(47712))
            {
                network.AddProgram(NetworkComponentType.AudioServer, "Studio1", MachineRank.Master, 1);
                NetworkConnectionManager manager = network.Discover("Studio1");

                Assert.NotNull(manager.ResolveEndpoint(NetworkComponentType.AudioServer, Echo, Tcp));
                manager.SetMachineIpAddressForComponentType(NetworkComponentType.AudioServer, "127.0.0.1");
                Assert.NotNull(manager.ResolveEndpoint(NetworkComponentType.AudioServer, Echo, Tcp));
                manager.SetMachineIpAddressForComponentType(NetworkComponentType.AudioServer, "192.0.2.1");
                Assert.Null(manager.ResolveEndpoint(NetworkComponentType.AudioServer, Echo, Tcp));
                manager.SetNoMachineMachineForComponentType(NetworkComponentType.AudioServer);
                Assert.Null(manager.ResolveEndpoint(NetworkComponentType.AudioServer, Echo, Tcp));

                manager.SetServiceToIgnoreEndpointMasterOrMachine(NetworkComponentType.AudioServer, Echo);
                Assert.NotNull(manager.ResolveEndpoint(NetworkComponentType.AudioServer, Echo, Tcp));
            }
        }

        [Fact]
        public void AComponentTypeWithAnEndpointMasterIsTakenFromTheMastersMachineOnly()
        {
            using (var network = new Network(47714))
            {
                network.AddProgram(NetworkComponentType.IO, "Studio1", MachineRank.Master, 1);
                network.AddProgram(NetworkComponentType.Router, "Studio1", MachineRank.Master, 1);
                NetworkConnectionManager manager = network.Discover("Studio1");

                manager.SetEndpointMaster(NetworkComponentType.IO, NetworkComponentType.Router);
                Assert.NotNull(manager.ResolveEndpoint(NetworkComponentType.IO, Echo, Tcp));
                manager.SetEndpointMaster(NetworkComponentType.IO, NetworkComponentType.DcsEdit);
                Assert.Null(manager.ResolveEndpoint(NetworkComponentType.IO, Echo, Tcp));
                // The master's own machine rule decides where the master is.
                manager.SetEndpointMaster(NetworkComponentType.IO, NetworkComponentType.Router);
                manager.SetNoMachineMachineForComponentType(NetworkComponentType.Router);
                Assert.Null(manager.ResolveEndpoint(NetworkComponentType.IO, Echo, Tcp));
            }
        }

        [Fact]
        public void AComponentTypeResolvedInTheNetworkGroupNeedsTheGroupAndOneOfTheRanks()
        {
            using (var network = new Network(47716))
            {
                network.AddProgram(NetworkComponentType.AudioServer, "Studio1", MachineRank.Master, 1);
                NetworkConnectionManager manager = network.Discover("Studio1");
                NetworkConnectionManager otherGroup = network.Discover("Studio2");

                manager.SetResolveComponentUsingNetworkGroup(NetworkComponentType.AudioServer, new[] { MachineRank.DataServer, MachineRank.Primary });
                otherGroup.SetResolveComponentUsingNetworkGroup(NetworkComponentType.AudioServer, MachineRank.Master);
                Assert.NotNull(manager.ResolveEndpoint(NetworkComponentType.AudioServer, Echo, Tcp));
                Assert.Null(otherGroup.ResolveEndpoint(NetworkComponentType.AudioServer, Echo, Tcp));
                manager.SetResolveComponentUsingNetworkGroup(NetworkComponentType.AudioServer, MachineRank.MasterBackup);
                Assert.Null(manager.ResolveEndpoint(NetworkComponentType.AudioServer, Echo, Tcp));
            }
        }
    }

    public class SurfaceIdTests
    {
        [Fact]
        public void TheSurfaceIdIsTheConnectionIndexOrTheNetworkIndexOfTheSurfaceIdMastersMachine()
        {
            using (var network = new Network(47718))
            {
                network.AddProgram(NetworkComponentType.Router, "Studio1", MachineRank.Master, 3);
                NetworkConnectionManager manager = network.Discover("Studio1");
                int changes = 0;
                var called = new List<SurfaceId?>();
                manager.SurfaceIdChanged += (sender, e) => changes++;

                Assert.Null(manager.GetSurfaceIdCallback((state, surfaceId) => called.Add(surfaceId), this));
                manager.SetConnectionIndex(2);
                manager.SetConnectivityMode(ConnectivityMode.Online);
                Assert.Equal(new SurfaceId(ConnectivityMode.Online, 2), manager.GetSurfaceId());
                manager.ClearSurfaceId();
                Assert.Null(manager.GetSurfaceId());
                manager.SetSurfaceIdMaster(NetworkComponentType.Router);
                Assert.Equal(new SurfaceId(ConnectivityMode.Online, 3), manager.GetSurfaceId());

                Assert.Equal(4, changes);
                Assert.Equal(new SurfaceId?[] { new SurfaceId(ConnectivityMode.Internal, 2), new SurfaceId(ConnectivityMode.Online, 2), null,
                    new SurfaceId(ConnectivityMode.Online, 3) }, called);
            }
        }
    }
}
