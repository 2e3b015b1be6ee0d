using System.Linq;
using DanteApi;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using static DanteHC.Driver.Tests.Server;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

namespace DanteHC.Driver.Tests
{
    public class DanteHcDriverTests
    {
        // GPO ownership comes with the HC's 2.0 contract.
        static readonly CommsContract Agreed = CommsContract.BuildWithHighestSupportedProtocolVersion(new Version(2, 0));
        static readonly Owner Us = new Owner(new OwnerId(0), new OwnerName("DESK-1"), 0);
        static readonly Owner Other = new Owner(new OwnerId(0x4711), new OwnerName("DESK-2"), 0);

        static readonly byte[] Hc = { 0, 0, 0, 0, 0x06, 0x2D, 0x15, 0x11 }, HcSrc = { 0, 0, 0, 0, 0x06, 0x2D, 0x93, 0x31 };

        /// <summary>
        /// A Dante HC of this model put on the network, its driver once online, and the HC's answer to the
        /// driver's bulk status request: the owners of its first GPOs as given (the rest nobody's), all GPOs off.
        /// </summary>
        static DanteDeviceDriver Found(string name, byte id, byte[] model, out SimDevice hc, params Owner[] gpoOwners)
        {
            Assert.NotNull(Server.Environment.Value);
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            var device = hc = new SimDevice { Name = name, DefaultName = "PRIRORA-SysT-DanteHC-" + id, DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x48, id },
                ManufacturerId = manufacturer, ModelId = model };
            DanteNetwork.Add(device);
            DanteDeviceDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                .FirstOrDefault(d => d.Name == name && d.IsOnline && d.DeviceIODriversReady)) != null, 20000));
            // The request waits a random 1.5 to 6 s so that devices found together do not all ask at once.
            Assert.True(Until(() => Device.Taken(device).Any(a => a.Result == Result.Get), 12000));
            Device.Report(device, Agreed,
                new ParameterStateCollection(ParameterId.Owner, Enumerable.Range(1, 12).Select(n =>
                    (ParameterData)new OwnershipDomainData(new Domain(DomainId.Gpo, (uint)n, 0), n <= gpoOwners.Length ? gpoOwners[n - 1] : Owner.None))),
                new ParameterStateCollection(ParameterId.GpoState, Enumerable.Range(1, 12).Select(n => (ParameterData)new ParameterChannelData((uint)n, false))),
                new ParameterStateCollection(ParameterId.BulkStatus, new ParameterData[0]));
            return driver;
        }

        static DanteDeviceIO Gpo(DanteDeviceDriver driver, int number) =>
            driver.DanteDeviceIO.Single(io => io.OwnershipDomainId == DomainId.Gpo && io.Number == number);

        static DeviceParameter Parameter(DeviceIO io, string name) => io.DeviceParameters.Single(p => p.Name == name);

        /// <summary>The states the HC was asked to set for this parameter, as "domain index = state".</summary>
        static string[] SetAt(SimDevice hc, ParameterId id) => Device.Taken(hc).Where(a => a.Result == Result.Set)
            .SelectMany(a => a.ParameterStates).Where(s => s.ParameterId == id).SelectMany(s => s.States)
            .Select(s => s is OwnershipDomainData o ? $"{o.Domain.Id} {o.Domain.Index} = {o.State}" : $"{((ParameterChannelData)s).Channel} = {s.State}")
            .ToArray();

        // A Dante HC found on the Dante network gets the HC driver; once the HC reports this console as the
        // owner of its first GPO, that output switched on through the driver reaches the HC.
        [Fact]
        public void AFoundHcGetsItsDriver_AndAGpoSetThroughItReachesTheHc()
        {
            DanteDeviceDriver driver = Found("hc-1", 1, Hc, out SimDevice hc, Us);

            Assert.Equal("DanteHC", driver.Classification.Name);
            DeviceParameter state = Parameter(Gpo(driver, 1), "DanteHC.GpioOutput.State");
            Assert.True(Until(() => !state.IsReadOnly));
            Assert.True(state.RequestSetValue(true));
            Assert.True(Until(() => SetAt(hc, ParameterId.GpoState).Contains("1 = True")));
        }

        // Only its owner writes an output; owning all unowned GPOs asks the HC for exactly the outputs nobody
        // owns, not the one another console owns nor the one this console already has.
        [Fact]
        public void OnlyTheOwnerWritesAGpo_AndOwningAllUnownedGposTakesOnlyThoseNobodyOwns()
        {
            DanteDeviceDriver driver = Found("hc-2", 2, Hc, out SimDevice hc, Other, Us);
            DeviceParameter ours = Parameter(Gpo(driver, 2), "DanteHC.GpioOutput.State");
            DeviceParameter theirs = Parameter(Gpo(driver, 1), "DanteHC.GpioOutput.State");
            Assert.True(Until(() => !ours.IsReadOnly));

            Assert.True(theirs.IsReadOnly);
            Assert.False(theirs.RequestSetValue(true));
            Assert.True(driver.Parameters.Single(p => p.Name == "DanteHC.Device.OwnAllUnownedGpos").RequestSetValue(true));

            Assert.True(Until(() => SetAt(hc, ParameterId.Owner).Length == 10));
            Assert.Equal(Enumerable.Range(3, 10).Select(n => $"Gpo {n} = {Us}").OrderBy(x => x), SetAt(hc, ParameterId.Owner).OrderBy(x => x));
            Assert.DoesNotContain(SetAt(hc, ParameterId.GpoState), set => set.StartsWith("1 = "));
        }

        // The SRC model gets its own driver, with half the HC's audio channels; both models' GPIO sub-host
        // holds the 12 inputs as network sources (device inputs) and the 12 outputs as destinations, and a
        // GPI the HC reports on reaches that input's state.
        [Fact]
        public void TheSrcModelGetsItsDriver_AndGpisAreSourcesWhoseReportedStateReachesTheDriver()
        {
            DanteDeviceDriver driver = Found("hc-src", 3, HcSrc, out SimDevice hc);

            Assert.Equal("Dante HC SRC", driver.Classification.Name);
            Assert.Equal(256, driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.Count());
            var gpio = driver.GetDeviceIOCollection(SubHostId.Gpi);
            Assert.Equal(Enumerable.Range(1, 12), gpio.Inputs.Select(io => (int)io.Number));
            Assert.All(gpio.Inputs, io => Assert.True(io.NetIO.Address.IsSource));
            Assert.All(gpio.Outputs, io => Assert.True(io.NetIO.Address.IsDestination && ((DanteDeviceIO)io).OwnershipDomainId == DomainId.Gpo));

            DeviceParameter gpi3 = Parameter(gpio.Inputs.ElementAt(2), "DanteHC.GpioInput.State");
            Assert.True(gpi3.IsReadOnly);
            Device.Report(hc, Agreed, new ParameterStateCollection(ParameterId.GpiState, new ParameterData[] { new ParameterChannelData(3, true) }));
            Assert.True(Until(() => true.Equals(gpi3.Value)));
            Assert.False((bool)Parameter(gpio.Inputs.ElementAt(1), "DanteHC.GpioInput.State").Value);
        }
    }
}
