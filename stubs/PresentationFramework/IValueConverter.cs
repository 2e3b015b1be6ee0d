// Stand-in for WPF's System.Windows.Data.IValueConverter (PresentationFramework), which Mono has not: the views' value
// converters (107's IoDeviceClassificationToTypeConverter) can then be loaded and called under Mono. A converter turns
// a bound source value into the value shown (Convert) and back (ConvertBack).
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
