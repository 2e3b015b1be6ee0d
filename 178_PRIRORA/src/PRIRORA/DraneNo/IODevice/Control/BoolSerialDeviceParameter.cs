/*
 * Maps a boolean device parameter to and from two words of text, using "TRUE" and "FALSE" when no
 * word is given. Both words are stored in upper case, and incoming text is upper-cased before it
 * is compared, so matching ignores case. Outgoing text is always the stored upper-case word.
 * SetValue requests a set only after the text has converted.
 */
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice.Control
{
    [ParameterType(typeof(BoolParameter))]
    public sealed class BoolSerialDeviceParameter : SerialDeviceParameter<bool>
    {
        private readonly string formattedTrue;
        private readonly string formattedFalse;

        public BoolSerialDeviceParameter(ParameterContext context, string parameterName, string trueValue, string falseValue) : base(context.Host, parameterName)
        {
            Name = context.Name;

            // A null word falls back to "TRUE". Any other word is stored upper-cased, so "on"
            // becomes "ON" and matches input "on", "On" or "ON".
            formattedTrue = trueValue == null ? "TRUE" : trueValue.ToUpper();
            formattedFalse = falseValue == null ? "FALSE" : falseValue.ToUpper();
        }

        public override void BuildNetParameter()
        {
            NetParameter = new BoolParameter(Name, this);
        }

        protected override bool SetValue(string paramValue)
        {
            bool convertedValue;
            // Text that is neither the true text nor the false text, for example "maybe", is
            // rejected and no set is requested.
            return ConvertNativeValueToFormattedValue(paramValue, out convertedValue) 
                && RequestSet(convertedValue);
        }

        public override string AcceptedValues
        {
            get
            {
                // The verbatim interpolated string turns each doubled quote into one quote. With
                // the words "ON" and "OFF" this gives "ON", "OFF", with the quotes included.
                return $@"""{formattedTrue}"", ""{formattedFalse}""";
            }
        }

        protected override bool AreConsideredEqual(bool first, bool second)
        {
            return (first == second);
        }

        public sealed override bool ConvertFormattedValueToNativeValue(bool formattedValue, out string nativeValue)
        {
            // Never fails. The text sent is always one of the two stored upper-case words.
            nativeValue = formattedValue ? formattedTrue : formattedFalse;
            return true;
        }

        public sealed override bool ConvertNativeValueToFormattedValue(string nativeValue, out bool formattedValue)
        {
            // Only the true text gives true and only the false text gives false; any other text
            // is not converted.
            string upperValue = nativeValue.ToUpper();
            // With the words "ON" and "OFF", input "off" becomes "OFF": formattedValue is false
            // and the second Equals makes the result true. If both words are the same, that text
            // always converts to true.
            formattedValue = upperValue.Equals(formattedTrue);
            return formattedValue || upperValue.Equals(formattedFalse);
        }
    }
}
