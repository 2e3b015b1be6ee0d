using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using PRIRORA.AssignerInterface;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.ServiceModel;
using Xunit;

namespace PRIRORA.AssignerService.Tests
{
    /// <summary>A display type from a part above NetworkTypes, which reaches the model only as an extra subtype.</summary>
    [ProtoContract]
    public class ExtraValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        public string Text { get; set; }
    }

    /// <summary>The assigner behind the service: answers proxy controls with a value for the function.</summary>
    public class TestAssigner : ISupportsAssignerService
    {
        public readonly ConcurrentDictionary<int, AssignerServiceSubscriberInfo> Subscribers = new ConcurrentDictionary<int, AssignerServiceSubscriberInfo>();
        public readonly List<int> ProxyRequests = new List<int>();
        public AssignerService Service;

        public void AddSubscriberInstance(AssignerServiceSubscriberInfo info) => Subscribers[info.ClientInstanceId] = info;
        public void RemoveSubscriberInstance(int clientInstanceId) => Subscribers.TryRemove(clientInstanceId, out _);

        public int CreateProxyControl(int clientInstanceId, int functionHandle, FunctionId functionId)
        {
            ProxyRequests.Add(clientInstanceId);
            ValueEventArgs value = new RealValueEventArgs(0.5);
            Service.BatchSpecificReturnProxyDisplay(Subscribers[clientInstanceId], functionHandle, ref value);
            return 42;
        }

        public void ExpireProxyControl(int clientInstanceId, int controlHandle, int functionHandle, FunctionId functionId) { }
        public void HandleBatchInput(int clientInstanceId, AssignerBatchSend batch) { }
        public void MakeAssignmentForClient(int clientInstanceId, ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation) { }
        public void SendStatusMessage(MsgEventArgs message) { }
    }

    public class Callback : IAssignerServiceCallback
    {
        public readonly BlockingCollection<ReturnProxyDisplayBatchElem> Displays = new BlockingCollection<ReturnProxyDisplayBatchElem>();
        public int AssignerServiceCallbackVersion() => 2;
        public void ReturnMessage(string mess) { }
        public void ReturnProxyDisplayMessage(int serverInstanceId, ServerLocation location, int functionHandle, MsgEventArgs e) { }
        public void ReturnProxyAllDisplayMessage(int serverInstanceId, ServerLocation location, int functionHandle, MsgEventArgs e) { }
        public void ReturnBatch(int serverInstanceId, ServerLocation location, AssignerBatchSend batch)
        {
            foreach (var elem in batch.Batch.OfType<ReturnProxyDisplayBatchElem>())
                Displays.Add(elem);
        }
        public void PleaseResynchronise(int serverInstanceId, ServerLocation location) { }
        public void OneWayKeepAlive(string message) { }
    }

    /// <summary>
    /// One assigner service with a TCP endpoint on 127.0.0.1, and one client session to it (Mono's
    /// net.tcp channels are not reliably reopened one after another).
    /// </summary>
    public class ServiceFixture : System.IDisposable
    {
        public readonly TestAssigner Assigner = new TestAssigner();
        public readonly Callback Callback = new Callback();
        public readonly IAssignerService Client;

        public ServiceFixture()
        {
            Singleton<ProtoBufTypeModelUtils>.Instance.AddExtraSubType(typeof(ValueEventArgs), typeof(ExtraValueEventArgs));
            var manager = new AssignerServiceManager(Assigner, ComponentType.Main, createTcpEndpoint: true);
            Assigner.Service = manager.Service;
            manager.Open();
            var address = NetworkServiceManager.Instance.Services.SelectMany(s => s.BaseAddresses).Single(a => a.StartsWith("net.tcp://127.0.0.1:"));
            var factory = new DuplexChannelFactory<IAssignerService>(new InstanceContext(Callback), DefaultBindings.MakeLargeMessageTcpBinding(), address);
            factory.Endpoint.EndpointBehaviors.Add(new ProtoEndpointBehavior());
            Client = factory.CreateChannel();
        }

        public void Dispose() => ((ICommunicationObject)Client).Abort();
    }

    public class AssignerServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture fixture;
        private readonly IAssignerService client;

        public AssignerServiceTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            client = fixture.Client;
        }

        private ServerSubscriptionReplyArgs Send(ServerConnectionCommand command, int instanceId = 0) =>
            client.UpdateSubscription(new ClientSubscriptionRequestArgs
            {
                Command = command,
                ClientDetails = new EndpointConnectionData(ComponentType.OnAir, "desk") { InstanceId = instanceId, Index = 1, ConnectivityMode = "Internal" },
            });

        [Fact]
        public void ClientRegistersAndGetsFunctionValues()
        {
            var reply = Send(ServerConnectionCommand.Connect);
            Assert.Equal(ServerConnectionStatus.ConnectedSuccessfully, reply.ServerStatus);
            Assert.Equal(42, client.CreateProxyControl(reply.ClientId, 5, new FunctionId("Gain")));
            ReturnProxyDisplayBatchElem elem;
            do
                Assert.True(fixture.Callback.Displays.TryTake(out elem, 5000));
            while (elem.FunctionHandle != 5);
            Assert.Equal(0.5, Assert.IsType<RealValueEventArgs>(elem.Display).RealValue);
        }

        [Fact]
        public void CallsFromAnUnknownClientAreRefused()
        {
            var reply = Send(ServerConnectionCommand.Connect);
            Assert.Equal(-1, client.CreateProxyControl(reply.ClientId + 1, 5, new FunctionId("Gain")));
            Assert.DoesNotContain(reply.ClientId + 1, fixture.Assigner.ProxyRequests);
        }

        [Fact]
        public void DisconnectRemovesTheSubscriber()
        {
            var id = Send(ServerConnectionCommand.Connect).ClientId;
            var reply = Send(ServerConnectionCommand.Disconnect, id);
            Assert.Equal(ServerConnectionStatus.Disconnected, reply.ServerStatus);
            Assert.Equal(-1, reply.ClientId);
            Assert.False(fixture.Assigner.Subscribers.ContainsKey(id));
            Assert.Equal(-1, client.CreateProxyControl(id, 5, new FunctionId("Gain")));
        }

        [Fact]
        public void DisplaySequenceNumbersWrapToZero()
        {
            var subscriber = fixture.Assigner.Subscribers[Send(ServerConnectionCommand.Connect).ClientId];
            var numbers = Enumerable.Range(0, 102).Select(_ =>
            {
                ValueEventArgs value = new RealValueEventArgs(1);
                fixture.Assigner.Service.BatchSpecificReturnProxyDisplay(subscriber, 6, ref value);
                return value.SequenceNo;
            }).ToList();
            Assert.Equal(int.MaxValue, numbers[99]);
            Assert.Equal(new[] { 0, 1 }, numbers.Skip(100));
        }

        [Fact]
        public void ExtraDisplayTypesGoThroughProtobuf()
        {
            var sent = new AssignerBatchSend(new List<AssignerBatchElem> { new ReturnProxyDisplayBatchElem(5, new ExtraValueEventArgs { Text = "On air" }) });
            var got = (AssignerBatchSend)RuntimeTypeModel.Default.DeepClone(sent);
            var elem = Assert.IsType<ReturnProxyDisplayBatchElem>(Assert.Single(got.Batch));
            Assert.Equal("On air", Assert.IsType<ExtraValueEventArgs>(elem.Display).Text);
        }
    }
}
