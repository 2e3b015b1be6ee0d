/*
 * Packs a single input into a one-element array and hands it, with the same parameter, to
 * ReversePolishMultiConverter.Instance. Converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils {
  public sealed class ReversePolishConverter : IValueConverter {
    public ReversePolishConverter() {
    }

    /// <summary>
    /// Each access creates a fresh converter.
    /// </summary>
    public static ReversePolishConverter Instance { get { return new ReversePolishConverter(); } }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      return ReversePolishMultiConverter.Instance.Convert(new object[] {value}, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotSupportedException("Cannot convert back");
    }
  }
}
