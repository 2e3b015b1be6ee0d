/*
 * Builds a Thickness with one side set from a single bound double. It delegates to
 * ThicknessMultiConverter with a one-element array, and the parameter names the side.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils {
  public sealed class ThicknessConverter : IValueConverter {
    public ThicknessConverter() {
    }

    /// <summary>
    /// Each access creates a fresh converter.
    /// </summary>
    public static ThicknessConverter Instance { get { return new ThicknessConverter(); } }

    public object Convert(object value, Type targetType, object parameter
                          , System.Globalization.CultureInfo culture) {
      var parameterString = parameter as string;
      // Accepts exactly one side name, ignoring case and surrounding spaces, so "left top" is
      // rejected here. Example: "Left" with 5.0 gives a Thickness of 5,0,0,0.
      if (parameterString != null &&
          new[] {"left", "top", "right", "bottom"}.Contains(parameterString.Trim().ToLower())) {
        return ThicknessMultiConverter.Instance.Convert(new[] {value}, targetType, parameter, culture);
      }

      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter
                              , System.Globalization.CultureInfo culture) {
      throw new NotSupportedException("Cannot convert back");
    }
  }
}
