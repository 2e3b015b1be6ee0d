/*
 * Returns the first non-null value of a multibinding, so later bindings act as fallbacks for
 * earlier ones; back-conversion returns null.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace PRIRORA.GUIUtils {
  public class UseFirstNotNullMultiConverter : IMultiValueConverter {
    public UseFirstNotNullMultiConverter() {
    }

    public static UseFirstNotNullMultiConverter Instance = new UseFirstNotNullMultiConverter();

    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      // An empty array or all-null values give null; UnsetValue is not null and so counts as a
      // value.
      return values.FirstOrDefault(value => value != null);
      
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
      return null;
    }

    #endregion
  }
}
