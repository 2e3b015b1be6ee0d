/*
 * Replaces one substring with another in a bound string or enum name, taking both from a
 * ConverterParameter written as old|new. A null value, a missing or malformed parameter, and
 * values of other types are traced and yield UnsetValue, and ConvertBack is refused.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class StringReplaceConverter : IValueConverter
    {
        public StringReplaceConverter() { }

        private static readonly StringReplaceConverter s_instance = new StringReplaceConverter();
        public static StringReplaceConverter Instance
        {
            get { return s_instance; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringReplaceConverter | value must be non-null.");
                return DependencyProperty.UnsetValue;
            }

            if (!(parameter is string))
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringReplaceConverter | parameter must be a non-null string.");
                return DependencyProperty.UnsetValue;
            }

            // Only the first two parts are used, so "_| " turns "A_B" into "A B", and anything
            // after a second separator is ignored.
            var parameterStrings = ((string)parameter).Split(new char[] { '|' });
            // A parameter without any '|' splits into a single part and is rejected here.
            if (parameterStrings.Count() < 2)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringReplaceConverter | parameter must contain old and new values separated by '|'.");
                return DependencyProperty.UnsetValue;
            }

            // Enum values are replaced in their ToString() name. Any other value must be a
            // string.
            string input = value.GetType().IsEnum ? value.ToString() : value as string;
            // Reached when the value is neither an enum nor a string, for example an int, because
            // the as cast yields null.
            if (input == null)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringReplaceConverter | value must be a string or an enum.");
                return DependencyProperty.UnsetValue;
            }
            // String.Replace swaps every occurrence, not just the first, and compares ordinally.
            return input.Replace(parameterStrings[0], parameterStrings[1]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringReplaceConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
