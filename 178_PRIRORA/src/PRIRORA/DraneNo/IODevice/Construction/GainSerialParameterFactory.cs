/*
 * Builds a GainSerialDeviceParameter from the first SerialParameterNameAttribute and the first
 * DecibelRangeAttribute among the behaviours.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System.Linq;

    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Behaviours;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.IONet.Parameters;
    using PRIRORA.DraneNo.IODevice.Control;

    /// <summary>
    /// A parameter factory for a GainSerialDeviceParameter.
    /// </summary>
    public sealed class GainSerialParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GainSerialParameterFactory"/> class.
        /// </summary>
        internal GainSerialParameterFactory() { }
      
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours) 
        {
            var serialParameterNameAttribute = behaviours.OfType<SerialParameterNameAttribute>().FirstOrDefault();
            var decibelRangeAttribute = behaviours.OfType<DecibelRangeAttribute>().FirstOrDefault();
            // Without a DecibelRangeAttribute, the range defaults to 0 dB through 100 dB, so the
            // parameter always receives a non-null range.
            var range = decibelRangeAttribute?.BuildRange() ?? 
                        new DecibelRange { LowerLimitDecibels = 0d, UpperLimitDecibels = 100d };

            string serialParameterName = null;
            if (serialParameterNameAttribute != null)
            {
                // The name is derived from the host's number, or from 0 when the host is not a
                // DeviceIO; without the attribute the name stays null.
                serialParameterName =
                    serialParameterNameAttribute.GetParameterName((context.Host as DeviceIO)?.Number ?? 0);
            }

            return new GainSerialDeviceParameter(context, serialParameterName, range);
        }
    }
}
