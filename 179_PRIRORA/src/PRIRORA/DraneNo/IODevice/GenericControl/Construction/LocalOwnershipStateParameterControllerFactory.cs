namespace PRIRORA.DraneNo.IODevice.GenericControl.Construction
{
    using PRIRORA.IONet.GenericControl;
    using PRIRORA.IONet.GenericControl.Construction;
    using PRIRORA.IONet.GenericControl.GenericFunctions;
    using PRIRORA.IONet.Parameters;
    using PRIRORA.NetworkTypes;
    using PRIRORA.DraneNo.PriroraVendor.Ownership;
    using System;

    /// <summary>
    /// Factory for ownership type enum controllers
    /// </summary>
    public sealed class LocalOwnershipStateParameterControllerFactory : ParameterControllerFactory
    {
        /// <inheritdoc/>
        protected override Type ControlledParameterType => typeof(EnumParameter<OwnershipState>);

        /// <inheritdoc/>
        protected override ParameterController Build(Args args)
        {
            // Starts as NotOwned until a real ownership value is set; "Own " and "Ownership" are
            // the names it can be shown under.
            EnumParameterControlEnumGenericFunction<OwnershipState> pcf = new EnumParameterControlEnumGenericFunction<OwnershipState>(
                args.FunctionId,
                new[] { "Own ", "Ownership" },
                default(AutoSection),
                new EnumValueEventArgs<OwnershipState>(OwnershipState.NotOwned));

            // The switch function is not kept here, so this line is only for what its constructor
            // does; its name is derived from the function id, e.g. "Input1" gives "Input1.Switch".
            _ = new LocalOwnershipEnumSwitchFunction(args.FunctionId, $"{args.FunctionId.Name}.Switch");

            return new EnumParameterController<OwnershipState>(pcf);
        }
    }
}
