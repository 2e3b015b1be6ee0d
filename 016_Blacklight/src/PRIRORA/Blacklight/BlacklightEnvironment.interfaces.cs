using System;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.Blacklight
{
    /// <summary>
    ///     Exposes the configured device type of each port.
    /// </summary>
    public interface ISpecifiesConfiguredDeviceTypes
    {
        /// <summary>
        ///     Occurs when the received device types on each port change.
        /// </summary>
        event EventHandler DeviceTypesByPortNumberChanged;

        /// <summary>
        ///     Gets dictionary of configured BlacklightDeviceType instances by port index.
        /// </summary>
        System.Collections.Generic.Dictionary<uint, BlacklightDeviceType> DeviceTypeByPortNumber { get; }
    }

    /// <summary>
    ///     Exposes the Blacklight mode of a port.
    /// </summary>
    public interface IProvidesBlacklightPortMode
    {
        /// <summary>
        ///     Gets or sets the Blacklight port mode.
        /// </summary>
        BlacklightPortMode BlacklightPortMode { get; set; }

        /// <summary>
        ///     Occurs when the Blacklight port mode changes.
        /// </summary>
        event EventHandler BlacklightPortModeChanged;
    }

    /// <summary>
    ///     Exposes the physical mode of a port.
    /// </summary>
    public interface IProvidesPhysicalPortMode
    {
        /// <summary>
        ///     Gets or sets the physical port mode.
        /// </summary>
        PhysicalPortMode PhysicalPortMode { get; set; }

        /// <summary>
        ///     Occurs when the physical port mode changes.
        /// </summary>
        event EventHandler PhysicalPortModeChanged;
    }
}
