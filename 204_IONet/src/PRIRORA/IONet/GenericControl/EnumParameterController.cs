using PRIRORA.IONet.GenericControl.GenericFunctions;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Controls an enum network parameter through an enum function.
    /// </summary>
    public class EnumParameterController<TEnum> : ParameterController<TEnum> where TEnum : struct
    {
        public EnumParameterController(EnumParameterControlEnumGenericFunction<TEnum> function)
            : base(function)
        {
        }
    }
}
