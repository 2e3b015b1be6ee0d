using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice.GenericControl.Reporting;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.StatusBarLib;
using Xunit;
using Redundancy = PRIRORA.NetworkTypes.IODevice.Redundancy;

namespace PRIRORA.IODevice.GenericControl.Tests
{
    /// <summary>A redundant port whose redundancy the test sets.</summary>
    internal sealed class RedundantPort : IHasRedundancy
    {
        public string SystemName => "PortA";
        public string UserFriendlyName => "Port A";
        public int GlobalIndex => 0;
        public Redundancy Redundancy { get; private set; }
        public void UpdateRedundancyStatus(RedundancyStatus newRedundancyStatus) => Set(Redundancy.IsEnabled, newRedundancyStatus);

        public void Set(bool enabled, RedundancyStatus status, bool readOnly = false)
        {
            Redundancy = new Redundancy { IsEnabled = enabled, RedundancyStatus = status, IsReadOnly = readOnly };
            RedundancyChanged?.Invoke(this, new RedundancyEventArgs(Redundancy));
        }

        public event EventHandler<RedundancyEventArgs> RedundancyChanged;
    }

    public class DeviceFunctionsTests
    {
        /// <summary>What the status bar shows.</summary>
        private static readonly Control StatusBarLine;

        static DeviceFunctionsTests()
        {
            GC.KeepAlive(Program.Monitor);
            StatusBar.Instance.Initialise("Status Bar", AssignerRegularity.Global, 0);
            StatusBarLine = TestAssigner.Assign("Status Bar", AssignerRegularity.Global, 0);
        }

        // A device that joins the host gets its functions: its name is shown, and a name sent
        // from a control renames the device.
        [Fact]
        public void ADevicesNameIsShownAndANameFromAControlRenamesIt()
        {
            var device = TestDevice.Attach(Program.Host, 0, "serial-0");
            var name = TestAssigner.Assign("DeviceName", Program.Devices, 1);

            Assert.Contains(0, Program.Monitor.ControlledIndices);
            Assert.Equal(device.Name, ((TextValueEventArgs)name.Shown).TxtValue);

            name.Send(new TextValueEventArgs("Stage left"));
            Assert.Equal("Stage left", device.Name);
            Assert.Equal("Stage left", ((TextValueEventArgs)name.Shown).TxtValue);
        }

        // Clear all attention, turned on, sends one clear to a device's clear attention parameter,
        // which then falls back to off; turned off, it clears nothing.
        [Fact]
        public void ClearAllAttentionSendsOneClearToEachRegisteredDevice()
        {
            var device = TestDevice.Attach(Program.Host, 1, "serial-1");
            device.Written.Clear(); // the device's own write of its starting value
            var controller = Program.Monitor.GetDeviceControllerForHostingIndex(1).GetParameterControllerForParameter(device.NetClearAttention);
            Assert.IsType<ClearAttentionLedsParameterController>(controller);
            var clearAttention = (BoolGenericFunction)controller.GenericFunction;
            GlobalClearAllAttentionLedsFunction.Instance.RegisterAttentionLedsClearingFunction(clearAttention);
            var clearAll = TestAssigner.Assign("ClearAllAttentionLeds", AssignerRegularity.Always, 0);

            clearAll.Send(SwitchValueEventArgs.Release);
            Assert.Empty(device.Written);

            clearAll.Send(SwitchValueEventArgs.On);
            Assert.Equal(new ushort[] { 1, 0 }, device.Written);
            Assert.False(clearAttention.CurrentBoolValue.BoolValue);
        }

        // A device that leaves keeps its index's functions, shown as having no hardware; the
        // device that comes back at that index takes over the same functions.
        [Fact]
        public void ADeviceThatComesBackAtItsIndexGetsTheSameFunctions()
        {
            var first = TestDevice.Attach(Program.Host, 2, "serial-2a");
            var deviceController = Program.Monitor.GetDeviceControllerForHostingIndex(2);
            var clearAttention = deviceController.GetParameterControllerForParameter(first.NetClearAttention);
            var name = TestAssigner.Assign("DeviceName", Program.Devices, 3);

            Assert.Equal(DeviceCollection.Result.Success, Program.Host.HostedDevices.Remove(first, DeviceCollection.RemovalPolicy.Force));
            Assert.Null(deviceController.Device);
            Assert.Contains(2, Program.Monitor.ControlledIndices);
            Assert.Equal(OutputValidity.NoHardware, name.Prepares.Last().OutputValid);
            Assert.Null(deviceController.GetParameterControllerForParameter(first.NetClearAttention));

            var second = TestDevice.Attach(Program.Host, 2, "serial-2b");
            Assert.Same(deviceController, Program.Monitor.GetDeviceControllerForHostingIndex(2));
            Assert.Same(second, deviceController.Device);
            Assert.Same(clearAttention, deviceController.GetParameterControllerForParameter(second.NetClearAttention));
            Assert.Equal(OutputValidity.Valid, name.Prepares.Last().OutputValid);
        }

        // Accepting a conflicting device puts it in place and tells the operator; an action with
        // no conflict left tells nothing; any other value is refused.
        [Fact]
        public void ResolvingAConflictIsReportedAndNoConflictIsNot()
        {
            var host = new TestDevicesHost();
            TestDevice.Attach(host, 0, "serial-c1");
            // DeviceCollection's warning that the index is taken passes a null format (its "default"
            // event id binds to SeverityTraceSource's format overload) and would throw, so it is
            // not traced here.
            var level = DeviceCollection.Trace.Switch.Level;
            DeviceCollection.Trace.Switch.Level = SourceLevels.Error;
            var conflicting = TestDevice.Attach(host, 0, "serial-c2");
            DeviceCollection.Trace.Switch.Level = level;
            new ResolveDeviceConflictAssignerFunction(AssignerRegularity.Midi, 9, 0, host);
            var resolve = TestAssigner.Assign("ResolveDeviceConflict", AssignerRegularity.Midi, 9);

            resolve.Send(new DeviceConflictValueEventArgs { Index = 0, Action = Conflict.Action.Accept });
            Assert.Same(conflicting, host.HostedDevices.GetDevice(0));
            Assert.Equal(new[] { $"Device conflict at {host} was resolved by action \"Accept\"" }, resolve.Messages);

            resolve.Send(new DeviceConflictValueEventArgs { Index = 0, Action = Conflict.Action.Reject });
            Assert.Single(resolve.Messages);

            Assert.Throws<ArgumentException>(() => resolve.Send(new TextValueEventArgs("Accept")));
        }

        // Settings sent for a device are applied to it; settings it refuses are reported on the
        // status bar, not thrown, and settings for an index with no device are dropped.
        [Fact]
        public void SettingsADeviceRefusesAreReportedOnTheStatusBar()
        {
            var host = new TestDevicesHost();
            var device = TestDevice.Attach(host, 0, "serial-s1");
            new ChangeDeviceSettingsAssignerFunction(AssignerRegularity.Midi, 8, 0, host.HostedDevices);
            var change = TestAssigner.Assign("ChangeDeviceSettings", AssignerRegularity.Midi, 8);
            StatusBarLine.Messages.Clear();

            change.Send(new DeviceIOSettingsValueEventArgs { DeviceIndex = 0, Settings = new DeviceSettings { Name = "Booth" } });
            Assert.Equal("Booth", device.Name);
            change.Send(new DeviceIOSettingsValueEventArgs { DeviceIndex = 0, Settings = "Booth" });
            change.Send(new DeviceIOSettingsValueEventArgs { DeviceIndex = 5, Settings = "Booth" });
            Assert.Equal(new[] { "Failed to apply settings to device." }, StatusBarLine.Messages);
        }

        // The first redundancy seen is only recorded; then a port becoming active is warned of and
        // redundancy switched off is told, unless the setting is read-only.
        [Fact]
        public void RedundancyChangesAreReportedAfterTheFirstState()
        {
            var port = new RedundantPort();
            new RedundancyReporter(port);
            StatusBarLine.Messages.Clear();

            port.Set(true, RedundancyStatus.Active);
            port.Set(true, RedundancyStatus.Dormant);
            port.Set(true, RedundancyStatus.Active);
            port.Set(false, RedundancyStatus.Dormant);
            port.Set(true, RedundancyStatus.Dormant, readOnly: true);

            Assert.Equal(new[] { "Port A has become the active resource in its redundant pair.", "Redundancy has been disabled on Port A." },
                         StatusBarLine.Messages);
        }
    }
}
