using PRIRORA.NetworkTypes.IODevice;
using System.Diagnostics;

namespace PRIRORA.IODevice {
    using System;

    /// <summary>
    /// Automatically disposes of auto-detected unused devices when they go Offline.
    /// </summary>
    public sealed class DevicesAutoDisposer {
        public DevicesAutoDisposer(DeviceCollection deviceCollection)
        {
            m_DeviceCollection = deviceCollection;
            // The subscription is never removed, so this object lives as long as the collection it
            // watches.
            m_DeviceCollection.SettingsChanged += DeviceCollectionOnSettingsChanged;
        }

        /// <summary>
        /// Disposes of a this device if auto-detected AND Offline (i.e. discovered but not used)
        /// </summary>
        private void DisposeOfDevice(DeviceDriverBase device)
        {
            // Try leaves a device in place if it cannot be removed; it is disposed only after a
            // successful removal, so nothing still held by the collection gets disposed.
            if (m_DeviceCollection.Remove(device, DeviceCollection.RemovalPolicy.Try) == DeviceCollection.Result.Success)
            {
                device.Dispose();
            }
            else
            {
                DeviceCollection.Trace.TraceEvent(TraceEventType.Warning, 0, "{0} Auto-detected device went offline but still could not be removed", this);
            }
        }

        /// <summary>
        /// Inspects the device based on its changed settings and disposes of those that are auto-detected and are Offline.
        /// </summary>
        private void DeviceCollectionOnSettingsChanged(object sender, SettingsEventArgs settingsEventArgs)
        {
            // Only DeviceSettings with an index can be looked up; any other settings change is
            // ignored.
            if (!(settingsEventArgs.Settings is DeviceSettings settings) || !settings.Index.HasValue) return;

            DeviceDriverBase device = m_DeviceCollection.GetDevice(settings.Index.Value);
            
            // The device may already have left the collection by the time the event arrives.
            if (device == null) return;

            // Manually added devices and online devices are kept, whatever their settings change
            // was.
            if (device.WasAutoDetected && !device.IsOnline) DisposeOfDevice(device);
        }

        private readonly DeviceCollection m_DeviceCollection;
    }
}
