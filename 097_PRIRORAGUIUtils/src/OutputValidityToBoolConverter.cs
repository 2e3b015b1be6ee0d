/*
 * Maps an OutputValidity to a bool for binding: true for Valid and false for any other member. Any
 * other input, null included, gives UnsetValue, and ConvertBack always gives UnsetValue.
 */
namespace PRIRORA.GUIUtils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using PRIRORA.NetworkTypes;


    public class OutputValidityToBoolConverter : IValueConverter
    {
        public OutputValidityToBoolConverter()
        {
        }

        /// <summary>
        /// Shared instance for XAML use; the public constructor still allows separate instances.
        /// </summary>
        public static OutputValidityToBoolConverter Instance { get; } = new OutputValidityToBoolConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is OutputValidity validity)
            {
                return validity == OutputValidity.Valid;
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Windows.DependencyProperty.UnsetValue;
    }
}
