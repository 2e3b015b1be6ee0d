using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils.Platform;
using Xunit;

namespace NetworkConnectedClientManagerLib.Tests
{
    [ServiceContract]
    public interface IEcho : IKeepAlive
    {
        [OperationContract]
        string Echo(string text);
    }

    public class Echo : KeepAliveService, IEcho
    {
        string IEcho.Echo(string text) => "echo: " + text;
    }

    public class ConnectedManagedClientTests
    {
        private static NetworkDatabase NewDatabase(NetworkComponentType componentType)
        {
            var settings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47722, ReplyWait = TimeSpan.FromSeconds(1) };
            var database = new NetworkDatabase(settings, new NetworkGroupManager("Studio1", MachineRank.Master, 1, false));
            database.StartDiscovering(componentType);
            return database;
        }

        [Fact]
        public void ConnectsToTheServiceTheConnectionManagerResolvesAndFollowsItsRules()
        {
            var service = new SingletonManagedService<IEcho>(new Echo(), new Binding[] { new NetTcpBinding(SecurityMode.None) });
            service.OpenService();
            using (NetworkDatabase audioServer = NewDatabase(NetworkComponentType.AudioServer))
            {
                audioServer.MakeDiscoverable();
                using (NetworkDatabase database = NewDatabase(NetworkComponentType.SetupMenu))
                {
                    var discovered = new ManualResetEventSlim();
                    database.DiscoveryComplete += (sender, e) => discovered.Set();
                    Assert.True(discovered.Wait(TimeSpan.FromSeconds(10)));
                    var manager = new NetworkConnectionManager(database, new NetworkGroupManager("Studio1", MachineRank.Slave, 2, false));
                    var client = new ConnectedSimplexManagedClient<IEcho>(manager, NetworkComponentType.AudioServer, typeof(IEcho).ToString(), false,
                        new NetTcpBinding(SecurityMode.None));
                    var events = new List<string>();
                    var disconnected = new ManualResetEventSlim();
                    var reconnected = new ManualResetEventSlim();
                    client.PrepareForDisconnect += (sender, e) => events.Add("prepare");
                    client.ConnectionStateHasChanged += (sender, e) =>
                    {
                        events.Add(e.ToString());
                        (e.Connected ? reconnected : disconnected).Set();
                    };

                    // Not asynchronous: the first attempt is made before StartConnecting returns.
                    client.StartConnecting();
                    Assert.True(client.Connected());
                    reconnected.Reset();
                    Assert.Equal("echo: hello", new ManagedClientServiceAccessor<IEcho>(client).AccessService(echo => echo.Echo("hello")));

                    manager.SetNoMachineMachineForComponentType(NetworkComponentType.AudioServer);
                    Assert.True(disconnected.Wait(TimeSpan.FromSeconds(10)));
                    Assert.False(client.Connected());
                    Assert.Null(new ManagedClientServiceAccessor<IEcho>(client).AccessService(echo => echo.Echo("hello")));
                    Assert.Equal(new[] { "Connected", "prepare", "Disconnected" }, events);

                    // Under Mono the service closes the session the client left at its next receive (each waits 50 ms first),
                    // and its listener drops a connection it accepts while a session closes: that client's Open then waits
                    // for an answer with no timeout. The rule is cleared once that session has closed.
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    manager.ClearMachineIpAddressForComponentType(NetworkComponentType.AudioServer);
                    Assert.True(reconnected.Wait(TimeSpan.FromSeconds(10)));
                    Assert.True(client.Connected());
                    client.StopConnecting();
                }
            }
            service.Dispose();
        }
    }
}
