/*
 * Applies a batch of device settings to one device host through the device manager. Input checks
 * the event type and walks the settings in order. A setting whose classification is None clears
 * the device at its index, and any other setting forces that device onto the host. Clears use the
 * MarkForRemoval policy and report their outcome both to the status bar and to the trace. Force
 * results are only traced.
 */
using PRIRORA.AssignerLib;
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using System;
using System.Diagnostics;

namespace BulkIO.GenericControl
{
    /// \ingroup BulkIO
    /// \ingroup Assigner
    internal sealed class SetDeviceAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// The host whose Id and device slots every force and clear is aimed at.
        /// </summary>
        private readonly IHostsDevices _host;
        private readonly DeviceManager _deviceManager;

        public SetDeviceAssignerFunction(AssignerRegularity regularity, int regular, int index, IHostsDevices host, DeviceManager deviceManager)
            : base("SetDevice", regularity, regular, index, DisplayAs.ShowImageForm, null, InputValidity.Valid, OutputValidity.Invalid, DisplayUnits.None,
            LedColourType.Green3OrDefault, true)
        {
            _host = host;
            _deviceManager = deviceManager;
        }

        public const int PrimaryVersion = 0;
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource(
        "SetDeviceAssignerFunction", SourceLevels.Information);

        /// <summary>
        /// A null index maps to slot 0, so a setting with no index acts on the first device.
        /// </summary>
        private static int IndexOrDefault(int? index)
        {
            if (!index.HasValue) return 0;
            return index.Value;
        }

        /// <summary>
        /// Any args type other than DevicesSettingsValueEventArgs throws, and none of the batch is
        /// applied.
        /// </summary>
        protected override void Input(ValueEventArgs valueEventArgs)
        {
            if (!(valueEventArgs is DevicesSettingsValueEventArgs deviceSettings))
                throw new ArgumentException("Unexpected event args type", nameof(valueEventArgs));

            foreach (var device in deviceSettings.DevicesSettings)
            {
                SetDevice(device);
            }
        }

        /// <summary>
        /// Exceptions are traced and swallowed here, so one bad setting does not stop the later
        /// settings in the Input loop.
        /// </summary>
        private void SetDevice(DeviceSettings newSetting)
        {
            try
            {
                if (newSetting.Classification.Equals(Classification.None))
                {
                    ClearDevice(newSetting.Index);
                }
                else
                {
                    ForceDevice(newSetting);
                }
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, (int)TraceId.Unspecified, "Error setting device {0}: {1}", newSetting, e);
            }
        }

        private void ForceDevice(DeviceSettings newSetting)
        {
            // ForceDevice reports success as a bool, and only the wording of the trace line
            // changes with it.
            var forced = _deviceManager.ForceDevice(newSetting, _host.Id);
            if (forced)
            {
                var index = IndexOrDefault(newSetting.Index);
                Trace.TraceEvent(TraceEventType.Information, (int)TraceId.Unspecified, "Forced \"{0}\" at {1}.{2}",
                    newSetting.Classification, _host, index);
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Information, (int)TraceId.Unspecified, "Failed to force \"{0}\" at {1}.{2}",
                    newSetting.Classification, _host, IndexOrDefault(newSetting.Index));
            }
        }

        private void ClearDevice(int? index)
        {
            // The index goes through IndexOrDefault before the ushort cast, so a null index
            // becomes slot 0.
            var targetDeviceIndex = (ushort)IndexOrDefault(index);
            var targetDevice = _host.GetDeviceAtIndex(targetDeviceIndex);
            // An empty slot returns silently, with no status message and no trace.
            if (targetDevice == null) return;

            // Classification and name are captured before the clear, while the device can still be
            // read.
            var name = string.Format("{0} (\"{1}\")", targetDevice.Classification, targetDevice.Name);

            string fullStringValue;
            // Uses MarkForRemoval, unlike the EvenIfInitialised policy of the other SetDevice
            // class.
            if (_deviceManager.ClearDevice(_host.Id, targetDeviceIndex, DeviceCollection.RemovalPolicy.MarkForRemoval))
            {
                fullStringValue = string.Format("Cleared {0} at {1}.{2}", name, _host, targetDeviceIndex);
                // Success goes to the status bar as a plain message and is traced at Information.
                // Failure below becomes a warning message traced at Warning.
                SendMessage(new MsgEventArgs(fullStringValue));
                Trace.TraceEvent(TraceEventType.Information, (int)TraceId.Unspecified, fullStringValue);
            }
            else
            {
                var message = string.Format("Failed to clear \"{0}\"", targetDevice);
                SendMessage(new WarningMsgEventArgs(message));
                Trace.TraceEvent(TraceEventType.Warning, (int)TraceId.Unspecified, message);
            }
        }
    }
}
