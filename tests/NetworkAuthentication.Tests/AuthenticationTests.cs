using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkDatabaseLib;
using Xunit;

namespace NetworkAuthentication.Tests
{
    /// <summary>The server's authentication service at 127.0.0.1, with a client whose callback is the library's own.</summary>
    public sealed class AuthenticationServer : IDisposable
    {
        private readonly ServiceHost m_host = new ServiceHost(typeof(AuthenticationService));
        private readonly DuplexChannelFactory<IAuthenticationService> m_factory;

        public AuthenticationServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string address = "net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/Authentication";
            listener.Stop();
            m_host.AddServiceEndpoint(typeof(IAuthenticationService), new NetTcpBinding(SecurityMode.None), address);
            m_host.Open();
            object callback = Activator.CreateInstance(
                typeof(AuthenticationService).Assembly.GetType("PRIRORA.NetworkAuthentication.AuthenticationServiceCallback"), true);
            m_factory = new DuplexChannelFactory<IAuthenticationService>(new InstanceContext(callback), new NetTcpBinding(SecurityMode.None), address);
            Client = m_factory.CreateChannel();
        }

        public IAuthenticationService Client { get; }

        public void Dispose()
        {
            m_factory.Abort();
            m_host.Abort();
        }
    }

    // The database is the program's singleton and every call comes from 127.0.0.1, so each test uses a kind of its own.
    public class AuthenticationTests : IClassFixture<AuthenticationServer>
    {
        private const string Us = "127.0.0.1";
        private static AuthenticationDatabase Database => AuthenticationDatabase.Instance;
        private readonly IAuthenticationService m_client;

        public AuthenticationTests(AuthenticationServer server)
        {
            m_client = server.Client;
        }

        [Fact]
        public void AClientTheOperatorLetsInGetsAKeyAndItsSlot()
        {
            m_client.Subscribe(Us, "SetupMenu");
            Assert.True(m_client.CheckWeAreKnownAbout(Us, "SetupMenu"));
            Assert.Null(m_client.GetKeyForIpAddress(Us, "SetupMenu"));

            Database.AllowConnection(Us, NetworkComponentType.SetupMenu, 2);

            int? key = m_client.GetKeyForIpAddress(Us, "SetupMenu");
            Assert.NotNull(key);
            Assert.True(m_client.CheckKeyValidity(Us, "SetupMenu", key.Value));
            Assert.False(m_client.CheckKeyValidity(Us, "SetupMenu", key.Value + 1));
            Assert.Equal(2, m_client.GetConnectionIndex(Us, "SetupMenu"));
        }

        [Fact]
        public void APasswordIsNeededFromALetInClientButNotFromAKindThatConnectsAutomatically()
        {
            Database.SetAutoConnectForComponentType(NetworkComponentType.NetworkDisplay);
            Database.Password = "secret";
            try
            {
                m_client.Subscribe(Us, "Overview");
                Database.AllowConnection(Us, NetworkComponentType.Overview, 1);
                Assert.True(m_client.IsPasswordRequired(Us, "Overview"));
                Assert.Null(m_client.GetKeyForIpAddress(Us, "Overview"));
                Assert.Null(m_client.GetKeyForIpAddressWithPassword(Us, "Overview", "wrong"));
                Assert.NotNull(m_client.GetKeyForIpAddressWithPassword(Us, "Overview", "secret"));

                m_client.Subscribe(Us, "NetworkDisplay");
                Assert.False(m_client.IsPasswordRequired(Us, "NetworkDisplay"));
                Assert.NotNull(m_client.GetKeyForIpAddress(Us, "NetworkDisplay"));
            }
            finally
            {
                Database.Password = "";
            }
        }

        [Fact]
        public void AClientStatingAnotherAddressGetsNothingAndIsMarkedUnderItsOwn()
        {
            m_client.Subscribe(Us, "BCV2");
            Database.AllowConnection(Us, NetworkComponentType.BCV2, 3);

            Assert.Null(m_client.GetKeyForIpAddress("10.0.0.9", "BCV2"));
            Assert.False(m_client.CheckWeAreKnownAbout("10.0.0.9", "BCV2"));

            AuthenticatingSubscriberInformation marked = Database.GetAuthenticatingClients()
                .Single(c => c.IpAddress == Us && c.NetworkComponentType == NetworkComponentType.BCV2);
            Assert.True(marked.ConnectionProblem);
            Assert.Equal("10.0.0.9", marked.BadIpAddress);
        }

        [Fact]
        public void TheServerAsksAClientToDisconnectThroughItsCallbackAndForgetsIt()
        {
            var asked = new BlockingCollection<string>();
            NetworkAuthenticationClient.Instance.DisconnectRequested += (s, e) => asked.Add(e.IpAddress);
            m_client.Subscribe(Us, "RemoteAutomation");

            Database.RequestDisconnection(Us, NetworkComponentType.RemoteAutomation.ToString());

            Assert.True(asked.TryTake(out string ipAddress, TimeSpan.FromSeconds(5)));
            Assert.Equal(Us, ipAddress);
            Assert.False(m_client.CheckWeAreKnownAbout(Us, "RemoteAutomation"));
        }

        [Fact]
        public void AClientStatingAnotherAddressWhenSubscribingIsNotAskedWhatIsMeantForThatAddress()
        {
            var asked = new BlockingCollection<string>();
            NetworkAuthenticationClient.Instance.DisconnectRequested += (s, e) => { if (e.IpAddress == "10.0.0.7") asked.Add(e.IpAddress); };
            m_client.Subscribe("10.0.0.7", "Status");
            m_client.SubscribeWithSessionId("10.0.0.7", "DcsEdit", 5);

            Database.RequestDisconnection("10.0.0.7", "Status");
            Database.RequestDisconnection("10.0.0.7", "DcsEdit");

            Assert.False(asked.TryTake(out _, TimeSpan.FromSeconds(2)));
        }
    }
}
