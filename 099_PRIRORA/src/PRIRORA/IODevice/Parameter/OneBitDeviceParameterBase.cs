/*
 * Shared base for one-bit boolean parameters: it writes true as native 1 and false as 0, and
 * presents itself on the network as a BoolParameter.
 */
using PRIRORA.IONet.Parameters;

namespace PRIRORA.IODevice.Parameter
{
    public abstract class OneBitDeviceParameterBase : BitFieldDeviceParameter<bool>
    {
        internal OneBitDeviceParameterBase(IParameterBitField bitField, ushort indexInHost, string name)
            : base(bitField, indexInHost, name)
        {
        }

        protected override bool AreConsideredEqual(bool first, bool second)
        {
            return first == second;
        }

        public override bool ConvertFormattedValueToNativeValue(bool formattedValue, out ushort nativeValue)
        {
            nativeValue = (ushort)(formattedValue ? 1 : 0);
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(ushort nativeValue, out bool formattedValue)
        {
            // Reading is wider than writing: a native 2 also reads as true, so only zero means
            // false.
            formattedValue = nativeValue != 0;
            return true;
        }

        public override void BuildNetParameter()
        {
            NetParameter = new BoolParameter(Name, this);
        }

        public override string AcceptedValues
        {
            get { return BoolValueHelper.StaticAcceptedValues; }
        }
    }
}
