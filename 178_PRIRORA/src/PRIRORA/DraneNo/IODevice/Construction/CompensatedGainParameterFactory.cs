/*
 * Builds a CompensatedGainDeviceParameter whose range and initial value come from the first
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
    /// A parameter factory for a CompensatedGainDeviceParameter.
    /// </summary>
    public sealed class CompensatedGainParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompensatedGainParameterFactory"/> class.
        /// </summary>
        internal CompensatedGainParameterFactory() { }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours) 
        {
            var decibelRangeAttribute = behaviours.OfType<DecibelRangeAttribute>().FirstOrDefault();
            // Without a DecibelRangeAttribute, both range and initial value are null and are
            // passed on as null. No default range is substituted here, unlike the serial gain
            // factory.
            var range = decibelRangeAttribute?.BuildRange();
            var decibelRangeInitialValue = decibelRangeAttribute?.InitialValue;
            return new CompensatedGainDeviceParameter(
                                                        context,
                                                        range,
                                                        decibelRangeInitialValue);
        }
    }
}
