/*
 * Builds a StringSerialDeviceParameter whose name comes from an optional
 * SerialParameterNameAttribute among the behaviours.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System.Linq;

    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Behaviours;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;

    using DraneNo.IODevice.Control;

    public sealed class StringSerialParameterFactory : ParameterFactory
    {
        // Constructors
        internal StringSerialParameterFactory() { }

        // Methods
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var serialParameterNameAttribute = behaviours.OfType<SerialParameterNameAttribute>().FirstOrDefault();
            // Without the attribute, the name passed on stays null.
            string name = null;
            if (serialParameterNameAttribute != null)
            {
                // The number is the host's DeviceIO Number, or 0 when the host is null or not a
                // DeviceIO. For example, a host DeviceIO numbered 3 gives GetParameterName(3).
                var number = (context.Host as DeviceIO)?.Number ?? 0;
                name = serialParameterNameAttribute.GetParameterName(number);
            }

            return new StringSerialDeviceParameter(context, name);
        }
    }
}
