/*
 * Formats a double as a percentage string by taking the Value of PercentDisplayString() and
 * appending a percent sign. Non-double inputs and back-conversion give UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.DisplayUtils.DisplayStrings;


namespace PRIRORA.GUIUtils {
  public class DoubleToPercentageStringConverter : IValueConverter {
    public DoubleToPercentageStringConverter()
    {}

    private static readonly DoubleToPercentageStringConverter s_instance = new DoubleToPercentageStringConverter();
    /// <summary>
    /// Returns the same single instance on every access.
    /// </summary>
    public static DoubleToPercentageStringConverter Instance { get { return s_instance; } }

    public object Convert(object value, Type targetType, object parameter
                          , CultureInfo culture) {
      // Only a boxed double passes; a boxed int or float of the same number does not, and yields
      // UnsetValue.
      if (value is double) {
        double doubleVal = (double) value;
        string valString = doubleVal.PercentDisplayString().Value + "%";
        return valString;
      }

      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter
                              , CultureInfo culture) {
      return DependencyProperty.UnsetValue;
    }
  }
}
