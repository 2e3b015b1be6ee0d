/*
 * Writable boolean parameter held as one bit in a host bit field, using the true-to-1 and
 * false-to-0 conversion it inherits.
 */
using System.Diagnostics;

namespace PRIRORA.IODevice.Parameter
{
    public sealed class OneBitDeviceParameter : OneBitDeviceParameterBase
    {
        public OneBitDeviceParameter(IParameterBitField bitField, ushort indexInHost, string name,
            bool defaultValue)
            : base(bitField, indexInHost, name)
        {
            InitialiseFormattedValue(defaultValue);
        }

        /// <summary>
        /// Returns false, without throwing, when no bit field is attached or the conversion fails.
        /// A failed host write is also traced as an error before false is returned.
        /// </summary>
        protected override bool SetValueInHost(bool formattedValue)
        {
            IParameterBitField bitField = BitField;
            if (bitField == null)
            {
                return false;
            }

            ushort nativeValue;
            if (!ConvertFormattedValueToNativeValue(formattedValue, out nativeValue))
            {
                return false;
            }

            if (!bitField.SetParameterValue(IndexInHost, nativeValue))
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "{0} SetValueInHost({1}): host word failed to write to bitfield", this, formattedValue);
                return false;
            }

            return true;
        }

        protected internal override bool SetValue(string paramValue)
        {
            bool value;
            // bool.TryParse accepts only true or false, in any case and with surrounding
            // whitespace; input such as "1" returns false and RequestSet is never called.
            return bool.TryParse(paramValue, out value) && RequestSet(value);
        }
    }
}
