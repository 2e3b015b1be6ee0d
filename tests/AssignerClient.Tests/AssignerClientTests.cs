using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.AssignerInterface;
using PRIRORA.DraneNo;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.DirectData;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using Xunit;

namespace AssignerClient.Tests
{
    /// <summary>The program's side of the client: records what the client hands on.</summary>
    internal class RecordingAssigner : ISupportsAssignerClient
    {
        public readonly BlockingCollection<string> Calls = new BlockingCollection<string>();
        public readonly BlockingCollection<AssignerBatchSend> Batches = new BlockingCollection<AssignerBatchSend>();

        public bool ReassignToService(ServerLocation location)
        {
            Calls.Add("reassign " + location);
            return true;
        }

        public bool WaitForProxyFunctionsToConnect(ServerLocation location, int timeout) => true;

        public void ClearAllProxyFuncControlHandles(ServerLocation location) => Calls.Add("clear " + location);

        public void HandleBatchDisplay(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch) => Batches.Add(batch);

        public void InjectProxyAllDisplayMessage(ServerLocation serverLocation, int functionHandle, MsgEventArgs m) =>
            Calls.Add("all " + functionHandle + " " + m.Message);

        public void InjectProxyDisplayMessage(ServerLocation serverLocation, int functionHandle, MsgEventArgs m) =>
            Calls.Add("display " + functionHandle + " " + m.Message);
    }

    /// <summary>An assigner service that gives client id 7 and echoes each input batch back as a display batch.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class EchoingAssignerService : KeepAliveService, IAssignerService
    {
        public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();
        public readonly BlockingCollection<AssignerBatchElem> Inputs = new BlockingCollection<AssignerBatchElem>();
        private IAssignerServiceCallback m_callback;

        public int AssignerServiceVersion() => 5;

        public void SendMessage(string mess)
        {
        }

        public ServerSubscriptionReplyArgs UpdateSubscription(ClientSubscriptionRequestArgs clientArgs)
        {
            Requests.Add(clientArgs.Command + " " + clientArgs.ClientDetails.EndpointNetworkComponentType);
            if (clientArgs.Command != ServerConnectionCommand.Connect)
            {
                return new ServerSubscriptionReplyArgs { ServerStatus = ServerConnectionStatus.Disconnected };
            }
            m_callback = OperationContext.Current.GetCallbackChannel<IAssignerServiceCallback>();
            return new ServerSubscriptionReplyArgs { ClientId = 7, ServerStatus = ServerConnectionStatus.ConnectedSuccessfully };
        }

        public int CreateProxyControl(int clientInstanceId, int functionHandle, FunctionId functionId) => -1;

        public void BatchInput(int clientInstanceId, AssignerBatchSend batch)
        {
            foreach (AssignerBatchElem elem in batch.Batch)
            {
                Requests.Add("input from " + clientInstanceId);
                Inputs.Add(elem);
            }
            m_callback.ReturnBatch(1, ServerLocation.Remote, new AssignerBatchSend(new List<AssignerBatchElem>
            {
                new ReturnProxyDisplayBatchElem(5, BoolValueEventArgs.True)
            }));
        }

        public long GetServerTicks(long clientTicks) => clientTicks;

        public void TellSeverWereAlive(int clientInstanceId)
        {
        }
    }

    public class AssignerClientTests
    {
        private static readonly TimeSpan s_wait = TimeSpan.FromSeconds(15);

        private static T Next<T>(BlockingCollection<T> items, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            Assert.True(items.TryTake(out T item, s_wait), "nothing came in time at line " + line);
            return item;
        }

        [Fact]
        public void SubscribesSendsItsBatchedInputAndHandsOnWhatTheServiceReturns()
        {
            var service = new EchoingAssignerService();
            var host = new SingletonManagedService<IAssignerService>(service, new Binding[] { DefaultBindings.MakeLargeMessageTcpBinding() });
            host.OpenService();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47776, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var server = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                server.StartDiscovering(NetworkComponentType.AudioServer);
                server.MakeDiscoverable();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.ControlSurface);

                var assigner = new RecordingAssigner();
                var client = new PRIRORA.DraneNo.AssignerClient(ServerLocation.Remote, assigner, ComponentType.Main, new HostNetworkInfo(),
                    NetworkComponentType.AudioServer, false);

                // Once subscribed, the client has the program reassign its controls to the service.
                Assert.Equal("Connect AudioServer", Next(service.Requests));
                Assert.Equal("reassign Remote", Next(assigner.Calls));
                Assert.True(client.ConnectedAndSubscribed());

                client.CreateProxyControlBatch(5, new FunctionId("Gain"));
                client.SendProxyInputBatch(3, BoolValueEventArgs.True);

                // Both go out under the client id the service gave, in the order they were made.
                Assert.Equal("input from 7", Next(service.Requests));
                Assert.Equal("input from 7", Next(service.Requests));
                var create = Assert.IsType<CreateProxyControlBatchElem>(Next(service.Inputs));
                Assert.Equal(5, create.FunctionHandle);
                Assert.Equal("Gain", create.FunctionId.Name);
                var input = Assert.IsType<SendProxyInputBatchElem>(Next(service.Inputs));
                Assert.Equal(3, input.ControlHandle);
                Assert.True(((BoolValueEventArgs)input.Value).BoolValue);

                var display = Assert.IsType<ReturnProxyDisplayBatchElem>(Next(assigner.Batches).Batch.Single());
                Assert.Equal(5, display.FunctionHandle);

                // When the endpoint goes, the client tells the service before it disconnects. (Under Mono the duplex
                // channel then takes its close timeout to close, so what follows the disconnect is not waited for.)
                NetworkConnectionManager.Instance.SetNoMachineMachineForComponentType(NetworkComponentType.AudioServer);
                Assert.StartsWith("Ping", Next(service.Requests));
                NetworkConnectionManager.Instance.ClearMachineIpAddressForComponentType(NetworkComponentType.AudioServer);
            }
            host.Dispose();
        }

        [Fact]
        public void CallbackHandsDisplayMessagesAndDirectDataOnToWhoeverTakesThem()
        {
            var assigner = new RecordingAssigner();
            // Nothing provides this kind here, so the client stays unconnected.
            var client = new PRIRORA.DraneNo.AssignerClient(ServerLocation.Local, assigner, ComponentType.Main, new HostNetworkInfo(),
                NetworkComponentType.BroadcastControlSurface, false);
            var handler = new AssignerServiceCallbackHandler(assigner, client);

            handler.ReturnProxyDisplayMessage(1, ServerLocation.Local, 9, new MsgEventArgs("hello"));
            Assert.Equal("display 9 hello", Next(assigner.Calls));
            handler.ReturnProxyAllDisplayMessage(1, ServerLocation.Local, 9, new MsgEventArgs("all"));
            Assert.Equal("all 9 all", Next(assigner.Calls));

            // One handler a kind of data: a second for the same kind is refused, and other kinds are dropped.
            var taken = new List<DirectDataEventArgs>();
            handler.RegisterDirectDataHandler((DirectDataType)1, taken.Add);
            Assert.Throws<InvalidOperationException>(() => handler.RegisterDirectDataHandler((DirectDataType)1, e => { }));
            var data = new DirectDataEventArgs();
            handler.ReturnDirectData((DirectDataType)2, new DirectDataEventArgs());
            handler.ReturnDirectData((DirectDataType)1, data);
            Assert.Same(data, Assert.Single(taken));
        }
    }
}
