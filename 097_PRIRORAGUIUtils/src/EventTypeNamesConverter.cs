/*
 * Gives display names for three event enums, EventType, EventSourceType and EventDestinationType,
 * each through its own names helper, so one shared converter can serve any of those bindings.
 * Conversion works in one direction only: ConvertBack traces and returns UnsetValue.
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
    public sealed class EventTypeNamesConverter : IValueConverter
    {
        public EventTypeNamesConverter()
        {
        }
        public static EventTypeNamesConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value shows as empty text.
            if (value == null)
            {
                return "";
            }

            // The exact runtime type chooses the helper. The three types are distinct, so at most
            // one test matches. A value of any other type is traced and gives UnsetValue.
            if (value.GetType() == typeof(NetworkTypes.Events.EventType))
            {
                return EventTypeNames.FullDisplayName((NetworkTypes.Events.EventType)value);
            }

            if (value.GetType() == typeof(EventSourceType))
            {
                return EventSourceTypeNames.FullDisplayName((EventSourceType)value);
            }

            if (value.GetType() == typeof(EventDestinationType))
            {
                return EventDestinationTypeNames.FullDisplayName((EventDestinationType)value);
            }

            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "EventTypeNamesConverter: Unexpected value type");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "EventTypeNamesConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

        private static readonly EventTypeNamesConverter s_instance = new EventTypeNamesConverter();
    }
}
