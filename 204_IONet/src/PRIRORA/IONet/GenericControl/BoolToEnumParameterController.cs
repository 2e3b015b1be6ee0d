namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Controls an enum network parameter through a switch, whose on and off states stand for two
    /// of the enum's values.
    /// </summary>
    public class BoolToEnumParameterController<TEnum> : ParameterController<TEnum> where TEnum : struct
    {
        public BoolToEnumParameterController(EnumParameterControlBoolGenericFunction<TEnum> function)
            : base(function)
        {
        }
    }
}
