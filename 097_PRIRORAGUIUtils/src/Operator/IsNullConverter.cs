using System;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils.Operator
{
    /// <summary>
    /// Value converter that returns true if value is null (defined as whether the reference is null), based on parameter equality can be used to invert the logic.
    /// </summary>
    public class IsNullConverter : IValueConverter
    {
        /// <summary>
        /// Gets the shared instance of the converter.
        /// </summary>
        /// <value>The instance of the converter.</value>
        public static IsNullConverter Instance { get; } = new IsNullConverter();

        #region IValueConverter Members

        /// <summary>
        /// The convert function.
        /// </summary>
        /// <param name="value">The value to evaluate.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">Parameter, if True then the return value is inverted.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>True or False depending on whether the value was null or not.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool invert = false;

            // Invert is on only for a bool true or a string that reads "True" (any case). Any
            // other parameter leaves the plain null test in place.
            if (parameter != null)
            {
                // Check if the parameter is a bool type
                if (parameter is bool boolParam)
                {
                    invert = boolParam;
                }
                else if (bool.TryParse(parameter.ToString(), out bool paramAsBool))
                {
                    invert = paramAsBool;
                }
            }

            // Only a null reference counts. Empty strings, UnsetValue and DBNull are all non-null.
            return invert ? value != null : value == null;
        }

        /// <summary>
        /// Convert back.
        /// </summary>
        /// <param name="value">Parameter not supported.</param>
        /// <param name="targetType">Parameter not supported.</param>
        /// <param name="parameter">Parameter not supported.</param>
        /// <param name="culture">Parameter not supported.</param>
        /// <returns>Nothing.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
