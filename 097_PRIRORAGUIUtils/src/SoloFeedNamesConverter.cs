/*
 * Converts a PathMainSoloFeedPoint to its full display name, for string targets only. The value's
 * type must match exactly, and other types or targets are traced and give UnsetValue. The reverse
 * direction is refused.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Solo Feed Names Converter
    /// </summary>
    public sealed class SoloFeedNamesConverter : IValueConverter
    {
        private static readonly SoloFeedNamesConverter s_instance = new SoloFeedNamesConverter();

        public static SoloFeedNamesConverter Instance
        {
            get => s_instance;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The target type is checked first, so even a null value bound to a property that is
            // not a string is reported as an error.
            if (targetType != typeof(string))
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "SoloFeedNamesConverter: Expecting to convert to string");
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                // A null value on a string target shows as empty text without a trace.
                return "";
            }

            // The GetType comparison needs the exact type, so a boxed int with the same numeric
            // value is rejected, unlike SoloBusConverter, which parses text.
            if (value.GetType() != typeof(PathMainSoloFeedPoint))
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "SoloFeedNamesConverter: Unexpected value type");
                return DependencyProperty.UnsetValue;
            }

            return SoloFeedNames.FullDisplayName((PathMainSoloFeedPoint)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "SoloFeedNamesConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
