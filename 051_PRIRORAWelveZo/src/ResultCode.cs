
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo
{
    /// <summary>
    ///     Result code enumeration.
    /// </summary>
    [OriginalFeature]
    public enum ResultCode
    {
        /// <summary>
        ///     Operation succeeded.
        /// </summary>
        Success,

        /// <summary>
        ///     The paramater ID was not correct or referred to a parameter which was not supported by the device.
        /// </summary>
        BadParameterId,

        /// <summary>
        ///     The specified version is not supported.
        /// </summary>
        BadVersion,

        /// <summary>
        ///     The specified channel number is incorrect.
        /// </summary>
        BadChannel,

        /// <summary>
        ///     The supplied value could not be parsed from the raw bytes specified by the protocol.
        /// </summary>
        BadValue,

        /// <summary>
        ///     The supplied value was out of range.
        /// </summary>
        BadRange,

        /// <summary>
        ///     Changes are disabled.
        /// </summary>
        Disabled,

        /// <summary>
        ///     Changes are not allowed because the device is protected.
        /// </summary>
        DeviceProtected = 7
    }
}
