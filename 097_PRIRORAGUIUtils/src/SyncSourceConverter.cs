/*
 * Two-way conversion between a SyncSource and its display string, done through SyncSourceHelpers
 * in both directions. Failures in either direction are traced and give UnsetValue.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Sync Source Converter
    /// </summary>
    public sealed class SyncSourceConverter : IValueConverter
    {
        private static readonly SyncSourceConverter s_instance = new SyncSourceConverter();

        public static SyncSourceConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SyncSource sync_source)
            {
                string result = SyncSourceHelpers.ToDisplayString(sync_source);
                // An empty display string counts as a failed lookup: it is traced and replaced by
                // UnsetValue, so the target shows its fallback instead of blank text.
                if (result != string.Empty)
                {
                    return result;
                }
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "SyncSourceConverter: Cannot convert value to a SyncSource string");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToSyncSource reports success through its return value and writes the parsed value to
            // the out parameter; a failure, or input that is not a string, leaves the source
            // unchanged.
            if (value is string str && SyncSourceHelpers.ToSyncSource(str, out SyncSource sync_source))
            {
                return sync_source;
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "SyncSourceConverter: Cannot convert back value to a SyncSource");
            return DependencyProperty.UnsetValue;
        }
    }
}
