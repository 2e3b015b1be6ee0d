/*
 * Chooses between two bound values using a bound bool, like the ?: operator. values[0] is the
 * condition, values[1] the result for true and values[2] the result for false. A wrong count, a
 * null array or a non-bool condition is traced and gives UnsetValue. Back-conversion is traced and
 * returns null.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils {
  public sealed class TernaryOperatorConverter : IMultiValueConverter {
    public TernaryOperatorConverter() {
    }

    private static readonly TernaryOperatorConverter s_instance = new TernaryOperatorConverter();
    public static TernaryOperatorConverter Instance { get { return s_instance; } }

    public object Convert(object[] values, Type targetType, object parameter
                          , CultureInfo culture) {
      // Starts as UnsetValue so every error path below returns it without assigning.
      var result = DependencyProperty.UnsetValue;

      if (values != null && values.Length == 3) {
        var condition = values[0];
        var trueValue = values[1];
        var falseValue = values[2];

        if (condition is bool) {
          // Example: [true, "On", "Off"] gives "On". The chosen value is returned as it is, even
          // if null or UnsetValue.
          result = ((bool) condition) ? trueValue : falseValue;
        }
        else {
          global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                               0,
                                               "TernaryOperatorConverter: 1st value must be a bool"
          );
        }
      }
      else {
        global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                             0,
                                             "TernaryOperatorConverter: invalid values specified"
        );
      }

      return result;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter
                                , CultureInfo culture) {
      global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                           0,
                                           "TernaryOperatorConverter: ConvertBack not supported"
      );
      return null;
    }
  }
}
