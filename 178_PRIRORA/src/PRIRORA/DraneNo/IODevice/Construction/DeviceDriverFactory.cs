namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System;

    using DanteFacade;

    using PRIRORA.IODevice;
    using PRIRORA.DraneNo.IODevice;

    /// <summary>
    /// Factory for creating device drivers.
    /// </summary>
    public abstract class DeviceDriverFactory
    {
        /// <summary>
        /// Gets the classification of device to create.
        /// </summary>
        public abstract DanteDeviceClassification DeviceClassification { get; }

        /// <summary>
        /// Gets the type of device driver to create.
        /// </summary>
        public abstract Type DeviceType { get; }

        /// <summary>
        /// Builds a device driver.
        /// </summary>
        /// <param name="host">The host for the <see cref="DeviceDriverBase"/> to create.</param>
        /// <param name="indexOnHost">The index of the device on the host.</param>
        /// <returns>Newly created device driver.</returns>
        protected internal abstract DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost);

        /// <summary>
        /// Convert a Dante Device ID to a Driver Device ID, handling the additional configuration of the id given the classification info in the Device Driver Factory.
        /// </summary>
        /// <param name="danteDeviceId">The Dante Device Id</param>
        /// <returns>The driver device id.</returns>
        public virtual string ConvertDanteDeviceIdToDriverDeviceId(DeviceId danteDeviceId)
        {
            // The default conversion ignores the classification; overrides can make the same Dante
            // id map to different driver ids per factory.
            return DanteDeviceDriver.ConvertDanteDeviceIdToDriverId(danteDeviceId);
        }

    }
}
