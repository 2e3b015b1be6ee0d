using System.Linq;

using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Factory for creating a <see cref="DeviceParameter"/> for a gain value.
    /// </summary>
    /// <seealso cref="PRIRORA.IODevice.Control.DeviceParameterBuilder"/>
    public sealed class GainParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GainParameterFactory"/> class.
        /// </summary>
        internal GainParameterFactory()
        {
        }

        /// <summary>
        /// Builds the parameter.
        /// </summary>
        /// <param name="context">The <see cref="ParameterContext"/>.</param>
        /// <param name="behaviours">The behaviours.</param>
        /// <returns>The <see cref="DeviceParameter"/>.</returns>
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            // Only the first DecibelRangeAttribute counts.
            var decibelRange = behaviours.OfType<DecibelRangeAttribute>().FirstOrDefault();
            // Without the attribute the range and the initial value are null; the final argument
            // is always 0.
            return new GainDeviceParameter(context, decibelRange != null ? decibelRange.BuildRange() : null, decibelRange != null ? decibelRange.InitialValue : null, 0f);
        }
    }
}
