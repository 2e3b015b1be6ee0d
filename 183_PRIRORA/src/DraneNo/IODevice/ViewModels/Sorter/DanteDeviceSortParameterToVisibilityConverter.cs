/*
 * One-way WPF converter that shows an element only when the bound sort key equals the key named by
 * the converter parameter, and collapses it otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.DraneNo.IODevice.ViewModels.Sorter
{
    public class DanteDeviceSortParameterToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolVal = false;
            // The parameter must be non-null, since ToString runs before any type check.
            string inputParam = parameter.ToString();

            if (value is DanteDeviceSortParameter)
            {
                DanteDeviceSortParameter currentSortParam = (DanteDeviceSortParameter)value;
                DanteDeviceSortParameter sortParam;

                // Enum.TryParse accepts a member name or its number, so "IpAddress" and "3" both
                // match; text it cannot parse gives Collapsed.
                if(Enum.TryParse(inputParam, out sortParam))
                {
                   boolVal = currentSortParam.Equals(sortParam);
                }

            }

            return boolVal ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
