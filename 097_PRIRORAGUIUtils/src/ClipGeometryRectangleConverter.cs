/*
 * Builds a clipping rectangle, anchored at the left edge, that shows the leading part of an
 * element in proportion to how much of some text fits. It reads four doubles from a multi-binding
 * and returns a Rect. Instance is a shared instance for bindings, and ConvertBack is not
 * supported.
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
    // Converts list of values to a rectangle used for clipping
    public sealed class ClipGeometryRectangleConverter : IMultiValueConverter
    {
        public ClipGeometryRectangleConverter()
        {
        }

        public static ClipGeometryRectangleConverter Instance => s_instance;

        /// <summary>
        /// The values are, in order, the element width, the element height, the text extent width
        /// and the maximum text width.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 4)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "ClipGeometryRectangleConverter: Wrong number of input values");
                return DependencyProperty.UnsetValue;
            }

            if (values[0] is double && values[1] is double && values[2] is double && values[3] is double)
            {
                try
                {
                    var width = (double)values[0];
                    var height = (double)values[1];
                    var textExtentWidth = (double)values[2];
                    var maximumTextWidth = (double)values[3];

                    // A maximum of zero or less counts as a full fit. Example: width 200, extent
                    // 30 and maximum 60 give a fraction of 0.5 and Rect(0, 0, 100, height). An
                    // extent above the maximum is capped at 1, so the full width shows.
                    var fractionOfTextThatFits = maximumTextWidth > 0.0 ? textExtentWidth / maximumTextWidth : 1.0;

                    fractionOfTextThatFits = Math.Min(fractionOfTextThatFits, 1.0);

                    var len = width * fractionOfTextThatFits;

                    return new Rect(0, 0, len, height);
                }
                catch (Exception e)
                {
                    ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                        "ClipGeometryRectangleConverter: Exception during conversion: {0}", e);
                    return DependencyProperty.UnsetValue;
                }
            }

            // If every value is a double or UnsetValue, some binding simply has no value yet. That
            // happens while bindings attach, so only values of another type are logged.
            if (values.Any(value => (value != DependencyProperty.UnsetValue && !(value is double))))
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "ClipGeometryRectangleConverter: Bad input values: {0} {1} {2} {3}",
                    values[0], values[1], values[2], values[3]);
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "ClipGeometryRectangleConverter: ConvertBack not supported");
            return null;
        }

        private static readonly ClipGeometryRectangleConverter s_instance = new ClipGeometryRectangleConverter();
    }
}
