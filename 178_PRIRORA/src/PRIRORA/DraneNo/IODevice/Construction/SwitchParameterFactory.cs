using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Factory for creating a <see cref="DeviceParameter"/> for a switch state.
    /// </summary>
    /// <seealso cref="PRIRORA.IODevice.Control.DeviceParameterBuilder"/>
    public sealed class SwitchParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchParameterFactory"/> class.
        /// </summary>
        internal SwitchParameterFactory()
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
            // Only the first BoolValueAttribute counts.
            var boolValueAttribute = behaviours.OfType<BoolValueAttribute>().FirstOrDefault();
            // Without the attribute the switch starts off, as false.
            bool value = false;
            if (boolValueAttribute != null)
            {
                value = boolValueAttribute.Value;
            }

            return new SwitchDeviceParameter(context, value);
        }
    }
}
