namespace PRIRORA.IODevice.Parameter
{
    public static class BoolValueHelper
    {
        /// <summary>
        /// Public and not readonly, so any code can replace the text shown as accepted values.
        /// </summary>
        public static string StaticAcceptedValues = "\"True\", \"False\"";
    }

    public abstract class BoolDeviceParameter<TNativeValue> : DeviceParameter<TNativeValue, bool>
    {
        protected BoolDeviceParameter(IHostsDeviceParameters host) : base(host) { }

        /// <summary>
        /// Give you a chance to see if the parameter is unchanged without bothering with the host
        /// </summary>
        /// <param name="first">Left hand operand to compare</param>
        /// <param name="second">Right hand operand to compare</param>
        /// <returns>True if first is the same as second</returns>
        protected sealed override bool AreConsideredEqual(bool first, bool second)
        {
            return first == second;
        }

        protected internal sealed override bool SetValue(string paramValue)
        {            
            bool typedValue;
            // Short-circuits, so RequestSet is never called when the text is not a valid bool;
            // bool.TryParse ignores case and surrounding white space.
            return bool.TryParse(paramValue, out typedValue) && RequestSet(typedValue);
        }

        public sealed override string AcceptedValues => BoolValueHelper.StaticAcceptedValues;
    }
}
