using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.WelveZo;
using Xunit;
using static SB_16_12.Tests.Server;

namespace SB_16_12.Tests
{
    public class SB_16_12Tests
    {
        private static DanteDeviceDriver Online(string name)
        {
            Assert.NotNull(Server.Environment.Value);
            DanteDeviceDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                .FirstOrDefault(d => d.Name == name && d.DeviceIODriversReady && d.IsOnline)) != null));
            return driver;
        }

        private static DanteDeviceIO Input(DanteDeviceDriver driver, int number) =>
            (DanteDeviceIO)driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.ElementAt(number - 1);

        private static DeviceParameter Parameter(DanteDeviceIO io, string id) =>
            io.DeviceParameters.Single(p => p.Name.EndsWith("." + id));

        // An SB 16.12 found on the network gets the SB 16.12 driver; once the box reports this desk
        // as the owner of its first input, a mic gain and phantom power set on that input through the
        // driver reach the box as ConMon sets of that channel.
        [Fact]
        public void FoundBoxGetsItsDriver_AndGainAndPhantomPowerSetThroughItReachTheBox()
        {
            var box = new Box("stage-a", 1, Box.ModelA);
            var driver = Online("stage-a");
            Assert.Equal("SB 16.12", driver.Classification.Name);
            var input = Input(driver, 1);
            var gain = Parameter(input, "MicGain");
            var phantom = Parameter(input, "PhantomPower");

            box.ReportBulkStatus(Box.InputOwner(1, Desk.Owner), Box.Channel(ParameterId.MicGain, 1, 35f), Box.Channel(ParameterId.PhantomPowerState, 1, false));
            Assert.True(Until(() => !gain.IsReadOnly));
            Assert.True(gain.RequestSetValue(40f));
            Assert.True(phantom.RequestSetValue(true));

            Assert.True(Until(() => box.SetsOf(ParameterId.MicGain, 1).Contains(40f) && box.SetsOf(ParameterId.PhantomPowerState, 1).Contains(true)));
        }

        // A channel the box reports as another desk's keeps its gain read-only here: a set through
        // the driver is refused and nothing reaches the box.
        [Fact]
        public void AChannelOwnedByAnotherDesk_RefusesAGainSetAndSendsNothing()
        {
            var box = new Box("stage-b", 2, Box.ModelA);
            var driver = Online("stage-b");
            var gain = Parameter(Input(driver, 2), "MicGain");
            var otherDesk = new PRIRORA.WelveZo.Ownership.Owner(new PRIRORA.WelveZo.Ownership.OwnerId(7), new PRIRORA.WelveZo.Ownership.OwnerName("DESK-2"));

            box.ReportBulkStatus(Box.InputOwner(2, otherDesk), Box.Channel(ParameterId.MicGain, 2, 35f));
            Assert.True(Until(() => Parameter(Input(driver, 2), "LocalOwnership").Value.Equals(PRIRORA.DraneNo.PriroraVendor.Ownership.OwnershipState.OwnedByOther)));

            Assert.True(gain.IsReadOnly);
            Assert.False(gain.RequestSetValue(40f));
            System.Threading.Thread.Sleep(300);
            Assert.Empty(box.SetsOf(ParameterId.MicGain, 2));
        }

        // A channel the box reports in line mode: its mic-only switches (phantom power, pad) turn
        // read-only, and Recalibrate all resets its line compensation point to its line gain, not its
        // mic one.
        [Fact]
        public void InLineMode_MicOnlySwitchesAreReadOnly_AndRecalibrateAllResetsTheLineCompensation()
        {
            var box = new Box("stage-c", 3, Box.ModelA);
            var driver = Online("stage-c");
            var input = Input(driver, 4);

            box.ReportBulkStatus(Box.InputOwner(4, Desk.Owner), Box.Channel(ParameterId.AnalogueInputMode, 4, AnalogueInputMode.Line),
                Box.Channel(ParameterId.MicGain, 4, 30f), Box.Channel(ParameterId.MicCompensation, 4, 35f),
                Box.Channel(ParameterId.LineGain, 4, -6f), Box.Channel(ParameterId.LineCompensation, 4, 0f));
            Assert.True(Until(() => AnalogueInputMode.Line.Equals(Parameter(input, "Mode").Value) && !Parameter(input, "LineGain").IsReadOnly));

            Assert.True(Parameter(input, "PhantomPower").IsReadOnly);
            Assert.True(Parameter(input, "Pad").IsReadOnly);
            Assert.True(driver.Parameters.Single(p => p.Name.EndsWith(".RecalibrateAll")).RequestSetValue(true));
            Assert.True(Until(() => box.SetsOf(ParameterId.LineCompensation, 4).Contains(-6f)));
            Assert.Empty(box.SetsOf(ParameterId.MicCompensation, 4));
        }

        // Routing takes the box's inputs and outputs analogue first, then AES: 16 + 4 in, 8 + 4 out.
        [Fact]
        public void RoutingTakesTheAnalogueChannelsBeforeTheAesOnes()
        {
            new Box("stage-d", 4, Box.ModelA);
            var driver = Online("stage-d");

            var inputs = driver.GetInputAudioChannelDrivers().AllChannels.ToArray();
            var outputs = driver.GetOutputAudioChannelDrivers().AllChannels.ToArray();

            Assert.Equal(driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.Concat(driver.GetDeviceIOCollection(SubHostId.Aes).Inputs), inputs);
            Assert.Equal(driver.GetDeviceIOCollection(SubHostId.Audio).Outputs.Concat(driver.GetDeviceIOCollection(SubHostId.Aes).Outputs), outputs);
            Assert.Equal(new[] { 20, 12 }, new[] { inputs.Length, outputs.Length });
        }

        // An SB 16.12 B (the compensated model) gets its own driver: 16 inputs and no outputs, whose
        // gains the box compensates and the driver only shows.
        [Fact]
        public void TheCompensatedModelGetsTheBDriver_WithReadOnlyGains()
        {
            new Box("stage-e", 5, Box.ModelB);
            var driver = Online("stage-e");

            Assert.Equal("SB 16.12 B", driver.Classification.Name);
            Assert.Equal(16, driver.GetInputAudioChannelDrivers().AllChannels.Count());
            Assert.Empty(driver.GetOutputAudioChannelDrivers().AllChannels);
            Assert.True(Parameter(Input(driver, 1), "MicGain").IsReadOnly);
        }
    }
}
