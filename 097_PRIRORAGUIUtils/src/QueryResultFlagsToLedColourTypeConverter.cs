/*
 * Turns query result flags into an LED colour, or into a fill brush for that colour, depending on
 * the binding's target type. Convert first settles the colour: null means Offline, flags go
 * through GetLedColourType, and anything else fails. It then returns the colour itself for a
 * LedColourType target, or asks LedColourToFillBrushConverter for a brush for a Brush target. The
 * static helpers test flag combinations, and IsOnline honours a global option about the
 * AllChildrenAreOnline flag.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using PRIRORA.DisplayUtils.Routing;
using PRIRORA.NetworkTypes;
using static GUIUtils.Tracing;

namespace PRIRORA.GUIUtils
{
    public sealed partial class QueryResultFlagsToLedColourTypeConverter : IValueConverter
    {
        public static QueryResultFlagsToLedColourTypeConverter Instance { get; } = new QueryResultFlagsToLedColourTypeConverter();

        const string NameOfClass = nameof(QueryResultFlagsToLedColourTypeConverter);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LedColourType ledColour;

            // A null source is shown as Offline rather than traced as an error.
            if (value == null)
            {
                ledColour = LedColourType.Offline;
            }
            else if (value is QueryResultFlags flags)
            {
                GetLedColourType(flags, out ledColour);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "QueryResultFlagsToLedColourTypeConverter: Unsupported value type");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // Target types are compared exactly, so a target of object or SolidColorBrush matches
            // neither branch and reaches the error trace.
            if (targetType == typeof(LedColourType))
            {
                return ledColour;
            }
            else if (targetType == typeof(Brush))
            {
                // The "SATURATED" parameter is passed through to the fill converter, together with
                // a null culture.
                return LedColourToFillBrushConverter.Instance.Convert(ledColour, targetType, "SATURATED", null);
            }

            trace.TraceEvent(TraceEventType.Error, 0, "QueryResultFlagsToLedColourTypeConverter: Cannot convert value");
            return System.Windows.DependencyProperty.UnsetValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            trace.TraceEvent(TraceEventType.Error, 0, "QueryResultFlagsToLedColourTypeConverter: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// True only when every bit of required is set in flags, so a zero required is always
        /// satisfied.
        /// </summary>
        static bool HasFlags(QueryResultFlags flags, QueryResultFlags required)
        {
            return (flags & required) == required;
        }

        static bool IgnoreAllChildrenAreOnline()
        {
            return global::Options.Options.IgnoreQueryResultFlagsAllChildrenAreOnline;
        }

        /// <summary>
        /// When the global option says to ignore AllChildrenAreOnline, Online alone is enough;
        /// otherwise both flags must be set.
        /// </summary>
        static bool IsOnline(QueryResultFlags flags)
        {
            if (!IgnoreAllChildrenAreOnline())
            {
                return HasFlags(flags, QueryResultFlags.Online) && HasFlags(flags, QueryResultFlags.AllChildrenAreOnline);
            }
            return HasFlags(flags, QueryResultFlags.Online);
        }
    }
}
