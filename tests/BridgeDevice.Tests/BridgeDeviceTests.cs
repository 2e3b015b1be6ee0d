using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using Xunit;

namespace PRIRORA.BridgeDevice.Tests
{
    public class BridgeDeviceTests
    {
        private static DeviceIpAddressesAssignerFunction Ip(int port) => Rig.Function<DeviceIpAddressesAssignerFunction>("BridgeIpAddress", port);

        private static DevicePsuStatusesAssignerFunction Psu(int port) => Rig.Function<DevicePsuStatusesAssignerFunction>("BridgePsuStatus", port);

        // A bridge configured at TDM port 2 is found on the Dante network: the IP addresses function
        // of port 2 (and of no other port) exposes it, until port 2 is configured for another device.
        [Fact]
        public void TheIpAddressesFunctionOfItsPortHoldsAConfiguredBridgeUntilItsConfigurationGoes()
        {
            Rig.Configurations.Devices.Add(new DeviceConfiguration("bridge-a", 2));
            var device = Rig.AddBridge("bridge-a", 1);

            Assert.Same(device, Ip(2).DeviceDriver);
            Assert.DoesNotContain(new[] { 1, 3, 4 }, port => Ip(port).DeviceDriver == device);

            var other = new DeviceConfiguration("bridge-z", 2);
            Rig.Configurations.Devices.RemoveAll(d => d.TdmPortNumber == 2);
            Rig.Configurations.Devices.Add(other);
            Rig.Detector.HandleDualDomainConfigChanged(other);
            Assert.Null(Ip(2).DeviceDriver);
        }

        // The PSU statuses function of the bridge's port shows the statuses of its two supplies once
        // the bridge is found.
        [Fact]
        public void ThePsuStatusesFunctionOfItsPortShowsTheBridgesSupplies()
        {
            var shown = new List<ValueEventArgs>();
            var control = new EventAssignerControl("Psu3");
            control.DisplayChanged += (s, e) => shown.Add(e);
            TestAssigner.Instance.AssignById(control, new FunctionId("BridgePsuStatus", AssignerRegularity.BlacklightPort, 3, 0), AssignerFunctionLocation.Local);
            Rig.Configurations.Devices.Add(new DeviceConfiguration("bridge-p", 3));

            var device = Rig.AddBridge("bridge-p", 2);

            Assert.Same(device, Psu(3).DeviceDriver);
            Assert.Equal(2, shown.OfType<BoolListValueEventArgs>().Last().BoolListValue.Count);
        }

        // A bridge configured outside the TDM ports is held by no function; once its configuration
        // names port 1 it is held there, and it is let go when its driver is removed.
        [Fact]
        public void ABridgeIsHeldOnlyAtAConfiguredPortAndLetGoWhenRemoved()
        {
            Rig.Configurations.Devices.Add(new DeviceConfiguration("bridge-m", 9));
            var device = Rig.AddBridge("bridge-m", 3);
            Assert.DoesNotContain(Enumerable.Range(1, 4), port => Ip(port).DeviceDriver == device || Psu(port).DeviceDriver == device);

            var moved = new DeviceConfiguration("bridge-m", 1);
            Rig.Configurations.Devices.RemoveAll(d => d.DeviceName == "bridge-m");
            Rig.Configurations.Devices.Add(moved);
            Rig.Detector.HandleDualDomainConfigChanged(moved);
            Assert.Same(device, Ip(1).DeviceDriver);
            Assert.Same(device, Psu(1).DeviceDriver);

            Rig.Container.GetExportedValue<PRIRORA.DraneNo.IODevice.Destruction.Purger>().PurgeDevice(device);
            Assert.Null(Ip(1).DeviceDriver);
            Assert.Null(Psu(1).DeviceDriver);
        }

        // A bridge whose configuration moves from port 5 to port 6 is let go at every port when it is removed.
        [Fact]
        public void ABridgeMovedToAnotherPortIsLetGoEverywhereWhenRemoved()
        {
            Rig.Configurations.Devices.Add(new DeviceConfiguration("bridge-r", 5));
            var device = Rig.AddBridge("bridge-r", 4);
            var moved = new DeviceConfiguration("bridge-r", 6);
            Rig.Configurations.Devices.RemoveAll(d => d.DeviceName == "bridge-r");
            Rig.Configurations.Devices.Add(moved);
            Rig.Detector.HandleDualDomainConfigChanged(moved);
            Assert.Same(device, Ip(6).DeviceDriver);

            Rig.Container.GetExportedValue<PRIRORA.DraneNo.IODevice.Destruction.Purger>().PurgeDevice(device);
            Assert.DoesNotContain(Enumerable.Range(1, 6), port => Ip(port).DeviceDriver == device || Psu(port).DeviceDriver == device);
        }
    }
}
