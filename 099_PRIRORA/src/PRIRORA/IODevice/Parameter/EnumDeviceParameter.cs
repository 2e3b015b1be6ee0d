/*
 * Adapts an enum type to the device parameter base: values are parsed from the enum's member
 * names, and native and formatted values are the same enum, so both conversions copy the value and
 * always succeed.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    public abstract class EnumDeviceParameter<TEnum> : DeviceParameter<TEnum, TEnum> where TEnum : struct
    {
        private static readonly string acceptedValuesString;

        /// <summary>
        /// Runs once per closed generic type, so each enum's name list string is built a single
        /// time and shared by all its parameters.
        /// </summary>
        static EnumDeviceParameter()
        {
            EnumDeviceParameter<TEnum>.acceptedValuesString = ((IEnumerable<string>) Enum.GetNames(typeof (TEnum))).AsString(false, true, " ", null, null);
        }

        protected EnumDeviceParameter(IHostsDeviceParameters host)
            : base(host)
        {
        }

        protected internal override bool SetValue(string paramValue)
        {
            // A string that Enum.TryParse rejects returns false without calling RequestSet;
            // TryParse also accepts numeric strings.
            TEnum result;
            return Enum.TryParse(paramValue, out result) &&
                   RequestSet(result);
        }

        public override string AcceptedValues
        {
            get { return EnumDeviceParameter<TEnum>.acceptedValuesString; }
        }

        protected override bool AreConsideredEqual(TEnum first, TEnum second)
        {
            return first.Equals((object)second);
        }

        public override bool ConvertFormattedValueToNativeValue(TEnum formattedValue, out TEnum nativeValue)
        {
            nativeValue = formattedValue;
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(TEnum nativeValue, out TEnum formattedValue)
        {
            formattedValue = nativeValue;
            return true;
        }
    }
}
