using System.Collections.Generic;
using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DanteStageBoxGUI.ViewModels.Tests
{
    /// <summary>
    /// The setup menu's monitor of the server's Dante devices (the menu itself as <see cref="TestMenu"/> joins it),
    /// and the server's functions that allocate and classify them.
    /// </summary>
    internal static class Devices
    {
        private static readonly ServerFunction Allocations;
        private static readonly List<int> Allocated = new List<int>();

        static Devices()
        {
            TestMenu.Start();
            Allocations = new ServerFunction(new FunctionId("DanteDevices", AssignerRegularity.IntegerList));
            new RemoteDeviceClassificationMonitor();
        }

        /// <summary>
        /// The server allocates device index <paramref name="index"/> to a device of the classification given: the
        /// view model its handler builds, once the registry lists it.
        /// </summary>
        public static T Device<T>(int index, string classification) where T : DanteDeviceViewModel
        {
            var classified = new ServerFunction("DeviceClassification", index + 1);
            lock (Allocated) Allocated.Add(index);
            Allocations.SendToDisplays(new IntListValueEventArgs(Allocated.ToList()));
            classified.SendToDisplays(new ClassificationsValueEventArgs(new Classification(classification, false)));
            T device = null;
            Assert.True(TestMenu.Eventually(() => (device = DanteDevicesRegistryViewModel.Instance.All.OfType<T>().FirstOrDefault(d => d.Index == index)) != null));
            return device;
        }
    }
}
