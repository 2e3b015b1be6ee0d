/*
 * Builds the complement of ClipGeometryRectangleConverter's rectangle. From the same four doubles
 * it returns the Rect covering the trailing part of the element that the leading clip leaves out.
 * Both converters compute the fraction in the same way, so their two rectangles side by side tile
 * the full width. ConvertBack is not supported.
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
    public sealed class ClipGeometryRectangleInverseConverter : IMultiValueConverter
    {
        public ClipGeometryRectangleInverseConverter()
        {
        }

        public static ClipGeometryRectangleInverseConverter Instance => s_instance;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 4)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "ClipGeometryRectangleInverseConverter: Wrong number of input values");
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

                    // Uses the same rule as the leading converter: extent divided by maximum,
                    // capped at 1, with a maximum of zero or less treated as 1.
                    var fractionOfTextThatFits = maximumTextWidth > 0.0 ? textExtentWidth / maximumTextWidth : 1.0;

                    fractionOfTextThatFits = Math.Min(fractionOfTextThatFits, 1.0);

                    // Example: width 200, extent 30 and maximum 60 give a fraction of 0.5 and
                    // Rect(100, 0, 100, height). At a full fit the width is 0 and the rectangle
                    // sits at the right edge.
                    var len = width * (1 - fractionOfTextThatFits);

                    return new Rect(width * fractionOfTextThatFits, 0, len, height);
                }
                catch (Exception e)
                {
                    ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                        "ClipGeometryRectangleInverseConverter: Exception during conversion: {0}", e);
                    return DependencyProperty.UnsetValue;
                }
            }

            // Unset values on their own are expected while bindings are still being resolved, so
            // only inputs of another type are logged.
            if (values.Any(value => (value != DependencyProperty.UnsetValue && !(value is double))))
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "ClipGeometryRectangleInverseConverter: Bad input values: {0} {1} {2} {3}",
                    values[0], values[1], values[2], values[3]);
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "ClipGeometryRectangleInverseConverter: ConvertBack not supported");
            return null;
        }

        private static readonly ClipGeometryRectangleInverseConverter s_instance =
            new ClipGeometryRectangleInverseConverter();
    }
}
