/*
 * Builds an IntSerialDeviceParameter whose serial name comes from the first
 * SerialParameterNameAttribute among the behaviours, or is null when there is none.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
 {
    using System.Linq;

    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Behaviours;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.DraneNo.IODevice.Control;

    /// <summary>
    /// A parameter factory for a IntSerialDeviceParameter.
    /// </summary>
    public sealed class IntSerialParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntSerialParameterFactory"/> class.
        /// </summary>
        internal IntSerialParameterFactory() { }
        
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours) 
        {
            var serialParameterNameAttribute = behaviours.OfType<SerialParameterNameAttribute>().FirstOrDefault();
            string serialParameterName = null;
            if (serialParameterNameAttribute != null)
            {
                // The host's DeviceIO number chooses the name, and 0 stands in when the host is
                // null or of another type.
                serialParameterName =
                    serialParameterNameAttribute.GetParameterName((context.Host as DeviceIO)?.Number ?? 0);
            }

            return new IntSerialDeviceParameter(context, serialParameterName);
        }
    }
}
