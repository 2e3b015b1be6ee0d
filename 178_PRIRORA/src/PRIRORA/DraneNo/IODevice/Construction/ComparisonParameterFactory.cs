namespace PRIRORA.DraneNo.IODevice.Construction
{
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Behaviours;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;

    /// <summary>
    /// A parameter factory for a ComparisonDeviceParameter.
    /// </summary>
    public sealed class ComparisonParameterFactory : ParameterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComparisonParameterFactory"/> class.
        /// </summary>
        internal ComparisonParameterFactory() { }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            // Behaviours are ignored; the parameter takes everything it needs from the context.
            return new Control.ComparisonDeviceParameter(context);
        }
    }
}
