using System.Linq;
using DanteApi;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Routing;
using Xunit;
using static PRIRORA.DanteDotNet.Tests.NoAdapterConfiguration;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;
using TxChannel = PRIRORA.DanteDotNet.Routing.TxChannel;

namespace PRIRORA.DanteDotNet.Tests
{
    public class RoutingTests
    {
        static RoutingDevice Open(SimDevice sim)
        {
            DanteNetwork.Add(sim);
            RoutingDevice device = DanteAPI.Devices.OpenRemoteDevice(sim.Name);
            Assert.True(Until(() => device.State == DeviceState.Active
                && device.DeviceTxChannels.AllChannels.Length == sim.Tx.Count
                && device.DeviceRxChannels.AllChannels.Length == sim.Rx.Count));
            return device;
        }

        [Fact]
        public void SubscriptionIsMadeFoundAndRemoved()
        {
            Install();
            var txSim = new SimDevice { Name = "tx-1", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x31 } };
            txSim.AddTxChannel("Out 1");
            txSim.AddTxChannel("Out 2").Labels.Add("Vocal");
            var rxSim = new SimDevice { Name = "rx-1", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x32 } };
            rxSim.AddRxChannel("In 1");
            RoutingDevice tx = Open(txSim);
            RoutingDevice rx = Open(rxSim);

            TxChannel vocal = tx.DeviceTxChannels.GetChannelByNameOrLabel("Vocal");
            Assert.Equal("Out 2", vocal.Name);
            RxChannel input = rx.DeviceRxChannels.GetChannelByName("In 1");
            Assert.False(input.IsSubscribedTo(vocal));

            // Subscribed by label, the channel is found under its name too.
            rx.SetSubscription(input, new DanteSubscription("tx-1", "Vocal"));
            Assert.True(Until(() => input.SubscriptionName == "Vocal@tx-1"));
            Assert.True(input.IsSubscribedTo(vocal));
            Assert.False(input.IsSubscribedTo(tx.DeviceTxChannels.GetChannelByName("Out 1")));
            Assert.Same(rx, input.HostDevice);

            rx.SetSubscription(input, DanteSubscription.Blank);
            Assert.True(Until(() => input.SubscriptionName == null));
            Assert.False(input.IsSubscribedTo(vocal));
            Assert.Null(rxSim.Rx[0].SubscribedChannel);
        }

        [Fact]
        public void ReceiveChannelIsRenamedAndGetsItsNameBack()
        {
            Install();
            var sim = new SimDevice { Name = "rx-2", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x33 } };
            sim.AddRxChannel("In 1");
            RoutingDevice rx = Open(sim);
            RxChannel input = rx.DeviceRxChannels.GetChannelByName("In 1");

            Assert.True(input.RequestSetName(new DanteFacade.Routing.ApplyStringRequest("Vox In")));
            Assert.True(Until(() => input.Name == "Vox In"));
            Assert.True(input.RequestRemoveName(new DanteFacade.BlankRequest()));
            Assert.True(Until(() => input.Name == "In 1"));
        }
    }
}
