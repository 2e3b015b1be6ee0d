/*
 * Multi-binding converter that returns the smaller of the first two bound doubles. A single input
 * passes through unchanged. No inputs, or inputs that are not doubles, are traced and give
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
    /// Converter takes doubles and chooses the smaller of the first two
    /// </summary>
    public sealed class MinimumConverter : IMultiValueConverter
    {
        private static readonly MinimumConverter s_instance = new MinimumConverter();

        public static MinimumConverter Instance => s_instance;


        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 1)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "MinimumConverter: No value input to this converter");
                return DependencyProperty.UnsetValue;
            }
            else if (values.Length < 2)
            {
                // With one value it is returned as-is, whatever its type, and no double check is
                // made.
                return values[0];
            }

            // Both must be boxed doubles; a bound int fails this test even though it is numeric.
            if (values[0] is double all_0 && values[1] is double all_1)
            {
                // Math.Min returns NaN if either input is NaN, so Min(NaN, 5.0) is NaN.
                return Math.Min(all_0, all_1);
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "MinimumConverter: Cannot find the minimum of non-double values");
            return DependencyProperty.UnsetValue; // Displayed blank
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "MinimumConverter: ConvertBack not supported");
            return null;
        }
    }
}
