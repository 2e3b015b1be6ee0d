/*
 * Picks one of two Style objects set on the converter from a bound bool. Non-bool values are
 * traced and turned into UnsetValue, and converting back is refused the same way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils {
/// <summary>
   /// Takes bool true/false and returns a Style whether true or false
   /// </summary>
   public class BooleanToStyleConverter : IValueConverter
   {
      /// <summary>
      /// Returned as is for true; if left unset, a true input yields null rather than UnsetValue.
      /// </summary>
      public Style TrueStyle { get; set; }
      public Style FalseStyle { get; set; }

      public object Convert(object value, Type targetType
         , object parameter, CultureInfo culture)
      {
         // A null input is not a bool, so it takes the error path below.
         if (value is bool)
         {
            var boolValue = (bool)value;

            if (!boolValue)
            {
               return FalseStyle;
            }

            return TrueStyle;
         }

         global::GUIUtils.ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                              0,
                                              $"BooleanToStyleConverter.Convert: Cannot convert non-bool value to Style. value is {value}");

         return DependencyProperty.UnsetValue;
      }

      public object ConvertBack(object value, Type targetType
         , object parameter, CultureInfo culture)
      {
         global::GUIUtils.ConverterTrace.Source.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                              0,
                                              "BooleanToStyleConverter: ConvertBack not supported");

         return DependencyProperty.UnsetValue;
      }
   } 
}
