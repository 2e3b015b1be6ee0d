/*
 * Connects one MADI port driver to the assigner functions and to show-file snapshots.
 * MakeRootsSetable must run first: it creates the port's functions and reporters, adds device
 * functions on main-DSP primary ports, and records the starting configuration. Only the
 * signal-lock and active-redundant-port functions are kept, so only those two respond to
 * Enable/DisableStatusReporting. Change tracking compares two stored configurations:
 * CurrentSnapshot refreshes one, and ResetDataChanged copies it into the other. Loading a snapshot
 * creates devices through the optional DeviceManager; clearing removes devices and turns
 * redundancy off.
 */
using BulkIO.GenericControl;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.BulkIO.GenericControl.Reporting;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.GenericControl.Reporting;
using PRIRORA.IONet;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.BulkIO.GenericControl
{
    public class MadiPortController : ISnapshotable<PortConfiguration>
    {
        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("BulkIO.GenericControl.MadiPortController", SourceLevels.Information);

        /// <summary>
        /// These suffixes are joined to the driver prefix by FunctionNameBuilder, so primary and
        /// secondary ports get distinct names.
        /// </summary>
        private static readonly FunctionNameBuilder PortSignalLockNameBuilder = new FunctionNameBuilder("MadiPortSignalLock");
        private static readonly FunctionNameBuilder PortSampleRateNameBuilder = new FunctionNameBuilder("PortSampleRate");
        private static readonly FunctionNameBuilder PeripheralSampleRateNameBuilder = new FunctionNameBuilder("PeripheralSampleRate");
        private static readonly FunctionNameBuilder ActiveRedundantPortNameBuilder = new FunctionNameBuilder("ActiveRedundantPort");

        private readonly MadiPortDriver madiPortDriver;
        /// <summary>
        /// Holds only the functions whose output validity status reporting switches. The other
        /// functions made in MakeRootsSetable are not listed here.
        /// </summary>
        private readonly List<AssignerFunction> functions = new List<AssignerFunction>();
        /// <summary>
        /// May be null. Device functions, device loading and device clearing are then skipped.
        /// </summary>
        private readonly DeviceManager deviceManager;
        /// <summary>
        /// Configuration read by the latest CurrentSnapshot, setup or clear.
        /// </summary>
        private PortConfiguration lastSnapshot;
        /// <summary>
        /// Value at the last ResetDataChanged. It is null until MakeRootsSetable runs, so
        /// DataChanged needs setup first.
        /// </summary>
        private PortConfiguration lastSnapshotTaken;
        private RedundancyEnabledStateFunction redundancyEnabledStateFunction;

        public MadiPortController(MadiPortDriver madiPortDriver, DeviceManager deviceManager = null)
        {
            this.madiPortDriver = madiPortDriver;
            this.deviceManager = deviceManager;
        }

        internal MadiPortDriver MadiPortDriver
        {
            get { return madiPortDriver; }
        }

        public RedundancyEnabledStateFunction RedundancyEnabledStateFunction
        {
            get { return redundancyEnabledStateFunction; }
            private set { redundancyEnabledStateFunction = value; }
        }

        internal void MakeRootsSetable()
        {
            AssignerRegularity regularity;
            int regular;
            int index;
            // The same regularity, regular and index are used for every function on this port.
            madiPortDriver.GetAssignerFunctionArguments(out regularity, out regular, out index);

            functions.AddRange(new AssignerFunction[]
            {
                new SignalLockAssignerFunction(
                    PortSignalLockNameBuilder.BuildFunctionName(madiPortDriver),
                    regularity,
                    regular,
                    index,
                    madiPortDriver),

                new RedundancyAssignerFunction(
                    new FunctionId(
                        ActiveRedundantPortNameBuilder.BuildFunctionName(madiPortDriver),
                        regularity, regular, index),
                    madiPortDriver)
            });

            // Not added to functions, so status reporting does not switch it. The same holds for
            // the second sample-rate function and the reporters below.
            new SampleRateAssignerFunction(
                PortSampleRateNameBuilder.BuildFunctionName(madiPortDriver),
                regularity, regular, index,
                madiPortDriver);

            new SampleRateAssignerFunction(
                PeripheralSampleRateNameBuilder.BuildFunctionName(madiPortDriver),
                regularity, regular, index,
                madiPortDriver.PeripheralSampleRateProvider);

            new RedundancyReporter(madiPortDriver);
            new UnsafeMadiPortRedundancyReporter(madiPortDriver);

            // Host-index parity decides main or backup. Pairing with the partner port is done
            // separately by LinkMainAndBackupFunctions.
            RedundancyEnabledStateFunction = RedundancyEnabledStateFunctionFactory.Create(
                madiPortDriver, regular, index);

            SetupDigitalAudioDeviceAssignerFunctions();

            // Both fields start equal, so DataChanged is false right after setup.
            lastSnapshotTaken = lastSnapshot = madiPortDriver.Configuration;
        }

        private void SetupDigitalAudioDeviceAssignerFunctions()
        {
            // Device functions need both a device manager and a main-DSP primary port. Any other
            // port returns early without them.
            if (deviceManager == null)
            {
                return;
            }

            MainDspCorePrimaryMadiPortDriver primaryMadiPortDriver = madiPortDriver as MainDspCorePrimaryMadiPortDriver;
            if (primaryMadiPortDriver == null)
            {
                return;
            }

            AssignerRegularity regularity;
            int regular, index;
            primaryMadiPortDriver.GetAssignerFunctionArguments(out regularity, out regular, out index);

            BulkIODevicesHost bulkIoDevicesHost = primaryMadiPortDriver.DevicesHost;
            DeviceCollection devices = bulkIoDevicesHost.HostedDevices;

            new SupportedDeviceClassificationsAssignerFunction(regularity, regular, index, bulkIoDevicesHost);
            new DevicesSettingsAssignerFunction(regularity, regular, index, devices);
            new ConflictingDevicesSettingsAssignerFunction(regularity, regular, index, bulkIoDevicesHost.ConflictingDevices);
            new ResolveDeviceConflictAssignerFunction(regularity, regular, index, bulkIoDevicesHost);
            new SetDeviceAssignerFunction(regularity, regular, index, bulkIoDevicesHost, deviceManager);
            new ChangeDeviceSettingsAssignerFunction(regularity, regular, index, devices);
            new DeviceFirmwareAssignerFunction(regularity, regular, index, devices);
        }

        public void EnableStatusReporting()
        {
            EnableDisableReporting(OutputValidity.Valid);
        }

        public void DisableStatusReporting()
        {
            EnableDisableReporting(OutputValidity.Invalid);
        }

        private void EnableDisableReporting(OutputValidity validity)
        {
            foreach (AssignerFunction function in functions)
            {
                function.SetOutputValidity(validity, true);
            }
        }

        private void CreateDevices(IEnumerable<DeviceSettings> devicesSettings)
        {
            if (devicesSettings == null)
            {
                return;
            }

            DeviceManager deviceManager = this.deviceManager;
            if (deviceManager == null)
            {
                return;
            }

            // Skips null entries and entries with no classification. Each device is loaded against
            // this port's GlobalIndex.
            foreach (DeviceSettings deviceSettings in devicesSettings.Where(ds => ds != null && ds.Classification != null))
            {
                deviceManager.LoadDevice(deviceSettings, madiPortDriver.GlobalIndex);
            }
        }

        public void ClearAllDevices(DeviceCollection.RemovalPolicy removalPolicy = DeviceCollection.RemovalPolicy.CleanDevice)
        {
            // Only primary ports clear devices here; other ports do nothing.
            // ClearSnapshotableData, by contrast, clears on any port type.
            PrimaryMadiPortDriver primaryMadiPortDriver = madiPortDriver as PrimaryMadiPortDriver;

            if (primaryMadiPortDriver != null)
            {
                deviceManager?.ClearAllDevices(primaryMadiPortDriver.GlobalIndex, removalPolicy);
            }
        }

        public bool DataChanged
        {
            // Driver changes show only after CurrentSnapshot is read. For example, setup stores A
            // in both fields; once CurrentSnapshot reads B, this is true until ResetDataChanged
            // copies B over.
            get { return !lastSnapshotTaken.Equals(lastSnapshot); }
        }

        public void ResetDataChanged()
        {
            lastSnapshotTaken = lastSnapshot;
        }

        public PortConfiguration CurrentSnapshot
        {
            // Reading has a side effect: it records the configuration as lastSnapshot, which
            // DataChanged then compares.
            get { return lastSnapshot = madiPortDriver.Configuration; }
        }

        /// <summary>
        /// A null argument throws. Null DevicesSettings loads nothing, existing devices are not
        /// removed first, and the result is always true.
        /// </summary>
        public bool LoadSnapshot(PortConfiguration portConfiguration)
        {
            if (portConfiguration == null) { throw new ArgumentNullException("portConfiguration"); }

            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "LoadSnapshot on {0}", madiPortDriver);

            DeviceSettings[] devices = portConfiguration.DevicesSettings;

            if (devices != null)
            {
                CreateDevices(devices);
            }

            return true;
        }

        public void ClearSnapshotableData()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ClearSnapshotableData on {0}", madiPortDriver);

            // Uses KeepDevice rather than ClearAllDevices' default CleanDevice. It then turns
            // redundancy off and sets both snapshots to the resulting configuration, so
            // DataChanged becomes false.
            deviceManager?.ClearAllDevices(madiPortDriver.GlobalIndex, DeviceCollection.RemovalPolicy.KeepDevice);
            madiPortDriver.RequestSetRedundancyEnabled(false);
            lastSnapshotTaken = lastSnapshot = madiPortDriver.Configuration;
        }
    }
}
