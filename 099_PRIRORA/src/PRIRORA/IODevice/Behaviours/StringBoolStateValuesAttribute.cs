namespace PRIRORA.IODevice.Behaviours
{
    using System;

    /// <summary>
    /// This attribute stores a string used to specify the mapping of state values to a string(True value and False value).
    /// </summary>
    /// <example>
    /// [StringBoolStateValues(ASILightMessage.ON,ASILightMessage.Off)]
    /// public DeviceParameter LightState {get;}
    /// </example>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class StringBoolStateValuesAttribute : Attribute
    {
        /// <summary>
        /// The two strings are kept as given, in the order true value then false value.
        /// </summary>
        public StringBoolStateValuesAttribute(string trueValue, string falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        public string TrueValue { get; }

        public string FalseValue { get; }
    }
}
