/*
 * Multi-binding converter that shows an element only when its first two bound values are equal:
 * equal gives Visible, unequal gives Collapsed. Fewer than two values is traced and gives
 * UnsetValue; values past the second are ignored.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter takes two values in an array of objects and converts
    /// 1 if equal to Visible Visibility
    /// 2 if different to Collapsed Visibility
    /// Used in ScribblePath, PushToLineNavigator dialogue control
    /// </summary>
    public sealed class EqualityToVisibilityConverter : IMultiValueConverter
    {
        private static readonly EqualityToVisibilityConverter s_instance = new EqualityToVisibilityConverter();

        public static EqualityToVisibilityConverter Instance => s_instance;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "EqualityToVisibilityConverter: Must have 2 values to compare.");
                return DependencyProperty.UnsetValue;
            }

            // A null in either slot gives UnsetValue without a trace, leaving the target at its
            // fallback rather than Collapsed.
            if (values[0] == null || values[1] == null)
                return DependencyProperty.UnsetValue;

            // Comparison uses values[0].Equals, so the boxed types must match: an int 1 and a
            // double 1.0 compare unequal and give Collapsed.
            return values[0].Equals(values[1]) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "EqualityToVisibilityConverter: ConvertBack not supported");
            return null;
        }
    }
}
