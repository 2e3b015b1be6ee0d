namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Converts between a parameter's enum value and the on/off state of the switch that controls it.
    /// </summary>
    public interface IConvertsBoolToEnum<TEnum> where TEnum : struct
    {
        bool ToBool(TEnum value);

        TEnum ToEnum(bool value);
    }
}
