/*
 * Drops a fixed number of leading characters from a bound string, with the count taken from
 * ConverterParameter; ConvertBack is refused.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class StringWithoutPrefixConverter : IValueConverter
    {
        public StringWithoutPrefixConverter() { }

        private static readonly StringWithoutPrefixConverter s_instance = new StringWithoutPrefixConverter();
        public static StringWithoutPrefixConverter Instance
        {
            get { return s_instance; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string stringValue = value as string;

            if (stringValue != null)
            {
                // An empty string, a missing parameter, a count that does not parse, or a count
                // longer than the string all return the input unchanged, without tracing.
                if (stringValue.Length == 0 || parameter == null)
                {
                    return stringValue;
                }

                int numOfCharsExcludeFromPrefix;
                if (!Int32.TryParse(parameter.ToString(), out numOfCharsExcludeFromPrefix))
                {
                    return stringValue;
                }

                // A count equal to the length passes this check and yields an empty string.
                if (numOfCharsExcludeFromPrefix > stringValue.Length)
                {
                    return stringValue;
                }

                // For example, "ABC-123" with parameter 4 gives "123".
                return stringValue.Substring(numOfCharsExcludeFromPrefix, (stringValue.Length - numOfCharsExcludeFromPrefix));
            }

            // Non-string values, null included, give null rather than UnsetValue.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringToPrefixConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
