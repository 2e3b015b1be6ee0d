/*
 * Formats a fader's minimum or maximum value as a short label for a multi-binding. values[0] is
 * the raw double. An optional DisplayAs in values[1] lets ValueLabels supply a fixed label or
 * remaps the value, and an optional DisplayUnits in values[2] converts the value into display
 * units. The number is then printed compactly: from 1000 up, k marks thousands, and infinities
 * print as ∞. A bool parameter of false keeps the sign; otherwise the magnitude is shown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;

namespace PRIRORA.GUIUtils
{
    public sealed class FaderMinMaxLabelConverter : IMultiValueConverter
    {
        /// <summary>
        /// The invariant culture itself is read-only, so it is cloned. The copy prints k wherever
        /// the format places a decimal point.
        /// </summary>
        static FaderMinMaxLabelConverter()
        {
            s_kCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            s_kCulture.NumberFormat.NumberDecimalSeparator = "k";
        }

        public FaderMinMaxLabelConverter()
        {
        }

        public static FaderMinMaxLabelConverter Instance => s_instance;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "FaderMinMaxLabelConverter: must have a value supplied");
                return DependencyProperty.UnsetValue;
            }

            if (values[0] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (!(values[0] is double))
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "FaderMinMaxLabelConverter: Unsupported conversion type");
                return DependencyProperty.UnsetValue;
            }

            var value = (double)values[0];
            {
                // Without a DisplayAs, the value is formatted as given.
                if (values.Length > 1 && values[1] is DisplayAs)
                {
                    var displayAs = (DisplayAs)values[1];
                    var label = ValueLabels.ValueLabel(displayAs, value);
                    if (!string.IsNullOrEmpty(label))
                    {
                        return label;
                    }

                    // Decibel values below -85 become minus infinity. The two remapping branches
                    // skip the units conversion.
                    if (displayAs == DisplayAs.Decibels && value < -85)
                    {
                        value = double.NegativeInfinity;
                    }
                    else if (displayAs == DisplayAs.DecibelsAsLimitedPercentageOfMaxRating)
                    {
                        value = RealValueConstants.MapPseudoInfinityToInfinity(value);
                    }
                    else if (values.Length > 2 && values[2] is DisplayUnits)
                    {
                        var displayUnits = (DisplayUnits)values[2];
                        if (!displayAs.GetDisplayValue(value, displayUnits, out value))
                        {
                            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                                "FaderMinMaxLabelConverter: Display Units Converter failed");
                            return DependencyProperty.UnsetValue;
                        }
                    }
                }
            }

            // Example: -90 dB becomes minus infinity. With no parameter its magnitude is used, so
            // it prints as ∞.
            var nudgedValue = !(parameter is bool) || (bool)parameter ? System.Math.Abs(value) : value;
            if (double.IsInfinity(nudgedValue))
            {
                return nudgedValue > 0 ? "∞" : "-∞";
            }

            // Negative values, kept when the parameter is false, always land here. Example: 12.345
            // prints as 12.35.
            if (nudgedValue < 100.0)
            {
                return nudgedValue.ToString("0.##", CultureInfo.InvariantCulture);
            }

            if (nudgedValue < 1000.0)
            {
                return nudgedValue.ToString("0.#", CultureInfo.InvariantCulture);
            }

            // Exact thousands drop the decimal part: 2000 prints as 2k and 100000 as 100k.
            if ((nudgedValue % 1000.0).Equals(0))
            {
                return nudgedValue / 1000 + "k";
            }

            if (nudgedValue >= 100000.0)
            {
                // The comma before the point scales the value by 1000, and the point prints as k.
                // Example: 123456 becomes 123.456, which rounds to 123k5.
                return nudgedValue.ToString("0,.0", s_kCulture);
            }

            // Between 1000 and 100000, multiples of 10 use k notation with up to two decimals, so
            // 1250 prints as 1k25 and 1500 as 1k5. Other values print whole, so 1234 stays 1234.
            return (nudgedValue % 10.0).Equals(0) ? nudgedValue.ToString("0,.0#", s_kCulture) : nudgedValue.ToString("0", CultureInfo.InvariantCulture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "FaderMinMaxLabelConverter: ConvertBack not supported");
            return null;
        }

        private static readonly FaderMinMaxLabelConverter s_instance = new FaderMinMaxLabelConverter();

        // use a modifed V-I culture for the k suffix instad of .
        private static readonly CultureInfo s_kCulture;
    }
}
