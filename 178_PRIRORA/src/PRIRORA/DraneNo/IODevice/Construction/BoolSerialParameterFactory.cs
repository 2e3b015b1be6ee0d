/*
 * Builds a BoolSerialDeviceParameter from the first SerialParameterNameAttribute and the first
 * StringBoolStateValuesAttribute among the behaviours. Either attribute may be missing; its
 * constructor arguments are then passed as null.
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
    /// A parameter factory for a BoolSerialDeviceParameter.
    /// </summary>
    public sealed class BoolSerialParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoolSerialParameterFactory"/> class.
        /// </summary>
        internal BoolSerialParameterFactory() { }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var serialParameterNameAttribute = behaviours.OfType<SerialParameterNameAttribute>().FirstOrDefault();
            var stringBoolStateValuesAttribute = behaviours.OfType<StringBoolStateValuesAttribute>().FirstOrDefault();
            string serialParameterName = null;
            if (serialParameterNameAttribute != null)
            {
                // The serial name is derived from the host's number. When the host is null or not
                // a DeviceIO, number 0 is used instead.
                serialParameterName =
                    serialParameterNameAttribute.GetParameterName((context.Host as DeviceIO)?.Number ?? 0);
            }

            string trueValue = null;
            string falseValue = null;
            // The true and false strings come from the same attribute, so they are either both set
            // or both null.
            if (stringBoolStateValuesAttribute != null)
            {
                trueValue = stringBoolStateValuesAttribute.TrueValue;
                falseValue = stringBoolStateValuesAttribute.FalseValue;
            }

            return new BoolSerialDeviceParameter(context, serialParameterName, trueValue, falseValue);
        }
    }
}
