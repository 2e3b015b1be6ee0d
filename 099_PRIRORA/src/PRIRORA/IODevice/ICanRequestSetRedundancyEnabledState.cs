namespace PRIRORA.IODevice
{
    /// <summary>
    /// Defines a R-Series audio level component that can set whether or not this device may be active in the redundant
    /// graph, or in such that the configured device state can't be enabled in the actual graph.
    /// </summary>
    public interface ICanRequestSetRedundancyEnabledState
    {
        /// <summary>
        /// Whether or not this device may become engaged in redundancy in the graph at the current time. If this property
        /// returns false, the redundancy state is overridden and the device will be forced to become non-redundant in the
        /// <see cref="IHostsDevices"/> implementation.
        /// </summary>
        /// <returns>Whether redundancy is applied to this streams or not.</returns>
        bool RequestSetRedundancyEnabled(bool redundancyEnabled);
    }
}
