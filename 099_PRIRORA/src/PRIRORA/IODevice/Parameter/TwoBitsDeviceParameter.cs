/*
 * Enum-valued parameter packed into a host bit field, converting between TEnum entries and native
 * ushort words through each entry's numeric value. Writes go to the bit field through
 * SetValueInHost, strings are parsed as enum entries, and the network side sees an EnumParameter
 * built over this object.
 */
using System;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    /// <summary>
    /// This class represents a field that consists of two bits.
    /// </summary>
    public sealed class TwoBitsDeviceParameter<TEnum> : BitFieldDeviceParameter<TEnum> where TEnum : struct
    {
        public TwoBitsDeviceParameter(IParameterBitField bitField, ushort indexInHost, string name,
            TEnum defaultValue)
            : base(bitField, indexInHost, name)
        {
            InitialiseFormattedValue(defaultValue);
        }

        protected override bool AreConsideredEqual(TEnum first, TEnum second)
        {
            return first.Equals(second);
        }

        public override bool ConvertFormattedValueToNativeValue(TEnum formattedValue, out ushort nativeValue)
        {
            // Entry values convert by number, so an entry equal to 3 gives native 3; an entry
            // whose number does not fit in a ushort, such as -1, makes ChangeType throw
            // OverflowException instead of returning false.
            object actualValue = Convert.ChangeType(formattedValue, TypeCode.UInt16);
            nativeValue = (ushort)actualValue;
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(ushort nativeValue, out TEnum formattedValue)
        {
            // Enum.ToObject accepts any number, so with entries 0 to 2 a native 3 still gives a
            // TEnum value that has no name.
            formattedValue = (TEnum)Enum.ToObject(typeof(TEnum), nativeValue);
            return true;
        }

        protected override bool SetValueInHost(TEnum formattedValue)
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

            // Passing IndexInHost tells the bit field which field to write; a false result is
            // traced as an error and reported as a failed set.
            if (!bitField.SetParameterValue(IndexInHost, nativeValue))
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "{0} SetValueInHost({1}): host word failed to write to bitfield", this, formattedValue);
                return false;
            }

            return true;
        }

        public override void BuildNetParameter()
        {
            NetParameter = new EnumParameter<TEnum>(Name, this);
        }

        protected internal override bool SetValue(string paramValue)
        {
            TEnum value;
            // This parse is case-sensitive, unlike the lookup's, and it accepts numeric strings,
            // including undefined values such as "7", which then go to RequestSet.
            return Enum.TryParse(paramValue, out value) && RequestSet(value);
        }

        public override string AcceptedValues
        {
            // The names are listed in the order Enum.GetNames returns them.
            get { return Enum.GetNames(typeof(TEnum)).AsString(false, true, " ", null, null); }
        }
    }
}
