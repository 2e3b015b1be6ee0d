using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.IONet.Converters
{
    /// <summary>True shows an element (Visible); false or no value collapses it. Back: Visible is true.</summary>
    public class BoolToVisibilityConverter : ConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }

    /// <summary>The opposite of a bool, both ways; a value that is no bool counts as false.</summary>
    public class InverseBooleanConverter : ConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// True when every bound value is true (a value that is no bool counts as false). Bound to a
    /// <see cref="Visibility"/>, true shows the element and false collapses it. Nothing is converted back.
    /// </summary>
    public class AllTrueMultiConverter : ConverterExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool allTrue = values != null && values.All(value => value is bool b && b);
            if (targetType == typeof(Visibility))
            {
                return allTrue ? Visibility.Visible : Visibility.Collapsed;
            }

            return allTrue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return targetTypes.Select(type => Binding.DoNothing).ToArray();
        }
    }
}
