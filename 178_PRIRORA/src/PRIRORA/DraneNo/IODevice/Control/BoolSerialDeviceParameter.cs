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

            // Both texts are stored upper case so incoming text is compared without regard to
            // case; a null text falls back to TRUE or FALSE.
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
            // Any text other than the true text, for example "maybe", parses as false, so every
            // input gives a value.
            return ConvertNativeValueToFormattedValue(paramValue, out convertedValue) 
                && RequestSet(convertedValue);
        }

        public override string AcceptedValues
        {
            get
            {
                return $@"""{formattedTrue}"", ""{formattedFalse}""";
            }
        }

        protected override bool AreConsideredEqual(bool first, bool second)
        {
            return (first == second);
        }

        public sealed override bool ConvertFormattedValueToNativeValue(bool formattedValue, out string nativeValue)
        {
            nativeValue = formattedValue ? formattedTrue : formattedFalse;
            return true;
        }

        public sealed override bool ConvertNativeValueToFormattedValue(string nativeValue, out bool formattedValue)
        {
            // Only the true text gives true; any other text, including an unknown one, reads as
            // false.
            formattedValue = nativeValue.ToUpper().Equals(formattedTrue);
            return true;
        }
    }
}
