using System;

namespace PRIRORA.IONet.Parameters
{
    /// <summary>
    /// A parameter's new value and the one it replaces; <see cref="IsFromDevice"/> tells a value
    /// received from the device from one requested here. It is a <see cref="ParameterValueEventArgs{T}"/>,
    /// so a handler of the value alone (e.g. 178's) may listen to a parameter's updates.
    /// </summary>
    public class ParameterValueUpdatedEventArgs<T> : ParameterValueEventArgs<T>
    {
        public ParameterValueUpdatedEventArgs(T value, T oldValue, bool isFromDevice)
            : base(value)
        {
            OldValue = oldValue;
            IsFromDevice = isFromDevice;
        }

        public T OldValue { get; }
        public bool IsFromDevice { get; }
    }

    /// <summary>
    /// Raised before the value changes; a handler may stop the value going out to the device.
    /// </summary>
    public class ParameterValueUpdatedPreviewEventArgs<T> : ParameterValueUpdatedEventArgs<T>
    {
        public ParameterValueUpdatedPreviewEventArgs(T value, T oldValue, bool isFromDevice)
            : base(value, oldValue, isFromDevice)
        {
        }

        public bool WillPushOutToDevice { get; set; }
    }
}
