namespace PRIRORA.GUIUtils.Operator
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Data;
    using System.Linq;

    /// <summary>
    /// Converter that adds a list of values together.
    /// </summary>
    public sealed class AdditionConverter : IMultiValueConverter
    {
        private static readonly AdditionConverter s_instance = new AdditionConverter();

        /// <summary>
        /// Gets the instance of the converter (singleton).
        /// </summary>
        /// <value>Instance of the converter</value>
        public static AdditionConverter Instance
        {
            get { return s_instance; }
        }

        #region IMultiValueConverter Members

        /// <summary>
        /// Function that converts a collection of values into a single value (the sum of the values as a double).
        /// Only entries of <paramref name="values"/> that are ints or doubles are summed.
        /// </summary>
        /// <param name="values">Collection of values to sum.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">Parameter for the converter to use.</param>
        /// <param name="culture">Culture the conversion is happening in.</param>
        /// <returns>The summed value.</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are neither int nor double, such as float, decimal, strings or
            // UnsetValue, are skipped silently rather than failing. An empty array gives 0.0.
            // Example: {2, 1.5, "x"} gives 3.5.
            double sum = 0;

            if (values == null)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "AdditionConverter: values must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // Add all of the values that are ints together
            sum = values.OfType<int>().Aggregate(sum, (current, value) => current + value);

            // Add all of the values that are doubles together
            sum = values.OfType<double>().Aggregate(sum, (current, value) => current + value);

            return sum;
        }

        /// <summary>
        /// Does the opposite of a normal convert, called when updating source in a two way binding.
        /// Not supported.
        /// </summary>
        /// <param name="value">Parameter not supported.</param>
        /// <param name="targetTypes">Parameter not supported.</param>
        /// <param name="parameter">Parameter not supported.</param>
        /// <param name="culture">Parameter not supported.</param>
        /// <returns>Nothing.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "AdditionConverter: ConvertBack not supported");
            // Returning null from ConvertBack means no source values are updated.
            return null;
        }

        #endregion
    }
}
