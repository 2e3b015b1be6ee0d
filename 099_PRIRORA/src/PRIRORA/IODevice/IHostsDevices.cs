namespace PRIRORA.IODevice
{
    using IONet;
    using NetworkTypes.IODevice;
    using UtilsLib;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Describes a component that has devices hosted on it.
    /// </summary>
    public interface IHostsDevices
    {
        /// <summary>
        /// Identifies this host among others.
        /// </summary>
        int Id { get; }

        Container Services { get; }

        NetworkStatus NetworkStatus { get; }

        IEnumerable<Classification> SupportedClassifications { get; }

        /// <summary>
        /// Devices currently attached to this host through AttachDevice.
        /// </summary>
        DeviceCollection HostedDevices { get; }

        /// <summary>
        /// Devices that clash with hosted ones and are kept apart from HostedDevices.
        /// </summary>
        DeviceCollection ConflictingDevices { get; }

        /// <summary>
        /// The host decides the name given to each device driver it hosts.
        /// </summary>
        string BuildDeviceName(DeviceDriverBase deviceDriver);

        /// <summary>
        /// Raised when the network status of this host changes.
        /// </summary>
        event EventHandler NetworkStatusChanged;

        /// <summary>
        /// Raised when SupportedClassifications changes.
        /// </summary>
        event EventHandler<DeviceClassificationsEventArgs> SupportedClassificationsChanged;

        /// <summary>
        /// The index is the position on the host, as in ICreatesDeviceDrivers.CreateDeviceDriver.
        /// </summary>
        DeviceDriverBase GetDeviceAtIndex(int index);

        /// <summary>
        /// Adds a device to the list of hosted devices.
        /// </summary>
        /// <param name="newDevice">The new device to add to the driver.</param>
        /// <returns>Whether or not the device was successfully added.</returns>
        bool AttachDevice(DeviceDriverBase newDevice);
    }
}
