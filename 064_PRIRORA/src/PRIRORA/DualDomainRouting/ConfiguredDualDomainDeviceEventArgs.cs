namespace PRIRORA.DualDomainRouting
{
    using PRIRORA.DraneNo.IODevice;

    /// <summary>
    /// EventArguments for a dual domain aware <see cref="DanteDeviceDriver"/> object.
    /// </summary>
    /// <seealso cref="PRIRORA.DraneNo.IODevice.DanteDeviceEventArgs" />
    public class ConfiguredDualDomainDeviceEventArgs : DanteDeviceEventArgs
    {
        /// <summary>
        /// The dual domain device configuration
        /// </summary>
        private readonly ISpecifiesDualDomainDevice devConfig;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfiguredDualDomainDeviceEventArgs"/> class.
        /// </summary>
        /// <param name="deviceDriver">The device driver.</param>
        /// <param name="deviceConfiguration">The device configuration.</param>
        public ConfiguredDualDomainDeviceEventArgs(DanteDeviceDriver deviceDriver, ISpecifiesDualDomainDevice deviceConfiguration) : base(deviceDriver)
        {
            // The configuration may be null; nothing here checks it.
            this.devConfig = deviceConfiguration;
        }

        /// <summary>
        /// Gets the device configuration.
        /// </summary>
        public ISpecifiesDualDomainDevice DeviceConfiguration
        {
            // Returns the same instance that was passed in, so handlers share it with the
            // detector.
            get { return this.devConfig; }
        }
    }
}
