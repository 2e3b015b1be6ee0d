using System.Linq;
using DanteApi;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using static MadiBridge.Tests.Server;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

namespace MadiBridge.Tests
{
    public class MadiBridgeTests
    {
        static readonly CommsContract Agreed = CommsContract.BuildWithHighestSupportedProtocolVersion(new Version(1, 0));
        static readonly Owner Us = new Owner(new OwnerId(0), new OwnerName("DESK-1"), 0);
        static readonly Owner Other = new Owner(new OwnerId(0x4711), new OwnerName("DESK-2"), 0);

        /// <summary>
        /// A MADI Bridge put on the network, its driver once online, and the device's answer to the driver's bulk
        /// status request: its owner and those of its four GPOs (in that order), all GPOs off.
        /// </summary>
        static DanteDeviceDriver Found(string name, byte id, out SimDevice bridge, params Owner[] owners)
        {
            Assert.NotNull(Server.Environment.Value);
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            var device = bridge = new SimDevice { Name = name, DefaultName = "MADI-Bridge-" + id, DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x4d, id },
                ManufacturerId = manufacturer, ModelId = new byte[] { 0, 0, 0, 0, 0, 11, 23, 136 } };
            DanteNetwork.Add(device);
            DanteDeviceDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                .FirstOrDefault(d => d.Name == name && d.IsOnline && d.DeviceIODriversReady)) != null, 10000));
            // The request waits a random 1.5 to 6 s so that devices found together do not all ask at once.
            Assert.True(Until(() => Device.Taken(device).Any(a => a.Result == Result.Get), 12000));
            Device.Report(device, Agreed,
                new ParameterStateCollection(ParameterId.Owner, owners.Select((owner, i) =>
                    (ParameterData)new OwnershipDomainData(i == 0 ? new Domain(DomainId.Device, 0, 0) : new Domain(DomainId.Gpo, (uint)i, 0), owner))),
                new ParameterStateCollection(ParameterId.GpoState, Enumerable.Range(1, 4).Select(n => (ParameterData)new ParameterChannelData((uint)n, false))),
                new ParameterStateCollection(ParameterId.BulkStatus, new ParameterData[0]));
            return driver;
        }

        static DanteDeviceIO Gpo(DanteDeviceDriver driver, int number) =>
            driver.DanteDeviceIO.Single(io => io.OwnershipDomainId == DomainId.Gpo && io.Number == number);

        static DeviceParameter Parameter(DeviceIO io, string name) => io.DeviceParameters.Single(p => p.Name == name);

        /// <summary>The states the bridge was asked to set for this parameter, as "domain index = state".</summary>
        static string[] SetAt(SimDevice bridge, ParameterId id) => Device.Taken(bridge).Where(a => a.Result == Result.Set)
            .SelectMany(a => a.ParameterStates).Where(s => s.ParameterId == id).SelectMany(s => s.States)
            .Select(s => s is OwnershipDomainData o ? $"{o.Domain.Id} {o.Domain.Index} = {o.State}" : $"{((ParameterChannelData)s).Channel} = {s.State}")
            .ToArray();

        // A MADI Bridge found on the Dante network gets its driver, and taking the bridge through the driver sends
        // this console as its owner to the bridge.
        [Fact]
        public void AFoundBridgeGetsItsDriver_AndOwnershipSetThroughItReachesTheBridge()
        {
            DanteDeviceDriver driver = Found("madi-1", 1, out SimDevice bridge, Owner.None, Owner.None, Owner.None, Owner.None, Owner.None);

            Assert.Equal("MADI Bridge", driver.Classification.Name);
            DeviceParameter ownership = driver.Parameters.Single(p => p.Name == "MadiBridge.Device.LocalOwnership");
            Assert.True(Until(() => !ownership.IsReadOnly));
            Assert.True(ownership.RequestSetValue(OwnershipState.Mine));
            Assert.True(Until(() => SetAt(bridge, ParameterId.Owner).Contains($"Device 0 = {Us}")));
        }

        // Only its owner writes an output (and only the device's owner resets the device); owning all unowned GPOs
        // asks the bridge for exactly the outputs nobody owns, not those another console owns.
        [Fact]
        public void OnlyTheOwnerWritesAnOutput_AndOwningAllUnownedGposTakesOnlyThoseNobodyOwns()
        {
            DanteDeviceDriver driver = Found("madi-2", 2, out SimDevice bridge, Other, Us, Other, Owner.None, Owner.None);
            DeviceParameter ours = Parameter(Gpo(driver, 1), "MadiBridge.GpioOutput.State");

            Assert.True(Until(() => !ours.IsReadOnly));
            Assert.True(Parameter(Gpo(driver, 2), "MadiBridge.GpioOutput.State").IsReadOnly);
            Assert.True(driver.Parameters.Single(p => p.Name == "MadiBridge.Device.DeviceReset").IsReadOnly);
            Assert.True(ours.RequestSetValue(true));
            Assert.True(driver.Parameters.Single(p => p.Name == "MadiBridge.Device.OwnAllUnownedGpos").RequestSetValue(true));

            Assert.True(Until(() => SetAt(bridge, ParameterId.GpoState).Contains("1 = True")));
            Assert.True(Until(() => SetAt(bridge, ParameterId.Owner).Length == 2));
            Assert.Equal(new[] { $"Gpo 3 = {Us}", $"Gpo 4 = {Us}" }, SetAt(bridge, ParameterId.Owner).OrderBy(x => x).ToArray());
        }

        // An output's snapshot keeps its state and this console's ownership but not the owner's name; saved and read
        // back as the driver's composer registered its ids, recalling it sets the output back on the bridge.
        [Fact]
        public void AnOutputsSnapshotSurvivesSaving_AndRecallSetsTheOutputBack()
        {
            DanteDeviceDriver driver = Found("madi-3", 3, out SimDevice bridge, Us, Us, Owner.None, Owner.None, Owner.None);
            DanteDeviceIO output = Gpo(driver, 1);
            DeviceParameter state = Parameter(output, "MadiBridge.GpioOutput.State");
            Assert.True(Until(() => !state.IsReadOnly));
            Assert.True(state.RequestSetValue(true));
            Assert.True(Until(() => SetAt(bridge, ParameterId.GpoState).Contains("1 = True")));

            var snapshot = new Snapshot();
            foreach (var saved in ((ISnapshottable)output).TakeSnapshot()) snapshot.UpdateValue(saved.Key, saved.Value);
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(Snapshot));
            var file = new System.IO.MemoryStream();
            serializer.WriteObject(file, snapshot);
            file.Position = 0;
            snapshot = (Snapshot)serializer.ReadObject(file);
            Assert.Equal(new[] { "LocalOwnership", "State" }, snapshot.ValuesByKey.Keys.Select(k => k.ToString()).OrderBy(k => k).ToArray());

            Assert.True(state.RequestSetValue(false));
            Assert.True(Until(() => SetAt(bridge, ParameterId.GpoState).Contains("1 = False")));
            Assert.True(((ISnapshottable)output).ApplySnapshot(snapshot));
            Assert.True(Until(() => SetAt(bridge, ParameterId.GpoState).Count(x => x == "1 = True") == 2));
        }
    }
}
