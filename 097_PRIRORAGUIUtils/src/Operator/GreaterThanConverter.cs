namespace PRIRORA.GUIUtils.Operator
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converter to determine whether one value is greater than another - the values are passed through as an array and indexed.
    /// </summary>
    public class GreaterThanConverter : IValueConverter, IMultiValueConverter
    {
        private static readonly GreaterThanConverter s_instance = new GreaterThanConverter();

        /// <summary>
        /// Gets the instance of the converter (singleton).
        /// </summary>
        /// <value>Instance of the converter</value>
        public static GreaterThanConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IMultiValueConverter Members

        /// <summary>
        /// Convert one object to another.
        /// </summary>
        /// <param name="values">Array of values.</param>
        /// <param name="targetType">Targert type.</param>
        /// <param name="parameter">Parameter for the converter.</param>
        /// <param name="culture">The culture used for the conversion.</param>
        /// <returns>Converted value.</returns>
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((values == null) || (values.Length < 2) || (values[0] == null) || (values[1] == null))
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "GreaterThanConverter: values must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // At this point there are at least two entries, neither of them null. A value that cannot be parsed
            // becomes 0, so "abc" > -1 is true. Parsing uses the current thread culture, not the
            // culture argument.
            double.TryParse(values[0].ToString(), out double val1);
            double.TryParse(values[1].ToString(), out double val2);

            // The comparison is strict, so equal values give false.
            return val1 > val2;
        }

        /// <summary>
        /// Convert objects from one type to another - not supported and will throw a trace error.
        /// </summary>
        /// <param name="value">Unused.</param>
        /// <param name="targetTypes">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>Nothing.</returns>
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "GreaterThanConverter: ConvertBack not supported");
            return null;
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Convert one object to another.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter for the converter.</param>
        /// <param name="culture">The culture used for the conversion.</param>
        /// <returns>Converted value.</returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // In the single-value form, the parameter is the threshold. Example: a value of 5 with
            // ConverterParameter 3 gives true.
            if ((value == null) || (parameter == null))
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "GreaterThanConverter: values must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // A value that cannot be parsed compares as 0, not as an error. Parsing uses the
            // current thread culture.
            double.TryParse(value.ToString(), out double val1);
            double.TryParse(parameter.ToString(), out double val2);

            return val1 > val2;
        }

        /// <summary>
        /// Convert objects from one type to another - not supported and will throw a trace error.
        /// </summary>
        /// <param name="value">Unused.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>Nothing.</returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "GreaterThanConverter: ConvertBack not supported");
            return null;
        }

        #endregion
    }
}
