/*
 * Gives a solid line brush for each LED colour from a fixed table of brushes built in code. The
 * field initialiser fills the table and the static constructor freezes its brushes before any
 * Convert runs. After that, Convert is only a dictionary lookup that hands the same shared brush
 * to every binding. Colours absent from the table, null and other input types are traced and give
 * UnsetValue, and write-back is refused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using PRIRORA.NetworkTypes;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class PathLineConverter : IValueConverter
    {
        static public PathLineConverter Instance
        {
            get { return s_instance; }
        }
        static readonly PathLineConverter s_instance = new PathLineConverter();

        /// <summary>
        /// Offline maps to transparent, StreamOff to white and Unknown to black; the other colours
        /// get opaque brushes, since Color.FromRgb sets alpha to 255.
        /// </summary>
        static readonly Dictionary<LedColourType, SolidColorBrush> s_brushesByLedColour = new Dictionary<LedColourType, SolidColorBrush>
        {
            { LedColourType.Offline, Brushes.Transparent },
            { LedColourType.StreamOff, Brushes.White },
            { LedColourType.Red, new SolidColorBrush(Color.FromRgb(179, 21, 20)) },
            { LedColourType.Green, new SolidColorBrush(Color.FromRgb(36, 168, 31)) },
            { LedColourType.Blue, new SolidColorBrush(Color.FromRgb(47, 48, 156)) },
            { LedColourType.Cyan, new SolidColorBrush(Color.FromRgb(22, 140, 142)) },
            { LedColourType.Magenta, new SolidColorBrush(Color.FromRgb(153, 30, 154)) },
            { LedColourType.Yellow, new SolidColorBrush(Color.FromRgb(153, 153, 29)) },
            { LedColourType.Orange, new SolidColorBrush(Color.FromRgb(177, 103, 30)) },
            { LedColourType.Purple, new SolidColorBrush(Color.FromRgb(109, 38, 178)) },
            { LedColourType.LightGreen, new SolidColorBrush(Color.FromRgb(49, 183, 112)) },
            { LedColourType.Pink, new SolidColorBrush(Color.FromRgb(178, 58, 119)) },
            { LedColourType.LightBlue, new SolidColorBrush(Color.FromRgb(100, 106, 204)) },
            { LedColourType.Unknown, Brushes.Black }
        };

        /// <summary>
        /// Field initialisers run before this body, so the table is already filled here. Freezing
        /// makes the shared brushes read-only and usable from any thread, and the CanFreeze check
        /// avoids the exception Freeze throws for a brush that cannot be frozen.
        /// </summary>
        static PathLineConverter()
        {
            foreach(var brush in s_brushesByLedColour.Values)
            {
                if(brush.CanFreeze)
                {
                    brush.Freeze();
                }
            }
        }

        /// <summary>
        /// Every caller receives the same frozen instance for a given colour, so the returned brush
        /// cannot be modified.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is LedColourType && s_brushesByLedColour.TryGetValue((LedColourType)value, out var brush))
            {
                return brush;
            }

            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "PathLineConverter: Cannot convert value to a brush.");
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "PathLineConverter: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
