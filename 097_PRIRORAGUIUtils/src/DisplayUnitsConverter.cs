/*
 * Turns a DisplayUnits enum value into the short unit suffix shown next to a number, such as "ms"
 * or "cm". Any other value is traced as an error and gives UnsetValue. One shared instance is
 * exposed for bindings, and the reverse direction is refused.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// DisplayUnitsConverter Converts value to/from DisplayUnits
    ///
    /// Converts DisplayUnits to strings
    /// </summary>
    public sealed class DisplayUnitsConverter : IValueConverter
    {
        private static readonly DisplayUnitsConverter s_instance = new DisplayUnitsConverter();

        public static DisplayUnitsConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value should be a DisplayUnits ...
            if (value is DisplayUnits units)
            {
                // NONE and any enum value not listed below both map to an empty string, so a unit
                // without a suffix shows nothing rather than failing.
                switch (units)
                {
                    case DisplayUnits.NONE:
                        return "";
                    case DisplayUnits.SECONDS:
                        return "s";
                    case DisplayUnits.MILLISECONDS:
                        return "ms";
                    case DisplayUnits.METERS:
                        return "m";
                    case DisplayUnits.CENTIMETERS:
                        return "cm";
                    case DisplayUnits.FEET:
                        return "ft";
                    case DisplayUnits.INCHES:
                        return "in";
                    default:
                        return "";
                }
            }

            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "DisplayUnitsConverter: Cannot convert non-DisplayUnits value");
            // UnsetValue tells WPF the conversion produced no value, so the binding falls back to
            // its FallbackValue or the property's default.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ((TraceSource)global::GUIUtils.ConverterTrace.Source).TraceEvent(TraceEventType.Error, 0, "DisplayUnitsConverter: ConvertBack not supported");
            // There is no way back from a suffix to a unit, so every call is traced and leaves the
            // source untouched.
            return DependencyProperty.UnsetValue;
        }
    }
}
