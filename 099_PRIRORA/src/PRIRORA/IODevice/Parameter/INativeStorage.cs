namespace PRIRORA.IODevice.Parameter
{
    /// <summary>
    /// This interface describes a component that faces some native hardware, and as such must process incoming and outgoing
    /// data and those native formats as necessary. An example is a device driver that uses CmdInterpSocket or CmdInterpComPort
    /// to construct TCP/IP or Serial Port commands. The native structure is a string which must be parsed into an enumeration
    /// value in this case.
    /// </summary>
    public interface INativeStorage<TNativeValue>
    {
        /// <summary>
        /// Gets the current hardware value and returns the true if the call succeeded. This method is expected to take
        /// native hardware input and make it available as IONet-compliant state information, such as enumerations.
        /// </summary>
        /// <param name="nativeValue">The native value to be emplaced into the component at the call-site.</param>
        /// <returns>Whether or not the current native value could be obtained.</returns>
        bool GetCurrentNativeValue(out TNativeValue nativeValue);

        /// <summary>
        /// Processes a new native value and puts it into local variables etc. Returns true if the value could be processed.
        /// </summary>
        /// <param name="nativeValue">The newly-received native value to process.</param>
        bool ProcessNativeValue(TNativeValue nativeValue);

        /// <summary>
        /// Refreshes a hardware value.
        /// </summary>
        bool RefreshNativeValue();
    }
}
