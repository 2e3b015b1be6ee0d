using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Factory for creating a <see cref="DeviceParameter"/> for a meter slot.
    /// </summary>
    /// <seealso cref="PRIRORA.IODevice.Control.DeviceParameterBuilder"/>
    public sealed class MeterSlotParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MeterSlotParameterFactory"/> class.
        /// </summary>
        internal MeterSlotParameterFactory()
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
            // The behaviours are ignored; a meter slot parameter needs only its context.
            return new MeterSlotDeviceParameter(context);
        }
    }
}
