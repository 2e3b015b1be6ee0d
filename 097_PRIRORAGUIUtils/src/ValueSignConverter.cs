/*
 * Produces the sign character to show before a number: "-" for negative, "+" for positive, and an
 * empty string for zero. Floats and doubles within 1e-6 of zero count as zero, while the signed
 * integer types up to long are compared exactly. Null and any type not listed are traced and give
 * UnsetValue.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter takes a variety of number sign types and converts to a display ready string representation of the sign
    /// </summary>
    public sealed class ValueSignConverter : IValueConverter
    {
        private static readonly ValueSignConverter s_instance = new ValueSignConverter();

        /// <summary>
        /// With the constructor private, Instance is the only way to get this converter.
        /// </summary>
        private ValueSignConverter() { }

        public static ValueSignConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "ValueSignConverter: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // Exact type comparison is used, so the boxed type must be one of those listed; a byte
            // or uint falls through to the error path.
            Type value_type = value.GetType();

            // these value types correspond to the types being shown in this dialog currently
            if (value_type == typeof(float))
            {
                float value_float = (float)value;
                // The tolerance treats tiny rounding residue as zero: 0.0000005f gives an empty
                // string, while 0.00001f gives "+".
                if (Math.Abs(value_float) < 1e-6f)
                    return string.Empty;
                // NaN fails every comparison here, so it leaves this block and reaches the trace
                // and UnsetValue.
                if (value_float < 0)
                    return "-";
                if (value_float > 0)
                    return "+";
            }
            else if (value_type == typeof(double))
            {
                double cast_value = (double)value;

                if (Math.Abs(cast_value) < 1e-6)
                    return string.Empty;
                if (cast_value < 0)
                    return "-";
                if (cast_value > 0)
                    return "+";
            }
            else if (value_type == typeof(long) || value_type == typeof(int) || value_type == typeof(short) || value_type == typeof(sbyte))
            {
                // Each listed integer type widens to long without loss, so one comparison covers
                // them all.
                long cast_value = System.Convert.ToInt64(value);

                return cast_value == 0 ? string.Empty :
                    cast_value < 0 ? "-" :
                    "+";
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "ValueSignConverter: Cannot find the sign of the value");
            return DependencyProperty.UnsetValue; // Displayed blank
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "ValueSignConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
