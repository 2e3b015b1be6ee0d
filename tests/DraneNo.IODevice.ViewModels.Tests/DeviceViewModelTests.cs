using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;
using Xunit;

namespace DraneNo.IODevice.ViewModels.Tests
{
    [DeviceClassification("Stage box")]
    [ScopeRegularity(Regularity)]
    internal sealed class StageBoxViewModel : DanteDeviceViewModel
    {
        [ScopeRegularSpecifierProperty] public int Regular => Index + 1;
    }

    [DeviceClassification("Stage box")]
    internal sealed class StageBoxClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel() => new StageBoxViewModel();
    }

    /// <summary>A device view model that names no scope for its controls, so it cannot be loaded.</summary>
    [DeviceClassification("Bad box")]
    internal sealed class BadBoxViewModel : DanteDeviceViewModel
    {
    }

    [DeviceClassification("Bad box")]
    internal sealed class BadBoxClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel() => new BadBoxViewModel();
    }

    /// <summary>The registry is the program's one; its tests run one after another.</summary>
    public class DeviceViewModelTests
    {
        private static readonly StageBoxClassificationHandler StageBoxes = new StageBoxClassificationHandler();

        // The audio server publishes the allocated Dante device indices and each index's classification; the menu's
        // handler of that classification makes the device's view model, loads it against the device's functions and
        // adds it to the registry, which announces the device once its name makes it valid; a cleared index takes
        // the device away again.
        [Fact]
        public void ADevicesViewModelShowsTheDevicesValuesAndComesAndGoesInTheRegistry()
        {
            TestMenu.Start();
            Assert.NotNull(StageBoxes);
            var registry = DanteDevicesRegistryViewModel.Instance;
            var announced = new List<DanteDeviceInformation>();
            registry.ValidDevicesCollectionChanged += (s, e) => { lock (announced) announced.AddRange(((DanteDeviceListValueEventArgs)e).DanteDeviceInformationValue); };
            var allocations = new ServerFunction(new FunctionId("DanteDevices", AssignerRegularity.IntegerList));
            var classification = new ServerFunction(new FunctionId("DeviceClassification", AssignerRegularity.DanteDevices, 3));
            var name = new ServerFunction(new FunctionId("DeviceName", AssignerRegularity.DanteDevices, 3), OutputValidity.NoHardware);
            new RemoteDeviceClassificationMonitor();

            allocations.SendToDisplays(new IntListValueEventArgs(new List<int> { 2 }));
            classification.SendToDisplays(new ClassificationsValueEventArgs(new Classification("Stage box")));
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == 2)));
            var device = registry.All.Single(d => d.Index == 2);
            // The device's controls join its functions on the assigner groups' thread, where what a function shows
            // them on joining is lost under Mono (TestMenu); the server shows the name once the join has ended.
            Assert.True(TestMenu.Eventually(() => name.JoinsEnded > 0));
            TestMenu.OnUi(() =>
            {
                name.SetOutputValidity(OutputValidity.Valid);
                name.SendToDisplays(new StringListValueEventArgs(new List<string> { "FOH" }));
            });

            Assert.True(TestMenu.Eventually(() => device.IsValid));
            Assert.Equal("FOH", device.Name.InputText);
            Assert.Equal("Net I/O Stage box - FOH", device.DisplayName);
            lock (announced)
                Assert.Equal((int?)2, announced.Single(d => d.Name == "FOH").Index);

            classification.SendToDisplays(new ClassificationsValueEventArgs(new Classification[0]));
            Assert.True(TestMenu.Eventually(() => !registry.All.Contains(device)));
        }

        // A device whose view model fails to load is not listed; one listed once is not listed again; a device
        // that never had a name (never valid) leaves without being announced.
        [Fact]
        public void TheRegistryListsOnlyLoadedDevicesOnceAndAnnouncesOnlyValidOnes()
        {
            TestMenu.Start();
            var registry = DanteDevicesRegistryViewModel.Instance;
            var announced = 0;
            registry.ValidDevicesCollectionChanged += (s, e) => Interlocked.Increment(ref announced);

            Assert.True(new BadBoxClassificationHandler().HandleClassificationAtIndex(new Classification("Bad box"), 5));
            StageBoxes.HandleClassificationAtIndex(new Classification("Stage box"), 7);
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == 7)));
            Assert.DoesNotContain(registry.All, d => d.Index == 5);

            var device = registry.All.Single(d => d.Index == 7);
            registry.Add(device);
            TestMenu.OnUi(() => { });
            Assert.Single(registry.All, d => d.Index == 7);

            StageBoxes.ClearDeviceAtIndex(7);
            Assert.True(TestMenu.Eventually(() => !registry.All.Contains(device)));
            Assert.Equal(0, Volatile.Read(ref announced));
        }
    }
}
