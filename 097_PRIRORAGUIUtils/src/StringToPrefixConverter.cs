using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter takes a string and parameter to truncate a string from the front 
    /// Used in Keys and slates identity label display
    /// </summary>
    public sealed class StringToPrefixConverter : IValueConverter
    {
        private static readonly StringToPrefixConverter s_instance = new StringToPrefixConverter();

        public static StringToPrefixConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string valueString = value as string;
            if (valueString != null)
            {
                // An empty label or a missing parameter returns the label untouched.
                if (valueString.Length == 0 || parameter == null)
                    return valueString;

                if (!int.TryParse(parameter.ToString(), out int parameterInt)) // no prefix specified
                    return valueString;

                // A prefix length equal to the label length still takes the Substring path and
                // gives the whole label back.
                if (parameterInt > valueString.Length) // label is shorter than prefix so no truncation
                    return valueString;

                // Keeps the first parameterInt characters, so "Slate12" with parameter 4 gives
                // "Slat". A negative parameter throws here.
                valueString = valueString.Substring(0, parameterInt);
            }

            // Non-string values come back as null, not UnsetValue.
            return valueString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "StringToPrefixConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
