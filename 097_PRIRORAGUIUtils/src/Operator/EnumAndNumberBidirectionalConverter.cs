namespace PRIRORA.GUIUtils.Operator
{
    using System;
    using System.Windows.Data;
    using System.Windows;

    /// <summary>
    /// Converter that allows a binding source value to be an enum and the binding target value to be an int.
    /// </summary>
    public sealed class EnumAndNumberBidirectionalConverter : IValueConverter
    {
        private static readonly EnumAndNumberBidirectionalConverter s_instance = new EnumAndNumberBidirectionalConverter();

        /// <summary>
        /// Gets the instance of the converter (singleton).
        /// </summary>
        /// <value>Instance of the converter.</value>
        public static EnumAndNumberBidirectionalConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region Public methods

        /// <summary>
        /// Function to convert the value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type that the value should be converted to.</param>
        /// <param name="parameter">Parameter for the converter.</param>
        /// <param name="culture">Culture to use for the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value passes through as null in both directions.
            if (value == null)
            {
                return null;
            }

            // When the binding target is an enum, the numeric value is mapped onto a member.
            // Enum.ToObject accepts values that match no named member, and it throws for
            // non-integral input.
            if (targetType.IsEnum)
            {
                return Enum.ToObject(targetType, value);
            }

            if (value.GetType().IsEnum)
            {
                // Enum to number yields the enum's underlying integral type, for example an int
                // for a default enum or a byte for a byte-based one, not always an int.
                return System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }

            // Returns null when neither side is an enum.
            return null;
        }

        /// <summary>
        /// Function to convert the value back from its target type.
        /// </summary>
        /// <param name="value">The value being converted back.</param>
        /// <param name="targetType">The type the value is being converted from.</param>
        /// <param name="parameter">Parameter for the converter to use.</param>
        /// <param name="culture">Culture to use for the conversion.</param>
        /// <returns>The decoded value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion rules are identical for two-way binding so just delegate
            return this.Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
