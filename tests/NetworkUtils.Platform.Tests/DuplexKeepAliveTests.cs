using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;
using Xunit;

namespace NetworkUtils.Platform.Tests
{
    /// <summary>A duplex service as the assigner service is one: its contract an IDuplexKeepAlive, its callback an IKeepAlive.</summary>
    public interface IPingCallback : IKeepAlive
    {
    }

    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IPingCallback))]
    public interface IPingService : IDuplexKeepAlive
    {
        [OperationContract]
        void Subscribe();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class PingService : KeepAliveService, IPingService
    {
        public void Subscribe() => OperationContext.Current.GetCallbackChannel<IPingCallback>().OneWayKeepAlive("keep alive");
    }

    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class PingCallback : IPingCallback
    {
        public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();

        public void OneWayKeepAlive(string message) => Messages.Add(message);
    }

    public class DuplexKeepAliveTests
    {
        [Fact]
        public void AServiceKeepsItsDuplexClientAliveThroughTheClientsCallback()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var address = new Uri($"net.tcp://127.0.0.1:{port}/Ping");
            var host = new ServiceHost(typeof(PingService), address);
            host.AddServiceEndpoint(typeof(IPingService), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            try
            {
                var callback = new PingCallback();
                var factory = new DuplexChannelFactory<IPingService>(new InstanceContext(callback), new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
                factory.CreateChannel().Subscribe();
                Assert.True(callback.Messages.TryTake(out string message, TimeSpan.FromSeconds(15)), "no keep-alive came");
                Assert.Equal("keep alive", message);
                factory.Abort();
            }
            finally
            {
                host.Abort();
            }
        }
    }
}
