/*
 * Shows the full display name of a SoloBusToFeed value from SoloFeedNames. The value is matched by
 * its text, so anything whose ToString parses as a SoloBusToFeed name or number is accepted. Null
 * shows as empty, and the reverse direction is refused.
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
    /// Solo Bus Converter
    /// </summary>
    public sealed class SoloBusConverter : IValueConverter
    {
        private static readonly SoloBusConverter s_instance = new SoloBusConverter();

        public static SoloBusConverter Instance
        {
            get => s_instance;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue passes straight through, so a binding that has no value yet stays unset
            // instead of being traced as an error.
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                return "";
            }

            // Enum.TryParse also accepts numeric text, so a boxed 3 parses to value 3 even if no
            // SoloBusToFeed member has that value.
            if (Enum.TryParse(value.ToString(), out SoloBusToFeed solo_feed))
            {
                return SoloFeedNames.FullDisplayName(solo_feed);
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "SoloBusConverter: Unexpected value type '{0}'", value.GetType());
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "SoloBusConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

    }
}
