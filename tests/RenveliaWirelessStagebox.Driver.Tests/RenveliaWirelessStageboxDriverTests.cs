using System.Linq;
using System.Net;
using System.Net.Sockets;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.RenveliaWirelessStagebox.Driver.Parameters;
using Xunit;
using static RenveliaWirelessStagebox.Driver.Tests.Receiver;

namespace RenveliaWirelessStagebox.Driver.Tests
{
    public class RenveliaWirelessStageboxDriverTests
    {
        // An AD4D found on the network gets the AD4D driver, two inputs; with no remote control licence, its
        // control connection is refused: online, its address set to where the receiver listens (127.0.0.1, on
        // the port the driver names), it never connects.
        [Fact]
        public void FoundReceiverGetsItsDriver_AndUnlicensedItsControlConnectionIsRefused()
        {
            var receiver = new TcpListener(IPAddress.Loopback, 2202);
            receiver.Start();
            try
            {
                Add("rx-a", 1, AD4D);
                var driver = Online("rx-a");
                Assert.Equal("AD4D", driver.Classification.Name);
                Assert.Equal(2, driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.Count());

                var address = driver.Parameters.Single(p => p.Name.EndsWith(".ConnectionAddress"));
                Assert.True(address.RequestSetValue("127.0.0.1"));
                Assert.Equal("127.0.0.1", address.Value);

                Assert.False(LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.RemoteControl));
                Assert.False(((SerialDanteDeviceDriver)driver).IsConnectionAllowed);
                Assert.False(receiver.AcceptTcpClientAsync().Wait(2000));
            }
            finally
            {
                receiver.Stop();
            }
        }

        // An Axient receiver's metering sample: each antenna group (a status token, then an RF LED and status
        // pair per antenna) is read, and the channel's RF bars show the highest LED reading across the groups,
        // in doubling steps; a sample missing a field changes nothing; a transmitter power level of 255 shows
        // the bars as unknown.
        [Fact]
        public void AxientSample_BarsFollowTheHighestRfLedOfAllGroups_ASampleMissingAFieldIsDropped()
        {
            Add("rx-b", 2, AD4Q);
            var driver = Online("rx-b");
            var bars = InputParameter(driver, 3, "RFPowerBars");
            Assert.False(bars.IsEnabled);

            Sends(driver, "< SAMPLE 3 ALL 5 020 030 040 AB 3 1 1 1 AB 2 1 20 1 >");
            Assert.True(bars.IsEnabled);
            Assert.Equal(5, bars.Value);

            Sends(driver, "< SAMPLE 3 ALL 5 020 030 040 AB 40 1 >");
            Assert.Equal(5, bars.Value);

            Sends(driver, "< REP 3 TX_POWER_LEVEL 255 >< SAMPLE 3 ALL 5 020 030 040 A 40 1 >");
            Assert.Equal(RfPower.Unknown, bars.Value);
        }

        // A ULX-D receiver's metering sample: its RF level gives bars of 115/6 each, rounded up, once the
        // transmitter's RF power is known; a sample without its audio level changes nothing; an UNKN RF power
        // shows the bars as unknown.
        [Fact]
        public void UlxdSample_BarsFromTheRfLevel_UnknownWhileTheTransmitterPowerIs()
        {
            Add("rx-c", 3, ULXD4D);
            var driver = Online("rx-c");
            var bars = InputParameter(driver, 2, "RFPowerBars");

            Sends(driver, "< SAMPLE 2 ALL AX 040 100 >");
            Assert.Equal(RfPower.Unknown, bars.Value);

            Sends(driver, "< REP 2 TX_RF_PWR HIGH >< SAMPLE 2 ALL AX 040 100 >");
            Assert.Equal(3, bars.Value);

            Sends(driver, "< SAMPLE 2 ALL AX 115 >");
            Assert.Equal(3, bars.Value);

            Sends(driver, "< REP 2 TX_RF_PWR UNKN >< SAMPLE 2 ALL AX 040 100 >");
            Assert.Equal(RfPower.Unknown, bars.Value);
        }
    }
}
