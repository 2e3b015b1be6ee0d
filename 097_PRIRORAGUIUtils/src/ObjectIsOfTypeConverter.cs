using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter takes an object and check's if its type
    /// is of the specified converter parameter type
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    public sealed class ObjectIsOfTypeConverter : IValueConverter
    {
        public static ObjectIsOfTypeConverter Instance { get; } = new ObjectIsOfTypeConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or a parameter that is not a Type, gives false.
            return parameter is Type type && type.IsInstanceOfType(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported.
            return DependencyProperty.UnsetValue;
        }
    }
}
