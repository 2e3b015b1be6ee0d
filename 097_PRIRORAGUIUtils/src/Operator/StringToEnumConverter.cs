namespace PRIRORA.GUIUtils.Operator
{
    using System;
    using System.Diagnostics;
    using System.Windows.Data;
    using System.Windows;

    /// <summary>
    /// Converter that allows a binding source value to be an enum and the binding target value to be a string.
    /// </summary>
    public sealed class StringToEnumConverter : IValueConverter
    {
        private static readonly StringToEnumConverter s_instance = new StringToEnumConverter();

        /// <summary>
        /// Gets the converter instance (singleton).
        /// </summary>
        /// <value>Instance of the converter.</value>
        public static StringToEnumConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        /// <summary>
        /// Converts the string form of a value into an enum of the type given as parameter.
        /// </summary>
        /// <param name="value">The value whose string form is converted to an enum.</param>
        /// <param name="targetType">The requested type for the conversion.</param>
        /// <param name="parameter">The type that we want to convert to.</param>
        /// <param name="culture">Culture to used for the conversion.</param>
        /// <returns>The converted enum.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "StringToEnumConverter: Enum type passed in parameter cannot be null.");
                return DependencyProperty.UnsetValue;
            }

            // The parameter must be a Type object, for example one supplied with x:Type. A type
            // name given as a string falls through to UnsetValue.
            if (value != null && (parameter as Type) != null)
            {
                // A null value falls through to UnsetValue. Any
                // non-null value is converted through its string form.
                return EnumConverterUtils.StringToEnum(value.ToString(), parameter as Type);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts an enum back to its string name for binding updates.
        /// </summary>
        /// <param name="value">The enum to convert back to a string.</param>
        /// <param name="targetType">>The type of the binding property.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Culture to use for this conversion.</param>
        /// <returns>String name of the enum.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unnamed or non-enum value gives an empty string, and StringToEnum treats an empty
            // string as UnsetValue.
            return EnumConverterUtils.EnumToString(value);
        }

        #endregion
    }
}
