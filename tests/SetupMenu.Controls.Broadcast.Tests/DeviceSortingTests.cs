using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine;
using Xunit;

namespace SetupMenu.Controls.Broadcast.Tests
{
    /// <summary>
    /// The physical device lists' sort orders (PhysicalDevicesConfigurationView's and PhysicalDevicesListView's
    /// by-type and by-name sorting): by type, devices go by classification then name with generic devices last; by
    /// name, ordinally.
    /// </summary>
    public class DeviceSortingTests
    {
        private static RemoteDeviceViewModel Device(string name, string classification)
        {
            return new RemoteDeviceViewModel(new Host(name, new DeviceID(name), new Classification(classification)));
        }

        [Fact]
        public void ByTypeGoesByClassificationThenNameWithGenericDevicesLast()
        {
            var generic = Device("A generic", "Generic");
            var stageboxB = Device("Stage B", "Stagebox");
            var stageboxA = Device("Stage A", "Stagebox");
            var amp = Device("Z amp", "Amp");
            var devices = new object[] { generic, stageboxB, null, stageboxA, amp }.ToList();

            devices.Sort(new DeviceTypeSorter().Compare);

            Assert.Equal(new object[] { null, amp, stageboxA, stageboxB, generic }, devices);
        }

        [Fact]
        public void ByNameIsOrdinalSoCapitalsComeFirst()
        {
            var lower = Device("mic a", "Stagebox");
            var upper = Device("Mic B", "Stagebox");

            Assert.True(new DeviceNameSorter().Compare(upper, lower) < 0);
            Assert.True(new DeviceNameSorter().Compare(lower, upper) > 0);
        }
    }
}
