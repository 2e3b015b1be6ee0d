/*
 * One-bit parameter that reports IsReadOnly and refuses every write: both the host write and the
 * string set return false without touching the bit field.
 */
namespace PRIRORA.IODevice.Parameter
{
    public sealed class ReadOnlyOneBitDeviceParameter : OneBitDeviceParameterBase
    {
        public ReadOnlyOneBitDeviceParameter(IParameterBitField bitField, ushort indexInHost, string name)
            : base(bitField, indexInHost, name)
        {
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        protected override bool SetValueInHost(bool formattedValue)
        {
            return false;
        }

        protected internal override bool SetValue(string paramValue)
        {
            return false;
        }
    }
}
