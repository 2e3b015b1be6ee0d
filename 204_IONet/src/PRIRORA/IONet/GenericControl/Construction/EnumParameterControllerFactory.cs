using System;
using PRIRORA.IONet.GenericControl.GenericFunctions;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl.Construction
{
    /// <summary>
    /// Builds the controller of an enum parameter of type <typeparamref name="TEnum"/>: an enum
    /// function named after the parameter, starting at the enum's first value until the parameter
    /// shows its own.
    /// </summary>
    public class EnumParameterControllerFactory<TEnum> : ParameterControllerFactory where TEnum : struct
    {
        protected override Type ControlledParameterType => typeof(EnumParameter<TEnum>);

        protected override ParameterController Build(Args args)
        {
            return new EnumParameterController<TEnum>(new EnumParameterControlEnumGenericFunction<TEnum>(
                args.FunctionId, new[] { args.Parameter.Name }, AutoSection.None, new EnumValueEventArgs<TEnum>(default(TEnum))));
        }
    }
}
