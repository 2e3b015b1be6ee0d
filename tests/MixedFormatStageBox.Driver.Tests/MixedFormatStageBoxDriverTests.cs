using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using static MixedFormatStageBox.Driver.Tests.Server;

namespace MixedFormatStageBox.Driver.Tests
{
    public class MixedFormatStageBoxDriverTests
    {
        private static DanteDeviceIO Input(DeviceDriver driver, SubHostId subHost, int number) =>
            (DanteDeviceIO)driver.GetDeviceIOCollection(subHost).Inputs.ElementAt(number - 1);

        private static DeviceParameter Parameter(DanteDeviceIO io, string id) =>
            io.DeviceParameters.SingleOrDefault(p => p.Name.EndsWith("." + id));

        // A mixed-format box found on the network gets its model's mixed-format driver; once the box
        // reports this desk as the owner of its first (mic) input, a mic gain set on that input through
        // the driver reaches the box as a ConMon set of that channel.
        [Fact]
        public void FoundBoxGetsItsDriver_AndAMicGainSetThroughItReachesTheBox()
        {
            var box = new Box("mfsb-a", 1, BoxDriver.Model);
            var driver = Online("mfsb-a");
            Assert.IsType<BoxDriver>(driver);
            var gain = Parameter(Input(driver, SubHostId.Audio, 1), "MicGain");

            box.ReportBulkStatus(Box.Owner(DomainId.AnalogueInputChannel, 1, Desk.Owner), Box.Channel(ParameterId.MicGain, 1, 35f));
            Assert.True(Until(() => !gain.IsReadOnly));
            Assert.True(gain.RequestSetValue(40f));

            Assert.True(Until(() => box.SetsOf(ParameterId.MicGain, 1).Contains(40f)));
        }

        // The analogue inputs take the box's global parameters: inputs listed with a mic get a mic gain
        // (not a line gain), the others a line gain; the operating level the box reports shifts both
        // gains' ranges by its value, and a clip on any analogue input lights the box's clip indicator.
        [Fact]
        public void AnalogueInputsFollowTheOperatingLevelAndRaiseTheClipIndicator()
        {
            var box = new Box("mfsb-b", 2, BoxDriver.Model);
            var driver = Online("mfsb-b");
            var mic = Input(driver, SubHostId.Audio, 2);
            var line = Input(driver, SubHostId.Audio, 3);
            Assert.Null(Parameter(mic, "LineGain"));
            Assert.Null(Parameter(line, "MicGain"));
            var micGain = (GainDeviceParameter)Parameter(mic, "MicGain");
            var lineGain = (GainDeviceParameter)Parameter(line, "LineGain");
            var clipped = driver.Parameters.Single(p => p.Name.EndsWith(".AnySignalClipped"));
            Assert.Equal(false, clipped.Value);

            box.ReportBulkStatus(new ParameterStateCollection(ParameterId.OperatingLevel, new[] { new ParameterData(18) }),
                Box.Channel(ParameterId.AdcClip, 4, true));

            Assert.True(Until(() => micGain.Range.LowerLimitDecibels == 2 + 18 && lineGain.Range.UpperLimitDecibels == 6 + 18));
            Assert.True(Until(() => true.Equals(clipped.Value)));
        }

        // Ownership: a GPO the box reports as another desk's refuses a set; the device's GPO macro
        // takes back the GPOs only and its channel macro the input channels only.
        [Fact]
        public void OwnershipMacrosTakeTheirOwnDomains_AndAGpoOfAnotherDeskRefusesASet()
        {
            var box = new Box("mfsb-c", 3, BoxDriver.Model);
            var driver = Online("mfsb-c");
            var gpo = (DanteDeviceIO)driver.GetDeviceIOCollection(SubHostId.Gpi).Outputs.First();
            box.ReportBulkStatus(Box.Owner(DomainId.Gpo, 1, Desk.OtherDesk), Box.Owner(DomainId.AnalogueInputChannel, 1, Desk.OtherDesk));
            Assert.True(Until(() => Parameter(gpo, "State").IsReadOnly));
            Assert.False(Parameter(gpo, "State").RequestSetValue(true));

            Assert.True(driver.Parameters.Single(p => p.Name.EndsWith(".OwnOrTakeAllGpos")).RequestSetValue(true));
            Assert.True(Until(() => box.OwnersSet().Any()));
            Assert.All(box.OwnersSet(), d => Assert.Equal(DomainId.Gpo, d.Id));
            Assert.Contains(box.OwnersSet(), d => d.Index == 1);

            Assert.True(driver.Parameters.Single(p => p.Name.EndsWith(".OwnOrTakeAllChannels")).RequestSetValue(true));
            Assert.True(Until(() => box.OwnersSet().Any(d => d.Id == DomainId.AnalogueInputChannel && d.Index == 1)));
            Assert.Empty(box.SetsOf(ParameterId.GpoState, 1));
        }

        // An AES box: its AES inputs are paired (four inputs, two pairs with their SRC switch), and its GPOs
        // without ownership take a set once the box reports their state, with no owner reported.
        [Fact]
        public void AesInputsArePaired_AndGposWithoutOwnershipTakeASet()
        {
            var box = new Box("mfsb-d", 4, AesBoxDriver.Model);
            var driver = Online("mfsb-d");
            Assert.Equal(4, driver.GetDeviceIOCollection(SubHostId.Aes).Inputs.Count());
            var pairs = driver.GetDeviceIOCollection(SubHostId.ChannelSwitch).Inputs.Cast<DanteDeviceIO>().ToArray();
            Assert.Equal(2, pairs.Length);
            Assert.NotNull(Parameter(pairs[1], "SrcInput"));

            var gpo = (DanteDeviceIO)driver.GetDeviceIOCollection(SubHostId.Gpi).Outputs.ElementAt(1);
            box.ReportBulkStatus(Box.Channel(ParameterId.GpoState, 2, false));
            Assert.True(Until(() => false.Equals(Parameter(gpo, "State").Value) && !Parameter(gpo, "State").IsReadOnly));
            Assert.True(Parameter(gpo, "State").RequestSetValue(true));
            Assert.True(Until(() => box.SetsOf(ParameterId.GpoState, 2).Contains(true)));
        }
    }
}
