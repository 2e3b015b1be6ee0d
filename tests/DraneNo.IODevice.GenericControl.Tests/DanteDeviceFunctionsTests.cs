using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DraneNo.IODevice.GenericControl.Snmp;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.Grouping;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemHealthMonitor;
using Xunit;

namespace PRIRORA.DraneNo.IODevice.GenericControl.Tests
{
    public class DanteDeviceFunctionsTests
    {
        /// <summary>A function of a device that a test shows values through.</summary>
        private sealed class DeviceFunction : OutputOnlyAssignerFunction
        {
            public DeviceFunction(string name, int regular, int index = 0)
                : base(new FunctionId(name, AssignerRegularity.DanteDevices, regular, index), DisplayAs.String, null) { }
        }

        private static OwnershipState Shown(Control control) => ((EnumValueEventArgs<OwnershipState>)control.Shown).EnumValue;

        // A Dante device's ownership parameter gets, from the driver composer's factory, an ownership
        // function and its switch: pressing the switch asks the device to be owned here, pressed
        // again to be released; another console taking it shows as "Take" and is not answered.
        [Fact]
        public void ADevicesOwnershipSwitchTakesAndReleasesIt()
        {
            Program.Start();
            var device = new DeviceValue<OwnershipState>(OwnershipState.NotOwned);
            // As the devices monitor's controller of the device at host index 0 connects it.
            new ParameterRangeController(new FunctionIdFactory(AssignerRegularity.DanteDevices, 1, 0))
                .ConnectParameters(null, new Parameter[] { new EnumParameter<OwnershipState>("LocalOwnership", device) });
            var ownership = TestAssigner.Assign(new FunctionId("LocalOwnership.Switch", AssignerRegularity.DanteDevices, 1, 0));

            ownership.Send(SwitchValueEventArgs.Press);
            Assert.Equal(new[] { OwnershipState.Mine }, device.Requests.ToArray());
            device.Report(OwnershipState.Mine);
            Assert.Equal(LedStatus.On, ((LedValueEventArgs)ownership.Shown).LedStatus);
            Assert.Equal("Release", ownership.Legend);

            ownership.Send(SwitchValueEventArgs.Press);
            Assert.Equal(new[] { OwnershipState.Mine, OwnershipState.NotOwned }, device.Requests.ToArray());
            device.Report(OwnershipState.OwnedByOther);
            Assert.Equal("Take", ownership.Legend);
            Assert.Equal(2, device.Requests.Count);
        }

        // A device's health comes from its functions (those of regular host index + 1): its name, a
        // lit PSU light as a failed supply, an empty address as a link down; it is published only
        // once selected, and a device that goes away is reported unknown.
        [Fact]
        public void ADevicesHealthIsGatheredFromItsFunctionsAndPublishedOnlySelected()
        {
            Program.Start();
            var name = new DeviceFunction("DeviceName", 7);
            var psu1 = new DeviceFunction("Tempest.Psu.Status", 7, 1);
            var psu2 = new DeviceFunction("Tempest.Psu.Status", 7, 2);
            var addresses = new DeviceFunction("DeviceIpAddresses", 7);
            var health = new DanteDeviceHealthInfo(new HostID(42), 6, 2);

            name.SendToDisplays(new TextValueEventArgs("Stage left"));
            psu1.SendToDisplays(LedValueEventArgs.On);
            psu2.SendToDisplays(LedValueEventArgs.Off);
            addresses.SendToDisplays(new StringListValueEventArgs(new System.Collections.Generic.List<string> { "127.0.0.1", "" }));

            var data = health.GetHealthData();
            Assert.Equal(("Stage left", SysHealthStatus.Bad, SysHealthStatus.Good, SysHealthStatus.Good, SysHealthStatus.Bad),
                (data.DeviceName, data.PsuStatusA, data.PsuStatusB, data.NetworkStatusA, data.NetworkStatusB));
            Assert.False(health.IsSelectedForPublishing);
            health.SetIsDevicePublishingSnmpValue(true);
            Assert.True(health.IsSelectedForPublishing);

            health.ResetData();
            data = health.GetHealthData();
            Assert.Equal((string.Empty, SysHealthStatus.Unknown, SysHealthStatus.Unknown), (data.DeviceName, data.PsuStatusA, data.NetworkStatusA));
        }

        // The ownership switch holds only on/off: a device owned by another console, then reporting
        // no owner, is shown ("Take", then "Own") without any request going back to it.
        [Fact]
        public void AnOwnershipSwitchShowsOtherOwnersWithoutReleasingTheDevice()
        {
            Program.Start();
            var device = new DeviceValue<OwnershipState>(OwnershipState.OwnedByOther);
            var id = new FunctionId("LocalOwnership", AssignerRegularity.Midi, 3, 0);
            var controller = new LocalOwnershipStateParameterController(new LocalOwnershipStateGenericFunction(id, AutoSection.None));
            var control = TestAssigner.Assign(id);

            controller.Map(new EnumParameter<OwnershipState>("LocalOwnership", device));
            Assert.Equal("Take", control.Legend);
            device.Report(OwnershipState.NotOwned);
            device.Report(OwnershipState.Error);
            Assert.Equal("Own", control.Legend);
            Assert.Empty(device.Requests);

            control.Send(SwitchValueEventArgs.Press);
            Assert.Equal(new[] { OwnershipState.Mine }, device.Requests.ToArray());
        }

        // A group's ownership action shows what its enabled slaves have: all owned here, any owned
        // by another console, else a mix; a slave whose device has gone is left out.
        [Fact]
        public void AGroupsOwnershipActionShowsWhatItsEnabledSlavesHave()
        {
            Program.Start();
            var group = new Group();
            var master = new LocalOwnershipActionAssignerFunction(new FunctionId("LocalOwnershipAction", AssignerRegularity.BasicPortGroup, 1, 0), null);
            ((IMasterSlaveGroupingComponent)master).MasterSlaveGroupingProvider = group;
            var shown = TestAssigner.Assign(master.Id);
            var devices = new[] { new DeviceValue<OwnershipState>(OwnershipState.Mine), new DeviceValue<OwnershipState>(OwnershipState.Mine) };
            var controllers = devices.Select((device, i) =>
            {
                var controller = new LocalOwnershipStateParameterController(new LocalOwnershipStateGenericFunction(
                    new FunctionId("LocalOwnership", AssignerRegularity.BasicPortGroupSlave, 1, i), AutoSection.None));
                var slave = new LocalOwnershipActionAssignerFunction(new FunctionId("LocalOwnershipAction", AssignerRegularity.BasicPortGroupSlave, 1, i), controller);
                var slaveGroup = new Group();
                slaveGroup.MastersList.Add(master);
                ((IMasterSlaveGroupingComponent)slave).MasterSlaveGroupingProvider = slaveGroup;
                group.SlavesList.Add(slave);
                controller.Map(new EnumParameter<OwnershipState>("LocalOwnership", device));
                return controller;
            }).ToArray();

            Assert.Equal(OwnershipState.Mine, Shown(shown));
            devices[1].Report(OwnershipState.OwnedByOther);
            Assert.Equal(OwnershipState.OwnedByOther, Shown(shown));
            devices[1].Report(OwnershipState.NotOwned);
            Assert.Equal(OwnershipState.Error, Shown(shown));
            controllers[1].Unmap();
            Assert.Equal(OwnershipState.Mine, Shown(shown));
        }

        // A group master's owner name is its slaves' one name, or "?" when they differ.
        [Fact]
        public void AGroupMastersOwnerNameIsItsSlavesNameOrAQuestionMark()
        {
            Program.Start();
            var master = new GroupedOwnerNameParameterController(new FunctionId("OwnerName", AssignerRegularity.BasicPortGroup, 2, 0));
            var shown = TestAssigner.Assign(new FunctionId("OwnerName", AssignerRegularity.BasicPortGroup, 2, 0));
            var devices = new[] { new DeviceValue<string>("DESK A"), new DeviceValue<string>("DESK A") };
            for (int i = 0; i < devices.Length; i++)
            {
                var slave = new GroupedOwnerNameParameterController(new FunctionId("OwnerName", AssignerRegularity.BasicPortGroupSlave, 2, i));
                ((GenericFunctionLib.MasterSlaveGenericGrouping)slave.GenericFunction.GenericGrouping).AddMaster(master.GenericFunction);
                slave.Map(new OwnerNameParameter("OwnerName", devices[i]));
            }

            Assert.Equal("DESK A", ((TextValueEventArgs)shown.Shown).TxtValue);
            devices[1].Report("DESK B");
            Assert.Equal("?", ((TextValueEventArgs)shown.Shown).TxtValue);
        }
    }
}
