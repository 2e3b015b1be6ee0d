namespace PRIRORA.IODevice
{
    using System;

    /// <summary>
    /// Describes a component that has an operating level.
    /// </summary>
    public interface IProvidesOperatingLevel
    {
        /// <summary>
        /// Gets the operating level in dBu.
        /// </summary>
        double Value { get; }

        /// <summary>
        /// Event that fires when the Value of this component changes
        /// </summary>
        event EventHandler ValueChanged;
    }
}
