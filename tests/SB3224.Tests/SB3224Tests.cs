using System.Linq;
using DanteApi;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using static SB3224.Tests.Server;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

namespace SB3224.Tests
{
    public class SB3224Tests
    {
        static readonly byte[] ModelA = { 0, 0, 0, 0, 0, 0xab, 0x17, 0x98 }, ModelB = { 0, 0, 0, 0, 0, 0xbb, 0x17, 0x98 };
        static readonly CommsContract Agreed = CommsContract.BuildWithHighestSupportedProtocolVersion(new Version(1, 0));
        static readonly Owner Us = new Owner(new OwnerId(0), new OwnerName("DESK-1"), 0);
        static readonly Owner Other = new Owner(new OwnerId(0x4711), new OwnerName("DESK-2"), 0);

        /// <summary>
        /// A box of the given model put on the network, its driver once online, and the box's answer to the
        /// driver's bulk status request: the states given (a message each), then the bulk status marker.
        /// </summary>
        static DanteDeviceDriver Found(string name, byte id, byte[] model, out SimDevice box, params ParameterStateCollection[] states)
        {
            Assert.NotNull(Server.Environment.Value);
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            // Dante tells devices apart by their default names, which the factory makes unique.
            var device = box = new SimDevice { Name = name, DefaultName = "SB3224-" + id, DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x32, id },
                ManufacturerId = manufacturer, ModelId = model };
            DanteNetwork.Add(device);
            DanteDeviceDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                .FirstOrDefault(d => d.Name == name && d.IsOnline && d.DeviceIODriversReady)) != null, 10000));
            // The request waits a random 1.5 to 6 s so that devices found together do not all ask at once.
            Assert.True(Until(() => Device.Taken(device).Any(a => a.Result == Result.Get), 12000));
            foreach (ParameterStateCollection state in states) Device.Report(device, Agreed, state);
            Device.Report(device, Agreed, new ParameterStateCollection(ParameterId.BulkStatus, new ParameterData[0]));
            return driver;
        }

        static ParameterStateCollection Owners(DomainId domain, params Owner[] owners) => new ParameterStateCollection(ParameterId.Owner,
            owners.Select((owner, i) => (ParameterData)new OwnershipDomainData(new Domain(domain, domain == DomainId.Device ? 0u : (uint)i + 1, 0), owner)));

        static ParameterStateCollection Channel1(ParameterId id, object state) =>
            new ParameterStateCollection(id, new ParameterData[] { new ParameterChannelData(1, state) });

        static DeviceParameter Parameter(DanteDeviceDriver driver, int input, string name) =>
            driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.Cast<DanteDeviceIO>().Single(io => io.Number == input)
                .DeviceParameters.Single(p => p.Name.EndsWith("." + name));

        /// <summary>The states the box was asked to set for this parameter, as "channel = state" or "domain index = owner".</summary>
        static string[] SetAt(SimDevice box, ParameterId id) => Device.Taken(box).Where(a => a.Result == Result.Set)
            .SelectMany(a => a.ParameterStates).Where(s => s.ParameterId == id).SelectMany(s => s.States)
            .Select(s => s is OwnershipDomainData o ? $"{o.Domain.Id} {o.Domain.Index} = {o.State}" : $"{((ParameterChannelData)s).Channel} = {s.State}")
            .ToArray();

        // An SB 32.24 found on the Dante network gets its driver, and a mic gain and phantom power set through
        // the driver on a channel this console owns reach the box.
        [Fact]
        public void AFoundBoxGetsItsDriver_AndAGainAndPhantomPowerSetThroughItReachTheBox()
        {
            DanteDeviceDriver driver = Found("stage-1", 1, ModelA, out SimDevice box, Owners(DomainId.Device, Owner.None),
                Owners(DomainId.AnalogueInputChannel, Us), Channel1(ParameterId.MicGain, 35f), Channel1(ParameterId.PhantomPowerState, false));
            Assert.Equal("SB 32.24", driver.Classification.Name);
            Assert.Same(typeof(PRIRORA.SB_32_24.Driver.DriverComposer).Assembly, driver.GetType().Assembly);
            DeviceParameter gain = Parameter(driver, 1, "MicGain"), phantom = Parameter(driver, 1, "PhantomPower");

            Assert.True(Until(() => !gain.IsReadOnly));
            Assert.True(gain.RequestSetValue(40f));
            Assert.True(phantom.RequestSetValue(true));

            Assert.True(Until(() => SetAt(box, ParameterId.MicGain).Contains("1 = 40") && SetAt(box, ParameterId.PhantomPowerState).Contains("1 = True")));
        }

        // Another console's channel cannot be set from here; owning all unowned channels asks the box for exactly
        // the inputs nobody owns, analogue and digital, not those another console or this one owns.
        [Fact]
        public void AnotherConsolesChannelCannotBeSet_AndOwningAllUnownedChannelsTakesOnlyThoseNobodyOwns()
        {
            Owner[] analogue = new[] { Other, Us }.Concat(Enumerable.Repeat(Owner.None, 30)).ToArray();
            DanteDeviceDriver driver = Found("stage-2", 2, ModelA, out SimDevice box, Owners(DomainId.Device, Owner.None),
                Owners(DomainId.AnalogueInputChannel, analogue), Owners(DomainId.DigitalInputChannel, Enumerable.Repeat(Owner.None, 8).ToArray()));
            Assert.True(Until(() => !Parameter(driver, 2, "MicGain").IsReadOnly));
            Assert.True(Parameter(driver, 1, "MicGain").IsReadOnly);

            Assert.True(driver.Parameters.Single(p => p.Name.EndsWith(".OwnAllUnownedChannels")).RequestSetValue(true));

            Assert.True(Until(() => SetAt(box, ParameterId.Owner).Length == 38));
            string[] taken = SetAt(box, ParameterId.Owner);
            Assert.DoesNotContain(taken, s => s.StartsWith("AnalogueInputChannel 1 ") || s.StartsWith("AnalogueInputChannel 2 "));
            Assert.Contains($"AnalogueInputChannel 32 = {Us}", taken);
            Assert.Contains($"DigitalInputChannel 8 = {Us}", taken);
        }

        // Phantom power and the pad serve the mic input only: while the box reports a channel in line mode they
        // cannot be set, and the line gain can.
        [Fact]
        public void InLineModeAChannelsPhantomPowerCannotBeSet()
        {
            DanteDeviceDriver driver = Found("stage-3", 3, ModelA, out SimDevice box, Owners(DomainId.Device, Owner.None),
                Owners(DomainId.AnalogueInputChannel, Us), Channel1(ParameterId.AnalogueInputMode, AnalogueInputMode.Line));
            Assert.True(Until(() => !Parameter(driver, 1, "LineGain").IsReadOnly));

            Assert.True(Parameter(driver, 1, "PhantomPower").IsReadOnly);
            Assert.True(Parameter(driver, 1, "Pad").IsReadOnly);
        }

        // Recalibrating all sets each channel's compensation point for the mode the box reports it in: a mic
        // channel's 10 dB under its mic gain, a line channel's at its line gain.
        [Fact]
        public void RecalibratingAllSetsEachChannelsCompensationPointForItsMode()
        {
            DanteDeviceDriver driver = Found("stage-4", 4, ModelA, out SimDevice box, Owners(DomainId.Device, Owner.None),
                Owners(DomainId.AnalogueInputChannel, Us, Us),
                new ParameterStateCollection(ParameterId.AnalogueInputMode, new ParameterData[] { new ParameterChannelData(1, AnalogueInputMode.Mic), new ParameterChannelData(2, AnalogueInputMode.Line) }),
                new ParameterStateCollection(ParameterId.MicGain, new ParameterData[] { new ParameterChannelData(1, 40f), new ParameterChannelData(2, 40f) }),
                new ParameterStateCollection(ParameterId.LineGain, new ParameterData[] { new ParameterChannelData(1, 4f), new ParameterChannelData(2, 4f) }),
                new ParameterStateCollection(ParameterId.MicCompensation, new ParameterData[] { new ParameterChannelData(1, 25f), new ParameterChannelData(2, 25f) }),
                new ParameterStateCollection(ParameterId.LineCompensation, new ParameterData[] { new ParameterChannelData(1, 0f), new ParameterChannelData(2, 0f) }));
            Assert.True(Until(() => !Parameter(driver, 2, "LineGainCompensationPoint").IsReadOnly));

            Assert.True(driver.Parameters.Single(p => p.Name.EndsWith(".RecalibrateAll")).RequestSetValue(true));

            Assert.True(Until(() => SetAt(box, ParameterId.MicCompensation).Contains("1 = 30") && SetAt(box, ParameterId.LineCompensation).Contains("2 = 4")),
                string.Join(";", SetAt(box, ParameterId.MicCompensation).Concat(SetAt(box, ParameterId.LineCompensation))));
            Assert.DoesNotContain(SetAt(box, ParameterId.MicCompensation), s => s.StartsWith("2 "));
            Assert.DoesNotContain(SetAt(box, ParameterId.LineCompensation), s => s.StartsWith("1 "));
        }

        // An SB 32.24 B gets the B driver: 32 inputs that show the gains the box reports and cannot be set here.
        [Fact]
        public void AFoundBBoxGetsTheBDriver_AndItsInputsShowTheGainTheBoxReports()
        {
            DanteDeviceDriver driver = Found("stage-5", 5, ModelB, out SimDevice box, Owners(DomainId.Device, Owner.None),
                Channel1(ParameterId.MicGain, 20f));
            Assert.Equal("SB 32.24 B", driver.Classification.Name);
            Assert.Equal(32, driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.Count());
            DeviceParameter gain = Parameter(driver, 1, "MicGain");

            Assert.True(Until(() => Equals(gain.Value, 20f)), "gain " + gain.Value);
            Assert.True(gain.IsReadOnly);
        }
    }
}
