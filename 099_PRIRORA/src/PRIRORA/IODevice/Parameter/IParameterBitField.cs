namespace PRIRORA.IODevice.Parameter
{
    /// <summary>
    /// Describes a component which provides access to one or more adjustable parameter's bit fields, and their offsets and
    /// lengths into that bit field.
    /// </summary>
    public interface IParameterBitField : IHostsDeviceParameters
    {
        /// <summary>
        /// These are the parameters whose values are packed into the bit field.
        /// </summary>
        DeviceParameter[] DeviceParameters { get; }

        /// <summary>
        /// Disambiguation warning: the parameter index 0..255 is *not* the same thing as a device parameter param.
        /// Parameter indexes and values are both ushort, parameter param is variable.
        /// </summary>
        /// <param name="parameterIndex">The parameter index to set on the device at the specified parameter param.</param>
        /// <param name="value">The new parameter value.</param>
        /// <returns>True if the index could be set, false otherwise.</returns>
        bool SetParameterValue(ushort parameterIndex, ushort value);

        /// <summary>
        /// The ushort index matches SetParameterValue; false means no value was read, so
        /// parameterValue should not be used.
        /// </summary>
        bool GetParameterValue(ushort parameterIndex, out ushort parameterValue);
    }
}
