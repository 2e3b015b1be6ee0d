using System.Linq;

using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.PriroraVendor.Annotations;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Factory for creating a <see cref="DeviceParameter"/> for a multi-switch state.
    /// </summary>
    /// <seealso cref="PRIRORA.IODevice.Control.DeviceParameterBuilder"/>
    public sealed class MultiSwitchStateParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSwitchStateParameterFactory"/> class.
        /// </summary>
        internal MultiSwitchStateParameterFactory()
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
            // Only the first SwitchMacroAttribute counts.
            var switchMacro = behaviours.OfType<SwitchMacroAttribute>().FirstOrDefault();
            // Without the attribute the fire state defaults to false.
            var fireState = switchMacro != null && switchMacro.MacroFireState;
            return new MultiSwitchStateDeviceParameter(context, fireState);
        }
    }
}
