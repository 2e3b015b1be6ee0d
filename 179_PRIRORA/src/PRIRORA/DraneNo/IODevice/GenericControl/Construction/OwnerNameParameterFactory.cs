/*
 * Builds an owner name controller for OwnerNameParameter, wrapping a generic function created from
 * the request's function id.
 */
namespace PRIRORA.DraneNo.IODevice.GenericControl.Construction
{
    using PRIRORA.IONet.GenericControl;
    using PRIRORA.IONet.GenericControl.Construction;
    using PRIRORA.IONet.GenericControl.GenericFunctions;
    using PRIRORA.DraneNo.IODevice.Ownership;
    using System;

    /// <summary>
    /// Factor to create the owner name control
    /// </summary>
    public sealed class OwnerNameParameterFactory : ParameterControllerFactory
    {
        /// <inheritdoc/>
        protected override Type ControlledParameterType => typeof(OwnerNameParameter);

        /// <inheritdoc/>
        protected override ParameterController Build(Args args)
        {
            // Each Build call creates a fresh function and controller pair.
            return new OwnerNameParameterController(new OwnerNameGenericFunction(args.FunctionId, null));
        }
    }
}
