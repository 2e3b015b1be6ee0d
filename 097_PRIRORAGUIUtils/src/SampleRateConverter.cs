/*
 * Converts a SampleRate to its display name, and a display name back to a SampleRate, through
 * SampleRateDisplayNames in both directions.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using PRIRORA.DisplayUtils.DisplayNames;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Sample Rate Converter
    /// </summary>
    public sealed class SampleRateConverter : IValueConverter
    {
        private static readonly SampleRateConverter s_instance = new SampleRateConverter();

        public static SampleRateConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SampleRate sample_rate)
            {
                return SampleRateDisplayNames.ToDisplayName(sample_rate);
            }

            // Input that is not a SampleRate, including null, shows as the literal text "unknown"
            // with no trace, unlike the reverse direction.
            return "unknown";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str)
            {
                // ToSampleRate returns null for text it does not recognise. That case, and input
                // that is not a string, is traced and gives UnsetValue, so the source is not
                // updated.
                SampleRate? sample_rate = SampleRateDisplayNames.ToSampleRate(str);
                if (sample_rate.HasValue)
                {
                    return sample_rate.Value;
                }
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "SampleRateConverter: ConvertBack unexpected value type");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
