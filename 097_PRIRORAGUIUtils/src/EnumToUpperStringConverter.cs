/*
 * Shows an enum value as its upper-case name and parses the text back into the bound enum type.
 * Both directions are delegated to EnumConverterUtils.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter for displaying enum values in upper case
    /// Used in Buttons with Color options
    /// </summary>
    public sealed class EnumToUpperStringConverter : IValueConverter
    {
        private static readonly EnumToUpperStringConverter s_instance = new EnumToUpperStringConverter();

        public static EnumToUpperStringConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GUIUtils.Operator.EnumConverterUtils.EnumToString(value).ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The text is passed without changing its case, and targetType names the enum to parse
            // into; value must be non-null because ToString is called on it.
            return GUIUtils.Operator.EnumConverterUtils.StringToEnum(value.ToString(), targetType);
        }
    }
}
