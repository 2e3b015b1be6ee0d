using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIRORA.IONet.Views
{
    /// <summary>
    /// True when there is a bound value, false when it is null; bound to a <see cref="Visibility"/>, a value shows the
    /// element and null collapses it (the setup menu's remote device settings, 150, show only for a selected device).
    /// Nothing is converted back.
    /// </summary>
    public class NullBooleanConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool hasValue = value != null;
            if (targetType == typeof(Visibility))
            {
                return hasValue ? Visibility.Visible : Visibility.Collapsed;
            }

            return hasValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
