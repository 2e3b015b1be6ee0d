using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.IONet.Converters
{
    /// <summary>
    /// True when the bound value is the value given as parameter. Back: true gives the parameter's value; false
    /// leaves the source as it is.
    /// </summary>
    public class EnumAsBooleanConverter : ConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? parameter : Binding.DoNothing;
        }
    }

    /// <summary>Shows an element (Visible) while the bound value is the value given as parameter, else collapses it.</summary>
    public class EnumAsVisibilityConverter : ConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible ? parameter : Binding.DoNothing;
        }
    }
}
