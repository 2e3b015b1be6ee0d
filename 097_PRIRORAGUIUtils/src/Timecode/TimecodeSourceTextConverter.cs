/*
 * Formats a TimecodeSource for display as its port name, a dash and its source name. For example,
 * port A with source NotSet gives "A - Not set".
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.GUIUtils.Timecode
{
    public sealed class TimecodeSourceTextConverter : IValueConverter
    {
        public static TimecodeSourceTextConverter Instance { get; } = new TimecodeSourceTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other type, including null, yields UnsetValue so the binding uses its fallback.
            if( value is TimecodeSource src )
            {
                string srcString = src.Source == TimecodeSourceNames.NotSet
                    ? "Not set"
                    : src.Source.ToString();

                return src.PortName + " - " + srcString;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// The conversion is one-way: values coming back from the target are traced as errors
			// and ignored.
			global::GUIUtils.ConverterTrace.Source.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "TimecodeSourceTextConverter: ConvertBack not supported" );
			return DependencyProperty.UnsetValue;
        }
    }
}
