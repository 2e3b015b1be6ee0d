using System.Diagnostics;
using DanteFacade.ConMon;
using Xunit;

namespace DanteFacade.Tests
{
    public class ConMonTests
    {
        class TestClient : Client
        {
            static TestClient()
            {
                SetTrace(new TraceSource("DanteFacade.Tests"));
            }

            public TestClient(ClientConfig config, DapiEnvironment environment) : base(config, environment) { }

            public override string Name => "test";
            public void AutoConnect(BlankRequest request) => EnableClientAutoConnect(request);
            public ClientSubscription Find(ChannelType channelType, string deviceName) => GetSubscription(channelType, deviceName);
            public ushort Subscriptions => NumSubscriptions;
        }

        [Fact]
        public void ClientAutoConnectsAndFindsNoSubscriptionYet()
        {
            using (var environment = new DapiEnvironment())
            using (var client = new TestClient(new ClientConfig("test") { RequestLimit = 1000 }, environment))
            {
                var runtime = new TestRuntime(environment);
                Assert.Equal(ClientState.NoConnection, client.State);

                var request = new BlankRequest();
                client.AutoConnect(request);
                runtime.Pump();

                Assert.Equal(Result.AUD_SUCCESS, request.Result);
                Assert.Equal(ClientState.Connected, client.State);
                Assert.Equal(0, client.Subscriptions);
                Assert.Equal(DanteFacade.ConMon.RxStatus.None, client.Find(ChannelType.Metering, "amp-1").Status);
            }
        }
    }
}
