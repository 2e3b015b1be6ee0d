using System;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Reports meter reading received from down-stream processing source, combining them according
    /// to parameters given in constructor properties: NullValue, Offset, ConversionMethod, CombinationMethod.
    /// Reports last meter reading into nullValue when it is not able to send data across its interfaces.
    /// </summary>
    public class MeteredValue
    {
        // A way to combine two meter bar values (by taking minimum or
        // maximum of the two)
        public enum MultiSlotCombinationMethod
        {
            Min, Max,
            /// <summary>The mean of the entries' values.</summary>
            Average,
            /// <summary>The value of the first entry that has a reading; NullValue when none has.</summary>
            FirstOfVisibleInputs
        }

        // Conversion methods for raw meter values:
        public enum SlotValueConversionMethod
        {
            /// <summary>Input is already in the proper units so no conversion is needed</summary>
            None,
            /// <summary>If m is an input value, converted value is 20*log(m)</summary>
            LinearToDb,
            /// <summary>If m is an input value, converted value is
            /// -0.691+10*log(m)</summary>
            /// <remarks>Used to combine and convert input values taken as power in LUFS into Loudness</remarks>
            PowerToLoudness,
            /// <summary>If m is an input value, converted value is 20*m/ln(10)</summary>
            /// <remarks>Used for converting input values in the natural logarithm to decibels</remarks>
            NaturalLogToDb,
            /// <summary>If m is an input value, converted value is 10*log(m)</summary>
            /// <remarks>Used for input values taken as power</remarks>
            ConvertDb10,
            /// <summary>The sum, the maximum, the mean and the highest of an entry's slot values: each entry is
            /// one slot, so its value is taken as it is</summary>
            Sum, Max, Mean, MaxSlot
        }

        private SingleMeterBarInfo _meterInfo = null;
        private double _nullValue;  // Value to put when meterbar cannot read (e.g PT applet is down)
        private double _Offset; // Value to offset the final value computed by _conversionMethod
        private SlotValueConversionMethod _conversionMethod = SlotValueConversionMethod.None;
        private MultiSlotCombinationMethod _combinationMethod = MultiSlotCombinationMethod.Min;
        private double _value;
        
        /// <summary>
        /// Create MeteredValue object with 0 set as nullValue.
        /// </summary>
        public MeteredValue()
        {
            Reset();
        }

        public SingleMeterBarInfo MeterInfo
        {
            get { return _meterInfo; }
            set { _meterInfo = value; }
        }

        /// <summary>
        /// Report value when no meter update this cycle. Sets the base level value reported
        /// to the meter object.
        /// </summary>
        public double NullValue
        {
            get { return _nullValue; }
            set { _nullValue = value; }
        }

        public double Offset
        {
            get { return _Offset; }
            set { _Offset = value; }
        }

        public SlotValueConversionMethod ConversionMethod
        {
            get { return _conversionMethod; }
            set { _conversionMethod = value; }
        }

        public MultiSlotCombinationMethod CombinationMethod
        {
            get { return _combinationMethod; }
            set { _combinationMethod = value; }
        }

        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        /// <summary>
        /// Convert meter value according to ConversionMethod.
        /// </summary>
        /// <param name="rawValue">Meter value to convert.</param>
        /// <returns>Converted value.</returns>
        private double ConvertValue(double rawValue)
        {
            switch (ConversionMethod)
            {
                case SlotValueConversionMethod.LinearToDb:
                    // A raw value of 0 gives -infinity and a negative value gives NaN; neither is
                    // caught here.
                    return (20.0 * Math.Log10(rawValue));

                case SlotValueConversionMethod.PowerToLoudness:
                    // For example, a power of 0.01 gives -0.691 - 20 = -20.691.
                    return -0.691 + 10.0 * Math.Log10(rawValue);

                case SlotValueConversionMethod.ConvertDb10:
                    return 10.0 * Math.Log10(rawValue);

                case SlotValueConversionMethod.NaturalLogToDb:
                    // Scales natural-log units by 20/ln(10), about 8.686; for example, 1.0 becomes
                    // about 8.686 dB.
                    return (20.0 * rawValue / Math.Log(10.0));

                default:
                    return rawValue;
            }
        }

        /// <summary>
        /// Take a single reading from meters, combining them according to CombinationMethod.
        /// Store the result in <code>Value</code>.
        /// </summary>
        public void Refresh()
        {
            // Because the combined value starts at NullValue, Min never reports above it and Max
            // never below it; an unread meter gives NullValue.
            double max = NullValue;    // Combined level
            double sum = 0.0;          // Average: the values added up, and how many
            int count = 0;
            bool firstFound = false;   // FirstOfVisibleInputs: an entry with a reading was taken

            var meterInfo = MeterInfo;
            if (meterInfo != null  &&  meterInfo.MeterEntries != null)
            {
                foreach (var entry in MeterInfo.MeterEntries)
                {
                    var newValue = MeterSlots.GetRawMeterValue(entry);
                    // The offset is subtracted only from converted readings; NaN readings use
                    // NullValue unchanged.
                    var convertedValue = double.IsNaN(newValue) ? NullValue : ConvertValue(newValue) - Offset;

                    // A NaN from the conversion fails both comparisons and is dropped.
                    if ((CombinationMethod == MultiSlotCombinationMethod.Min) &&
                        (convertedValue < max))
                    {
                        max = convertedValue;
                    }
                    else if ((CombinationMethod == MultiSlotCombinationMethod.Max) &&
                              (convertedValue > max))
                    {
                        max = convertedValue;
                    }
                    else if (CombinationMethod == MultiSlotCombinationMethod.Average)
                    {
                        sum += convertedValue;
                        count++;
                    }
                    else if ((CombinationMethod == MultiSlotCombinationMethod.FirstOfVisibleInputs) &&
                             !firstFound && !double.IsNaN(newValue))
                    {
                        max = convertedValue;
                        firstFound = true;
                    }
                }
            }

            if (CombinationMethod == MultiSlotCombinationMethod.Average && count > 0)
            {
                max = sum / count;
            }

            Value = max;
        }

        /// <summary>
        /// Set meter bar's current value to matched nulled value.
        /// </summary>
        public void Reset()
        {
            Value = NullValue;
        }
    }
}
