/*
 * Builds a CompensatingTrimGainDeviceParameter from the first DecibelRangeAttribute among the
 * behaviours, plus a null offset taken from the first behaviour that implements
 * ISpecifiesGainCompensationNullOffset.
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
    using PRIRORA.DraneNo.PriroraVendor.Annotations;

    /// <summary>
    /// A parameter factory for a CompensatingTrimGainDeviceParameter.
    /// </summary>
    public sealed class CompensatingTrimGainParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompensatingTrimGainParameterFactory"/> class.
        /// </summary>
        internal CompensatingTrimGainParameterFactory() { }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours) 
        {
            var decibelRangeAttribute = behaviours.OfType<DecibelRangeAttribute>().FirstOrDefault();
            // Matched by interface, so any behaviour type that implements it qualifies; only the
            // first match is used.
            var nullOffsetAttribute = behaviours.OfType<ISpecifiesGainCompensationNullOffset>().FirstOrDefault();
            var range = decibelRangeAttribute?.BuildRange();
            var decibelRangeInitialValue = decibelRangeAttribute?.InitialValue;
            // Range and initial value stay null when no DecibelRangeAttribute is present. The null
            // offset instead always gets a number, falling back to 0.
            float nullOffset = 0.0f;  // Default null offset if omitted
            if (nullOffsetAttribute != null)
            {
                nullOffset = nullOffsetAttribute.DefaultNullOffset;
            }
            return new CompensatingTrimGainDeviceParameter(
                                                        context,
                                                        range,
                                                        decibelRangeInitialValue,
                                                        nullOffset);
        }
    }
}
