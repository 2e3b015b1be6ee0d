using System.Linq;
using DanteApi;
using PRIRORA.DanteDotNet.Routing;
using Xunit;
using static PRIRORA.DanteDotNet.Diagnostics.Tests.DanteConsole;

namespace PRIRORA.DanteDotNet.Diagnostics.Tests
{
    public class CommandTests
    {
        [Fact]
        public void BrowsingDevicesListsTheDevicesThatMatchTheName()
        {
            DanteNetwork.Add(new SimDevice { Name = "Stagebox-7", DefaultName = "Stagebox-7", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x71 } });
            DanteNetwork.Add(new SimDevice { Name = "Mixer-8", DefaultName = "Mixer-8", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x72 } });
            string all = null;
            Assert.True(Until(() => (all = Type("DANTE Browsing Devices\n")).Contains("Mixer-8")), all);

            string output = Type("DANTE Browsing Devices stagebox\n");
            Assert.Contains("Number of devices: 1", output);
            Assert.Contains("Stagebox-7", output);
            Assert.DoesNotContain("Mixer-8", output);
        }

        [Fact]
        public void ConmonManagerWithNoArgumentsPrintsTheManagerStatus()
        {
            Assert.Contains("Dante ConMon Manager (CMM)", Type("DANTE Conmon MANager\n"));
        }

        [Fact]
        public void RoutingSubscribeSetsAndClearsTheReceiveChannel()
        {
            var tx = new SimDevice { Name = "tx-9", DefaultName = "tx-9", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x91 } };
            tx.AddTxChannel("Out 1");
            tx.AddTxChannel("Out 2");
            var rx = new SimDevice { Name = "rx-9", DefaultName = "rx-9", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x92 } };
            rx.AddRxChannel("In 1");
            DanteNetwork.Add(tx);
            DanteNetwork.Add(rx);

            Assert.Contains("Requested In 1@rx-9 <- Out 2@tx-9", Type("DANTE Routing SUBscribe rx-9 0 tx-9 1\n"));
            Assert.True(Until(() => rx.Rx[0].SubscribedChannel == "Out 2"));

            Assert.Contains("Requested In 1@rx-9 <- NULL", Type("DANTE Routing SUBscribe rx-9 0\n"));
            Assert.True(Until(() => rx.Rx[0].SubscribedChannel == null));
        }
    
        [Fact]
        public void RangeSubscribeRepeatsTransmitChannelsOnlyWhenAsked()
        {
            var tx = new SimDevice { Name = "tx-10", DefaultName = "tx-10", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0xa1 } };
            tx.AddTxChannel("Out 1");
            var rx = new SimDevice { Name = "rx-10", DefaultName = "rx-10", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0xa2 } };
            rx.AddRxChannel("In 1");
            rx.AddRxChannel("In 2");
            DanteNetwork.Add(tx);
            DanteNetwork.Add(rx);

            Assert.Contains("range lengths do not match", Type("DANTE Routing RANGESUBscribe rx-10 -d tx-10\n"));
            Assert.Null(rx.Rx[1].SubscribedChannel);

            Type("DANTE Routing RANGESUBscribe rx-10 -d tx-10 -r\n");
            Assert.True(Until(() => rx.Rx[0].SubscribedChannel == "Out 1" && rx.Rx[1].SubscribedChannel == "Out 1"));
        }
    }
}
