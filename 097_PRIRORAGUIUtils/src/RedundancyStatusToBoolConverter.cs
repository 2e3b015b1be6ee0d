/*
 * Holds two converters for the IO card and rack display. RedundancyStatusToBoolConverter maps a
 * RedundancyStatus to a bool through IsActive and maps a bool back through ToRedundancyStatus, so
 * it can serve a two-way binding; null or other types are traced and give UnsetValue.
 * ColumnSpanToVisiblityMeterBridgeConverter is a multi-binding converter that shows a meter bridge
 * slot only when its grid column span is twice the number of 226-pixel slots its width covers, for
 * one to four slots.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter to get represent the RedundancyStatus as a bool to get the IOCard to style itself
    /// </summary>
    public class RedundancyStatusToBoolConverter : IValueConverter
    {
        /// <summary>
        /// The class holds no state, so one shared instance serves every binding.
        /// </summary>
        private static readonly RedundancyStatusToBoolConverter s_instance = new RedundancyStatusToBoolConverter();

        public static RedundancyStatusToBoolConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "RedundancyStatusToBoolConverter.Convert: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            if (value is RedundancyStatus redundancy_status)
            {
                // Which statuses count as true is decided by IsActive, not here; the result is a
                // boxed bool.
                return redundancy_status.IsActive();
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "RedundancyStatusToBoolConverter.Convert: Unsupported target type");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "RedundancyStatusToBoolConverter.ConvertBack: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            if (value is bool active)
            {
                // The reverse mapping goes through ToRedundancyStatus on bool, so the status that
                // true or false produces is decided there.
                return active.ToRedundancyStatus();
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "RedundancyStatusToBoolConverter.ConvertBack: Cannot convert back value");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Converter takes a set of Column Span and Pixel Size values and converts
    /// to Visible Visibility if the Column Span is twice the number of slots
    /// the Pixel Size covers (1 to 4 slots), else to Collapsed Visibility
    /// Used in the Meter Bridge rack slot to control visibility
    /// </summary>
    public sealed class ColumnSpanToVisiblityMeterBridgeConverter : IMultiValueConverter
    {
        /// <summary>
        /// The other widths are exact multiples of this one: 2 × 226 = 452, 3 × 226 = 678, 4 × 226
        /// = 904.
        /// </summary>
        private const double SlotWidth = 226.0;        // 1 slot equals 226.0 pixels
        private const double DoubleSlotWidth = 452.0; // 2 slots
        private const double TripleSlotWidth = 678.0; // 3 slots
        private const double QuadrupleSlotWidth = 904.0; // 4 slots

        /// <summary>
        /// Unlike the other Instance properties, this getter builds a new converter on every
        /// access; it holds no state, so every copy behaves the same.
        /// </summary>
        public static ColumnSpanToVisiblityMeterBridgeConverter Instance => new ColumnSpanToVisiblityMeterBridgeConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "ColumnSpanToVisiblityMeterBridgeConverter: Must have 2 values to compare.");
                return DependencyProperty.UnsetValue;
            }

            // Once the length check passes, a null anywhere in the array stops conversion,
            // including values past the second.
            if (Enumerable.Any(values, so => so == null))
            {
                ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "ColumnSpanToVisiblityMeterBridgeConverter: Must have 2 non-null values to compare.");
                return DependencyProperty.UnsetValue;
            }

            // Types must match exactly: a span bound as double or a width bound as int falls
            // through to UnsetValue without a trace.
            if (values[0] is int columnSpan && values[1] is double pixelSize)
            {
                // Widths are compared with == on doubles, so only exact widths match, and the span
                // must be twice the slot count. Width 678.0 with span 6 gives Visible, while 678.0
                // with span 4, or width 677.5, gives Collapsed.
                return (pixelSize == SlotWidth && columnSpan == 2) || (pixelSize == DoubleSlotWidth && columnSpan == 4) || (pixelSize == TripleSlotWidth && columnSpan == 6) || (pixelSize == QuadrupleSlotWidth && columnSpan == 8) ? Visibility.Visible : Visibility.Collapsed;
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "ColumnSpanToVisiblityMeterBridgeConverter: ConvertBack not supported");
            // Returns a one-element array holding UnsetValue.
            return new[] { DependencyProperty.UnsetValue };
        }
    }
}
