/*
 * WPF binding converter that shows any double above 1e11, e.g. 2e11, as the text "Infinity" and
 * passes other values through; ConvertBack returns its input unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    public class DecimalToInfinityConverter : IValueConverter
    {
        private const string Infinity = "Infinity";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is double && (double) value > 100000000000.0 ? Infinity : value;

        public object ConvertBack(object value, Type targeType, object parameter, CultureInfo culture) => value;
    }
}
