/*
 * Returns whether the list in the first bound value contains the second value, optionally
 * inverted, as a boolean for a binding.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public class ListContainsValueConverter : IMultiValueConverter
    {
        public static ListContainsValueConverter Instance { get; } = new ListContainsValueConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than exactly two non-null values, with the first one an IList, gives
            // UnsetValue instead of a boolean.
            if (values == null || values.Length != 2)
            {
                return DependencyProperty.UnsetValue;
            }
            if (values[0] == null || values[1] == null)
            {
                return DependencyProperty.UnsetValue;
            }
            var valueList = values[0] as IList;
            if (valueList == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Invert if parameter is a boolean and is set to true
            bool invert = false;
            // Only a boxed bool turns inversion on, so a string parameter such as "True" leaves it
            // off.
            if (parameter is bool)
            {
                invert = (bool)parameter;
            }

            // Membership is decided by the list's own Contains method.
            return invert ? !valueList.Contains(values[1]) : valueList.Contains(values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ListContainsValueConverter: ConvertBack not supported");
            return null;
        }
    }
}
