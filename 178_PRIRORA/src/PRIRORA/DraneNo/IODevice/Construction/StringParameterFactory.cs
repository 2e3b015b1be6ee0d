using System.Linq;

using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Factory for creating a <see cref="DeviceParameter"/> for a string.
    /// </summary>
    /// <seealso cref="PRIRORA.IODevice.Control.DeviceParameterBuilder"/>
    public sealed class StringParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringParameterFactory"/> class.
        /// </summary>
        internal StringParameterFactory()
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
            // Only the first StringFormatSpecifierAttribute counts.
            var formatSpecAttribute = behaviours.OfType<StringFormatSpecifierAttribute>().FirstOrDefault();
            // Without the attribute, FormatSpecifier stays null.
            return new StringDeviceParameter(context) { FormatSpecifier = (formatSpecAttribute != null) ? formatSpecAttribute.FormatSpecifier : null };
        }
    }
}
