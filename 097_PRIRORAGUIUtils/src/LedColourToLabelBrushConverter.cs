/*
 * Maps an LED colour to a frozen label brush, using a lookup table built once when the type is
 * first used. The static constructor turns the colour-to-resource-key table from
 * BroadcastForegrounds into brushes through AppResourceHelpers and freezes them. Convert then only
 * reads that table, and ConvertToLabelBrush wraps Convert for callers in code.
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
    public sealed class LedColourToLabelBrushConverter : IValueConverter
    {
        /// <summary>
        /// Building and freezing the table here means each later Convert is a plain dictionary
        /// read, and every binding shares the same brushes.
        /// </summary>
        static LedColourToLabelBrushConverter()
        {
            s_brushesByLedColour = AppResourceHelpers.ToAppResourceLookup(BroadcastForegrounds.FgBrushResourceKeyByLedColour, Brushes.White);
            AppResourceHelpers.FreezeResources(s_brushesByLedColour.Values);
        }
        public static LedColourToLabelBrushConverter Instance
        {
            get { return s_instance; }
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-colour input and any colour absent from the table are traced and give
            // UnsetValue.
            if (value is LedColourType colourType && s_brushesByLedColour.TryGetValue(colourType, out var brush))
            {
                return brush;
            }
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LedColourToLabelBrushConverter: Cannot convert value to a brush");
            return System.Windows.DependencyProperty.UnsetValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LedColourToLabelBrushConverter: Cannot convert back value to a LedColourType.");
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// The direct cast throws InvalidCastException when Convert returns UnsetValue, so callers
        /// must pass a colour that is present in the table.
        /// </summary>
        public static Brush ConvertToLabelBrush(LedColourType ledColour)
        {
            return (Brush)Instance.Convert(ledColour, typeof(object), null, CultureInfo.CurrentCulture);
        }

        static readonly Dictionary<LedColourType, SolidColorBrush> s_brushesByLedColour;
        static readonly LedColourToLabelBrushConverter s_instance = new LedColourToLabelBrushConverter();
    }
}
