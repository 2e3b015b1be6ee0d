/*
 * Maps a bool binding to a row height so a file browser column can be shown or collapsed. True
 * gives the standard height and false gives zero. Anything else is traced as an error and yields
 * UnsetValue, so the binding falls back. Back-conversion is refused in the same way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public class BoolToFileBrowserColumnHeightConverter: IValueConverter
    {
        /// <summary>
        /// Height in device-independent units used for a visible row.
        /// </summary>
        private const double GridRowStdHeight = 30;


        public object Convert(object value, Type targetType
            , object parameter, CultureInfo culture)
        {
            if (value is bool) {
                bool boolValue = (bool)value;

                // The ternary promotes 0 to double, so both branches box a double: true gives 30.0
                // and false gives 0.0.
                return (boolValue) ? GridRowStdHeight : 0; // if true, return standard height, otherwise collapse
            }

            global::GUIUtils.ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                                 0,
                                                 string.Format(
                                                     "BoolToFileBrowserColumnHeightConverter.Convert: Cannot convert non-bool value to double. value is {0}",
                                                     value));

            // Null and every non-bool input end here, including a nullable bool with no value,
            // which boxes to null.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType
            , object parameter, CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                                 0,
                                                 "BoolToFileBrowserColumnHeightConverter: ConvertBack not supported");

            return DependencyProperty.UnsetValue;
        }
    }
}
