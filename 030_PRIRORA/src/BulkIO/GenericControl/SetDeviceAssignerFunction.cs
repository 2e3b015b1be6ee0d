/*
 * Applies each device setting in a DevicesSettingsValueEventArgs batch to one device host. A
 * classification of None clears the device at the setting's index, and any other classification
 * forces the device through the device manager. Clears use the EvenIfInitialised removal policy
 * and report the result as short status messages and as trace lines. Force results are only
 * traced. Any exception raised while applying one setting is traced, and the next setting is still
 * applied.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace BulkIO.GenericControl
{
    using IODevice = PRIRORA.NetworkTypes.IODevice;
    using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

    internal sealed class SetDeviceAssignerFunction : AssignerFunction
    {
        public const int DefaultIndex = 0;
        private readonly IHostsDevices devicesHost;
        private readonly DeviceManager deviceManager;

        /// <summary>
        /// Registers as an input-only function: DisplayAs.None and OutputValidity.NoOutput mean
        /// nothing is sent to displays, and InputValidity.AnyChannel accepts input.
        /// </summary>
        public SetDeviceAssignerFunction(
            AssignerRegularity regularity,
            int functionBaseIndex,
            int controlPortIndex,
            IHostsDevices devicesHost,
            DeviceManager deviceManager)
            : base(
                  "SetDevice",
                  regularity,
                  functionBaseIndex,
                  controlPortIndex,
                  DisplayAs.None,
                  null,
                  InputValidity.AnyChannel,
                  OutputValidity.NoOutput,
                  DisplayUnits.None,
                  default(LedColourType),
                  true)
        {
            this.devicesHost = devicesHost;
            this.deviceManager = deviceManager;
        }

        private static readonly SeverityTraceSource tracer =
            new SeverityTraceSource("SetDeviceAssignerFunction", SourceLevels.Information);

        /// <summary>
        /// A null index becomes 0, for example an unindexed setting targets slot 0.
        /// </summary>
        private static int DeviceIndex(int? deviceIndex) => deviceIndex ?? 0;

        /// <summary>
        /// A wrong args type throws before any setting is touched, so a batch is never partly
        /// applied because of its type.
        /// </summary>
        protected override void Input(ValueEventArgs valueEventArgs)
        {
            if (!(valueEventArgs is IODevice.DevicesSettingsValueEventArgs devicesManager))
            {
                throw new ArgumentException("Unexpected event args type", nameof(valueEventArgs));
            }

            foreach (IODevice.DeviceSettings targetList in devicesManager.DevicesSettings)
            {
                ApplyDeviceSetting(targetList);
            }
        }

        /// <summary>
        /// The catch wraps both branches, so a failing force or clear is traced at Error and the
        /// loop in Input continues.
        /// </summary>
        private void ApplyDeviceSetting(IODevice.DeviceSettings deviceSetting)
        {
            try
            {
                if (deviceSetting.Classification.Equals(IODevice.Classification.None))
                {
                    Clear(deviceSetting.Index);
                }
                else
                {
                    Force(deviceSetting);
                }
            }
            catch (Exception ex)
            {
                tracer.TraceEvent(TraceEventType.Error, 0, "Error setting device {0}: {1}", deviceSetting, ex);
            }
        }

        private void Force(IODevice.DeviceSettings deviceSetting)
        {
            // Both outcomes use the same index defaulting, so a failed force with no index is
            // logged as slot 0.
            if (deviceManager.ForceDevice(deviceSetting, devicesHost.Id))
            {
                int target = DeviceIndex(deviceSetting.Index);
                tracer.TraceEvent(TraceEventType.Information, 0, "Forced \"{0}\" at {1}.{2}",
                    deviceSetting.Classification, devicesHost, target);
            }
            else
            {
                tracer.TraceEvent(TraceEventType.Information, 0, "Failed to force \"{0}\" at {1}.{2}",
                    deviceSetting.Classification, devicesHost, DeviceIndex(deviceSetting.Index));
            }
        }

        private void Clear(int? deviceIndex)
        {
            // The host lookup and ClearDevice both take a 16-bit index, so the defaulted value is
            // cast once and reused.
            var deviceIndex16 = (ushort)DeviceIndex(deviceIndex);

            var oldDevice = devicesHost.GetDeviceAtIndex(deviceIndex16);

            // A missing device ends the call quietly, with no message sent.
            if (oldDevice == null)
            {
                return;
            }

            // The old name is built before ClearDevice, because the device is read again only for
            // this text.
            string oldName =
                $"{oldDevice.Classification} (\"{oldDevice.Name}\")";

            // EvenIfInitialised is passed as the removal policy, in contrast to MarkForRemoval in
            // the other SetDevice class.
            if (deviceManager.ClearDevice(
                devicesHost.Id,
                deviceIndex16,
                DeviceCollection.RemovalPolicy.EvenIfInitialised))
            {
                string successMessage = $"Cleared {oldName} at {devicesHost}.{deviceIndex16}";
                // Status messages use the Short duration and an empty Guid, on both the success
                // and the failure path.
                SendMessage(
                    new MsgEventArgs(
                        successMessage,
                        MsgAssignerArgs.StatusMessageDuration.Short,
                        default(System.Guid)));

                tracer.TraceEvent(
                    TraceEventType.Information,
                    0,
                    successMessage);
            }
            else
            {
                // The failure text formats the device object itself rather than the name built
                // above.
                string failureMessage = $"Failed to clear \"{oldDevice}\"";
                SendMessage(
                    new WarningMsgEventArgs(
                        failureMessage,
                        MsgAssignerArgs.StatusMessageDuration.Short,
                        default(System.Guid)));

                tracer.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    failureMessage);
            }
        }
    }
}
