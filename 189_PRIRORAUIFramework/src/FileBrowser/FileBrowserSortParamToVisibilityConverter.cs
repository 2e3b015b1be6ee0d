/*
 * Converts a FileBrowserSortParameters value to Visible when it equals the enum member named by
 * the converter parameter, and to Collapsed for any other value, a non-enum value or a name that
 * does not parse. Conversion works in one direction only; ConvertBack returns UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

using PRIRORA.UIFramework.Sorter.FileBrowser;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class FileBrowserSortParamToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible = false;
            // A null parameter throws here.
            string parameterString = parameter.ToString();

            if (value is FileBrowserSortParameters)
            {
                FileBrowserSortParameters sortParameters = (FileBrowserSortParameters)value;
                FileBrowserSortParameters parsedParam;

                // The parse is case-sensitive, so a name that differs in case leaves the result
                // Collapsed.
                if (Enum.TryParse(parameterString, out parsedParam))
                {
                    visible = sortParameters.Equals(parsedParam);
                }
            }

            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
