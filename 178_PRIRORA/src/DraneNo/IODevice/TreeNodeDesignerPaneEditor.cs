/*
 * Keeps one diagnostic command level per hosted Dante device under the shared IODevice level. The
 * constructor subscribes to the host's integration and removal events. On integration a level
 * named "D" plus the device's host index is filled with commands and attached; on removal it is
 * detached. A dictionary keyed by host index, guarded by a lock, records the levels so duplicates
 * are refused and removals find their level.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using System.Collections.Generic;

using PRIRORA.UtilsLib;
using PRIRORA.IODevice;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.IODevice.Diagnostics;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Diagnostics;

namespace DraneNo.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class TreeNodeDesignerPaneEditor :ServerBootstrapComponent
    {
        [ImportingConstructor]
        private TreeNodeDesignerPaneEditor(DeviceScopePaneEditor deviceScope)
        {
            ioDeviceLevel = deviceScope;

            var devices = DanteDevicesHost.Instance.HostedDevices;

            // Only devices reported by these events after construction, or passed to the public
            // methods, get a level here.
            devices.HostedDeviceIntegrated += OnHostedDeviceIntegrated;
#pragma warning disable CS0618
            devices.RemovedDevice += OnRemovedDevice;
#pragma warning restore CS0618
        }

        private static string GetLevelName(int index)
        {
            // Index 3 gives "D3"; the invariant culture keeps the digits independent of the
            // current locale.
            return "D" + index.ToString(CultureInfo.InvariantCulture);
        }
        private static string GetLevelDescription(int index)
        {
            return string.Format("Diagnostics for the device at index {0}.", index);
        }

        private static CmdLevel CreateLevel(int index)
        {
            return new CmdLevel(
                    GetLevelName(index),
                    GetLevelDescription(index));
        }

        private static void AddDeviceCommands(CmdLevel cmdLevel, DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(cmdLevel != null, "cmdLevel != null");
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");

            new IndexedDeviceNameCommand(deviceDriver.Host, deviceDriver.IndexOnHost, cmdLevel);
            new IndexedDeviceIoSubmitNameCommand(deviceDriver.Host, deviceDriver.IndexOnHost, cmdLevel);
            // Only drivers that are NodeTreePaneEditors also get a "SerialConnection" sub-level.
            var serialDeviceDriver = deviceDriver as NodeTreePaneEditor;
            if (serialDeviceDriver != null)
            {
                var serialConnectionCmdLevel = new DirectoryStreamPaneEditor(serialDeviceDriver);
                cmdLevel.AddCmd(serialConnectionCmdLevel.CmdLevel);
            }

            // The driver's own commands are added after the shared name commands and any serial
            // sub-level.
            deviceDriver.AddCommands(cmdLevel);
        }

        private void OnHostedDeviceIntegrated(object sender, DeviceEventArgs e)
        {
            // The as cast yields null for a driver that is not a DanteDeviceDriver, which the
            // assert in the called method rejects.
            CheckDiskAndSplitFunction(e.DeviceDriver as DanteDeviceDriver);
        }

        private void OnRemovedDevice(object sender, DeviceEventArgs e)
        {
            JoinDriveAndSplitFunction(e.DeviceDriver as DanteDeviceDriver);
        }

        public bool CheckDiskAndSplitFunction(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            var index = deviceDriver.IndexOnHost;
            lock (deviceLevels)
            {
                // A second integration at the same index returns false and keeps the existing
                // level.
                if (deviceLevels.ContainsKey(index) == true)
                    return false;

                var cmdLevel = CreateLevel(index);
                AddDeviceCommands(cmdLevel, deviceDriver);
                deviceLevels[index] = cmdLevel;

                // The level is recorded and attached while the lock is held, so a removal for the
                // same index cannot run between these steps.
                ioDeviceLevel.ProcessBookmarkAndSplitFunction.AddCmd(cmdLevel);
            }

            return true;
        }

        public bool JoinDriveAndSplitFunction(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            var index = deviceDriver.IndexOnHost;
            lock (deviceLevels)
            {
                // An index with no recorded level returns false and changes nothing.
                if (deviceLevels.TryGetValue(index, out var cmdLevel) == false)
                    return false;

                ioDeviceLevel.ProcessBookmarkAndSplitFunction.RemoveCmd(cmdLevel);
                deviceLevels.Remove(index);
            }

            return true;
        }

        private readonly DeviceScopePaneEditor ioDeviceLevel;
        /// <summary>
        /// Keyed by IndexOnHost; it is also the lock object that serialises adds and removals
        /// coming from the host's events.
        /// </summary>
        private readonly Dictionary<int, CmdLevel> deviceLevels = new Dictionary<int, CmdLevel>();
    }
}
