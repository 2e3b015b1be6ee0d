using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.Blacklight
{
    /// <summary>
    ///     Handles Blacklight device types for firmware and mode configuration
    /// </summary>
    public interface IHandlesBlacklightDeviceType
    {
        /// <summary>
        /// Used to choose this handler for a port's device type.
        /// </summary>
        BlacklightDeviceType HandledDeviceType { get; }

        /// <summary>
        /// Both handlers shown return an empty label.
        /// </summary>
        string MadiPortLabel { get; }

        /// <summary>
        /// Runs when a port is configured.
        /// </summary>
        void HandleConfigurationOnPort(PrimaryBlacklightPortDriver blacklightPortDriver);

        /// <summary>
        /// Runs when a device is detected on a port.
        /// </summary>
        void HandleDetectionOnPort(PrimaryBlacklightPortDriver blacklightPortDriver);
    }
}
