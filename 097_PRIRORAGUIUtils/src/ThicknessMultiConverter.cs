/*
 * Builds a Thickness from several bound values. The parameter lists side names separated by
 * whitespace, and the i-th name takes the i-th value. Sides not named stay 0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils {
  public sealed class ThicknessMultiConverter : IMultiValueConverter {
    public ThicknessMultiConverter() {
    }

    public static ThicknessMultiConverter Instance { get { return new ThicknessMultiConverter(); } }

    public object Convert(object[] value, Type targetType, object parameter
                          , CultureInfo culture) {
      var parameterString = parameter as string;
      if (parameterString != null && parameterString.Length > 0) {
        // A null separator array splits on any whitespace, and empty entries are dropped.
        var options = parameterString.ToLower(culture).Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
        var thickness = new Thickness();
        for (var i = 0; i < options.Length; i++) {
          // A null or UnsetValue entry, such as a binding not yet resolved, makes the whole result
          // UnsetValue.
          if (value[i] == null || value[i] == DependencyProperty.UnsetValue) {
            return DependencyProperty.UnsetValue;
          }
          switch (options[i]) {
            // Values must be boxed doubles for these casts, and a name given twice keeps its last
            // value. Example: "left top" with [4.0, 8.0] gives Left 4 and Top 8.
            case "left":    thickness.Left = (double) value[i]; break;
            case "right":   thickness.Right = (double) value[i]; break;
            case "top":     thickness.Top = (double) value[i]; break;
            case "bottom":  thickness.Bottom = (double) value[i]; break;
            // Any word other than the four side names rejects the whole conversion.
            default: return DependencyProperty.UnsetValue;
          }
        }
        return thickness;
      }
      return DependencyProperty.UnsetValue;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter
                                , CultureInfo culture) {
      throw new NotSupportedException("Cannot convert back");
    }
  }
}
