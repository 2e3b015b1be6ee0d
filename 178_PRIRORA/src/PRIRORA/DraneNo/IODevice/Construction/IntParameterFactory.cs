using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Factory for creating a <see cref="DeviceParameter"/> for an integer value.
    /// </summary>
    /// <seealso cref="PRIRORA.IODevice.Control.DeviceParameterBuilder"/>
    public sealed class IntParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntParameterFactory"/> class.
        /// </summary>
        internal IntParameterFactory()
        {
        }

        /// <summary>
        /// Builds the parameter.
        /// </summary>
        /// <param name="context">The <see cref="ParameterContext"/>.</param>
        /// <param name="behaviours">The behaviours.</param>
        /// <returns>Device parameter.</returns>
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            // Only the first IntegerSetAttribute counts; without one, the allowed set and the
            // default are both passed as null.
            var intAttribute = behaviours.OfType<IntegerSetAttribute>().FirstOrDefault();
            return new IntDeviceParameter(context, (intAttribute != null) ? intAttribute.Ints : null, (intAttribute != null) ? intAttribute.DefaultInt : null);
        }
    }
}
