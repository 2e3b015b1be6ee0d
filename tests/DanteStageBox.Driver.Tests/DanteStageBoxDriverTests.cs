using System;
using System.IO;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.IODevice.Parameter;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using static DanteStageBox.Driver.Tests.Server;

namespace DanteStageBox.Driver.Tests
{
    public class DanteStageBoxDriverTests
    {
        private const string EightInOut = "8 I/O Dante Stage Box", CompensatedEightInOut = "8 I/O Dante Stage Box (Compensated)";

        private static DanteDeviceDriver Online(string name, string classification)
        {
            Assert.NotNull(Composition.Value);
            DanteDeviceDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                .FirstOrDefault(d => d.Name == name && d.Classification.Name == classification && d.DeviceIODriversReady && d.IsOnline)) != null));
            return driver;
        }

        private static DanteDeviceIO Input(DanteDeviceDriver driver, int number) =>
            (DanteDeviceIO)driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.ElementAt(number - 1);

        private static DeviceParameter Parameter(DanteDeviceIO io, string id) =>
            io.DeviceParameters.Single(p => p.Name.EndsWith("." + id));

        // An 8 I/O stage box found on the network gets the stage box driver; once the box reports
        // this desk as the owner of its first input, a mic gain and phantom power set on that input
        // through the driver reach the box as ConMon sets of that channel.
        [Fact]
        public void FoundBoxGetsItsDriver_AndGainAndPhantomPowerSetThroughItReachTheBox()
        {
            var box = new Box("stage-a", 1, Box.EightInOut);
            var driver = Online("stage-a", EightInOut);
            var input = Input(driver, 1);
            var gain = Parameter(input, "MicGain");
            var phantom = Parameter(input, "PhantomPower");

            box.ReportBulkStatus(Box.InputOwner(1, Desk.Owner), Box.Channel(ParameterId.MicGain, 1, 35f), Box.Channel(ParameterId.PhantomPowerState, 1, false));
            Assert.True(Until(() => !gain.IsReadOnly));
            Assert.True(gain.RequestSetValue(40f));
            Assert.True(phantom.RequestSetValue(true));

            Assert.True(Until(() => box.SetsOf(ParameterId.MicGain, 1).Contains(40f) && box.SetsOf(ParameterId.PhantomPowerState, 1).Contains(true)));
        }

        // The same box also gets the compensated driver, under the box's driver id with ".Comp" (a
        // second driver under the same id would be refused): eight inputs whose gains it only shows.
        [Fact]
        public void TheBoxAlsoGetsTheCompensatedDriver_UnderItsOwnId_WithReadOnlyGains()
        {
            new Box("stage-b", 2, Box.EightInOut);
            var plain = Online("stage-b", EightInOut);
            var compensated = Online("stage-b", CompensatedEightInOut);

            Assert.Equal(plain.DeviceId + ".Comp", compensated.DeviceId);
            Assert.Equal(8, compensated.GetDeviceIOCollection(SubHostId.Audio).Inputs.Count());
            Assert.Empty(compensated.GetDeviceIOCollection(SubHostId.Audio).Outputs);
            Assert.True(Parameter(Input(compensated, 1), "MicGain").IsReadOnly);
        }

        // Ownership: a channel the box reports as another desk's refuses a gain set and sends nothing;
        // the box's "own all unowned channels" asks the box for its unowned analogue inputs only, not
        // for the other desk's, and for none of its GPI outputs.
        [Fact]
        public void AnotherDesksChannelRefusesAGainSet_AndOwnAllUnownedChannelsClaimsOnlyTheUnowned()
        {
            var box = new Box("stage-c", 3, Box.EightInOut);
            var driver = Online("stage-c", EightInOut);
            var gain = Parameter(Input(driver, 2), "MicGain");
            var otherDesk = new Owner(new OwnerId(7), new OwnerName("DESK-2"));

            box.ReportBulkStatus(Box.InputOwner(2, otherDesk), Box.InputOwner(5, Owner.None), Box.Channel(ParameterId.MicGain, 2, 35f));
            Assert.True(Until(() => OwnershipState.OwnedByOther.Equals(Parameter(Input(driver, 2), "LocalOwnership").Value)));
            Assert.False(gain.RequestSetValue(40f));

            Assert.True(driver.Parameters.Single(p => p.Name.EndsWith(".OwnAllUnownedChannels")).RequestSetValue(true));
            Assert.True(Until(() => box.OwnerSetsOf(DomainId.AnalogueInputChannel).Any()));
            System.Threading.Thread.Sleep(300);
            Assert.Equal(new uint[] { 5 }, box.OwnerSetsOf(DomainId.AnalogueInputChannel).Select(s => s.Index).Distinct());
            Assert.Equal(Desk.Owner.Name, box.OwnerSetsOf(DomainId.AnalogueInputChannel).First().Owner.Name);
            Assert.Empty(box.OwnerSetsOf(DomainId.Gpo));
            Assert.Empty(box.SetsOf(ParameterId.MicGain, 2));
        }

        // Phantom power is for microphones only: a channel the box reports in line mode makes it
        // read-only and refuses a set; back in mic mode it can be set again.
        [Fact]
        public void PhantomPowerIsReadOnlyWhileTheChannelIsInLineMode()
        {
            var box = new Box("stage-d", 4, Box.EightInOut);
            var input = Input(Online("stage-d", EightInOut), 3);
            var phantom = Parameter(input, "PhantomPower");

            box.ReportBulkStatus(Box.InputOwner(3, Desk.Owner), Box.Channel(ParameterId.AnalogueInputMode, 3, AnalogueInputMode.Line),
                Box.Channel(ParameterId.PhantomPowerState, 3, false));
            Assert.True(Until(() => AnalogueInputMode.Line.Equals(Parameter(input, "Mode").Value)), "mode " + Parameter(input, "Mode").Value + " " + Parameter(input, "Mode").Value?.GetType());
            Assert.True(phantom.IsReadOnly, "ro1");
            Assert.False(phantom.RequestSetValue(true), "set1");

            box.ReportBulkStatus(Box.Channel(ParameterId.AnalogueInputMode, 3, AnalogueInputMode.Mic));
            Assert.True(Until(() => !phantom.IsReadOnly), "ro2");
            Assert.True(phantom.RequestSetValue(true));
            Assert.True(Until(() => box.SetsOf(ParameterId.PhantomPowerState, 3).Contains(true)), "sets " + string.Join(",", box.SetsTaken().Select(x => x.ParameterId + ":" + string.Join("/", x.States.Select(y => y.ToString())))) + " val " + phantom.Value);
        }

        // The stage box command level's AUTOGAIN sweeps the named box's mic gains between the low and
        // high gains given, in the steps given; AUTOGAIN -s stops it.
        [Fact]
        public void AutoGainSweepsTheNamedBoxsMicGainsBetweenTheGainsGiven_UntilStopped()
        {
            var box = new Box("stage-e", 5, Box.EightInOut);
            var gain = Parameter(Input(Online("stage-e", EightInOut), 1), "MicGain");
            box.ReportBulkStatus(Box.InputOwner(1, Desk.Owner), Box.Channel(ParameterId.MicGain, 1, 0f));
            Assert.True(Until(() => !gain.IsReadOnly));
            Interp.Instance.AddCmd(Composition.Value.GetExportedValues<IDeviceCommand>().Select(c => c.BuildCmd()).Single(c => c.Name == "STAGEbox"));

            Run("STAGEbox AUTOGAIN stage-e -d 400 -c 4 -l 10 -h 12");
            Assert.True(Until(() => box.SetsOf(ParameterId.MicGain, 1).Contains(12f) && box.SetsOf(ParameterId.MicGain, 1).Contains(10f)));
            Run("STAGEbox AUTOGAIN -s");
            int sent = box.SetsOf(ParameterId.MicGain, 1).Length;
            System.Threading.Thread.Sleep(400);

            Assert.Equal(sent, box.SetsOf(ParameterId.MicGain, 1).Length);
            Assert.All(box.SetsOf(ParameterId.MicGain, 1), g => Assert.InRange((float)g, 10f, 12f));
        }

        /// <summary>Types the line at the server's command interpreter.</summary>
        private static void Run(string line)
        {
            TextReader input = Console.In;
            Console.SetIn(new StringReader(line + Environment.NewLine));
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(input); }
        }
    }
}
