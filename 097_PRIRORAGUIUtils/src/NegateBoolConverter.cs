/*
 * Inverts a boolean in both binding directions, so one bool property can drive the opposite bool
 * on a control through a two-way binding.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public class NegateBoolConverter : IValueConverter
    {
        static public NegateBoolConverter Instance
        {
            get { return s_instance; }
        }
        static readonly NegateBoolConverter s_instance = new NegateBoolConverter();

        /// <summary>
        /// true becomes false and false becomes true; null or any non-bool value is traced and
        /// gives UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value);
            }

            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "NegateBoolConverter: cannot Convert non-bool value");
            return System.Windows.DependencyProperty.UnsetValue;
        }
        /// <summary>
        /// Negation is its own inverse, so writing back applies the same flip and restores the
        /// source value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value);
            }

            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "NegateBoolConverter: cannot ConvertBack non-bool value");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
