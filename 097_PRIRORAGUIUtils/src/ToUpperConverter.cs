/*
 * Upper-cases a bound string for display; non-string values are traced and yield UnsetValue, and
 * ConvertBack is refused.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class ToUpperConverter : IValueConverter
    {
        public ToUpperConverter() { }

        public static ToUpperConverter Instance { get; } = new ToUpperConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // Null returns UnsetValue without tracing, unlike other non-string values.
                return DependencyProperty.UnsetValue;
            }

            if (value is string)
            {
                // ToUpper() follows the current thread culture; the culture argument passed to
                // Convert is not used here.
                return ((string)value).ToUpper();
            }

            // Only the value's type is logged, not its content.
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ToUpperConverter: Cannot convert value '{0}' to string", value.GetType());
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ToUpperConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
