/*
 * Supplies the sign part of a fader minimum or maximum label, using the same ValueLabels test as
 * FaderMinMaxLabelConverter. When the DisplayAs and value give a fixed label, it returns empty
 * text, so no sign appears beside that label. Otherwise it hands the value to
 * ValueSignConverter.Instance with the same target type, parameter and culture. The constructor is
 * private, so Instance is the only instance.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    public class FaderMinMaxLabelValueSignConverter : IMultiValueConverter
    {
        private FaderMinMaxLabelValueSignConverter()
        {
        }

        public static FaderMinMaxLabelValueSignConverter Instance => s_instance;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "FaderMinMaxLabelValueSignConverter: must have a value supplied");
                return DependencyProperty.UnsetValue;
            }

            // An unset first value means the binding has not resolved yet, so it is passed on
            // without being logged.
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (!(values[0] is double))
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "FaderMinMaxLabelValueSignConverter: Unsupported conversion type");
                return DependencyProperty.UnsetValue;
            }

            var value = (double)values[0];

            if (values.Length > 1 && values[1] is DisplayAs && !string.IsNullOrEmpty(ValueLabels.ValueLabel((DisplayAs)values[1], value)))
            {
                return string.Empty;
            }

            // Only the double is passed on, and any values after the second are ignored.
            return ValueSignConverter.Instance.Convert(value, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "FaderMinMaxLabelValueSignConverter: ConvertBack not supported");
            return null;
        }

        private static readonly FaderMinMaxLabelValueSignConverter s_instance =
            new FaderMinMaxLabelValueSignConverter();
    }
}
