/*
 * Positions note-value buttons on a canvas. Given a NoteValue and a "Left" or "Top" parameter,
 * Convert returns an integer offset by placing the value in a column (dotted, plain, triplet) or a
 * row (whole through sixteenth). Each step is the button size from the application resources plus
 * a 4-unit gap, starting at 2. ConvertBack is one-way.
 */
namespace PRIRORA.GUIUtils
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.Enums;

    public class NoteValueToCanvasLocationConverter : IValueConverter
    {
        private static readonly NoteValueToCanvasLocationConverter s_instance = new NoteValueToCanvasLocationConverter();

        public static NoteValueToCanvasLocationConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.GetType() != typeof(NoteValue))            
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "NoteValueToCanvasLocationConverter: value must be a NoteValue entry.");
                return DependencyProperty.UnsetValue;
            }

            string parameterStr = parameter.ToString();
            string noteValueStr = value.ToString();

            // there are a lot of magic numbers here
            // these are required to switch between the shapes at the right time
            // best viewed with the visual studio designer for the expected visual result
            if (parameterStr == "Left")
            {
                // The button width comes from an application resource; it is cast to double and
                // then truncated to int, so 30.7 becomes 30.
                object leftButtonWidth = Application.Current.FindResource("NoteValue.ButtonWidth");
                int BUTTON_WDTH = 0;

                if (leftButtonWidth != null)
                {
                    BUTTON_WDTH = (int)(double)leftButtonWidth;
                }

                // Names are matched with Contains on the enum text, and Dotted is tested before
                // Triplet, so a value whose name holds both lands in the first column. With a
                // width of 30: dotted gives 2, plain gives 36 and triplet gives 70.
                if (noteValueStr.Contains(NoteValue.Dotted.ToString()))
                {
                    return 2;
                }
                else if (noteValueStr.Contains(NoteValue.Triplet.ToString()))
                {
                    return 10 + (BUTTON_WDTH * 2);
                }
                else
                {
                    return 6 + BUTTON_WDTH;
                }
            }
            else if (parameterStr == "Top")
            {
                object topButtonHeight = Application.Current.FindResource("NoteValue.ButtonHeight");
                int BUTTON_HEIGHT = 0;

                if (topButtonHeight != null)
                {
                    BUTTON_HEIGHT = (int)(double)topButtonHeight;
                }

                // Rows follow 2 + n*(4 + height) for n = 0 to 4. With a height of 20, Quarter
                // gives 10 + 40 = 50. A Top value that matches none of these names falls through
                // to the error return below.
                if (noteValueStr.Contains(NoteValue.Whole.ToString()))
                {
                    return 2;
                }
                else if (noteValueStr.Contains(NoteValue.Half.ToString()))
                {
                    return 6 + BUTTON_HEIGHT;
                }
                else if (noteValueStr.Contains(NoteValue.Quarter.ToString()))
                {
                    return 10 + (BUTTON_HEIGHT * 2);
                }
                else if (noteValueStr.Contains(NoteValue.Eighth.ToString()))
                {
                    return 14 + (BUTTON_HEIGHT * 3);
                }
                else if (noteValueStr.Contains(NoteValue.Sixteenth.ToString()))
                {
                    return 18 + (BUTTON_HEIGHT * 4);
                }
            }

            // Reached for any parameter other than "Left" or "Top", and also for unmatched Top
            // values; UnsetValue makes the binding use its fallback.
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "NoteValueToCanvasLocationConverter: parameter not recognised. Must be \"Left\" or \"Top\".");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "NoteValueToCanvasLocationConverter: ConvertBack not supported.");
            return DependencyProperty.UnsetValue;
        }
    }
}
