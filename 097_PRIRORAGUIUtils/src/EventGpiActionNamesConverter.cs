/*
 * Turns GPI event actions into display names for bindings. A GpiInputAction or a GpiOutputAction
 * goes to its own names helper, so one shared Instance serves both enums. Conversion works in one
 * direction only.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.GUIUtils
{
    public sealed class EventGpiActionNamesConverter : IValueConverter
    {
        public EventGpiActionNamesConverter()
        {
        }
        public static EventGpiActionNamesConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value shows as empty text instead of leaving the binding unset.
            if (value == null)
            {
                return "";
            }

            // The exact runtime type picks the helper, so the two enums never reach the wrong one.
            // Any other type is traced and gives UnsetValue.
            if (value.GetType() == typeof(GpiInputAction))
            {
                return EventGpiInputActionNames.FullDisplayName((GpiInputAction)value);
            }

            if (value.GetType() == typeof(GpiOutputAction))
            {
                return EventGpiOutputActionNames.FullDisplayName((GpiOutputAction)value);
            }

            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "EventGpiActionNamesConverter: Unexpected value type");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "EventGpiActionNamesConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

        private static readonly EventGpiActionNamesConverter s_instance = new EventGpiActionNamesConverter();
    }
}
