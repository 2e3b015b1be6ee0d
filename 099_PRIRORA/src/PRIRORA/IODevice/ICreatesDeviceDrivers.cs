namespace PRIRORA.IODevice
{
    using IONet;
    using NetworkTypes.IODevice;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Implemented by a device driver that can create other device drivers in a given device family.
    /// </summary>
    public interface ICreatesDeviceDrivers
    {
        /// <summary>
        /// The supported device classifications that the host can create device drivers of.
        /// </summary>
        Dictionary<Classification, Type> SupportedClassifications { get; }

        /// <summary>
        /// Creates a device driver of the specified type at the specified host index.
        /// </summary>
        /// <param name="deviceType">The type of the device driver to instantiate.</param>
        /// <param name="host">The host of the new device driver.</param>
        /// <param name="indexOnHost">The index of the new device driver on the host.</param>
        /// <returns>The device driver.</returns>
        DeviceDriverBase CreateDeviceDriver(Type deviceType, IHostsDevices host, int indexOnHost);
    }
}
