/*
 * Turns an LED colour value into a glow brush taken from the running application's resources, for
 * use in WPF bindings. Convert picks a resource key for the colour, looks it up through
 * Application.Current.TryFindResource on every call, and returns whatever object it finds. A
 * missing resource, a colour with no case, null or any other input type is logged to
 * ConverterTrace and answered with UnsetValue. UnsetValue itself passes through without a trace.
 * One shared instance is exposed through Instance, and conversion back is refused.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.NetworkTypes;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class LedColourToGlowBrushConverter : IValueConverter
    {
        static public LedColourToGlowBrushConverter Instance
        {
            get { return s_instance; }
        }
        /// <summary>
        /// Built once during type initialisation; the converter holds no state, so every binding
        /// can share this instance.
        /// </summary>
        static readonly LedColourToGlowBrushConverter s_instance = new LedColourToGlowBrushConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is LedColourType)
            {
                object ret = null;
                // Offline, StreamOff and Unknown share the plain "Glow" key, and every other
                // colour appends "Glow" to its own name, so Red looks up "RedGlow". Lookups go
                // through Application.Current, so this needs a running Application.
                switch ((LedColourType)value)
                {
                    case LedColourType.Offline: ret = Application.Current.TryFindResource("Glow"); break;
                    case LedColourType.StreamOff: ret = Application.Current.TryFindResource("Glow"); break;
                    case LedColourType.Red: ret = Application.Current.TryFindResource("RedGlow"); break;
                    case LedColourType.Green: ret = Application.Current.TryFindResource("GreenGlow"); break;
                    case LedColourType.Blue: ret = Application.Current.TryFindResource("BlueGlow"); break;
                    case LedColourType.Cyan: ret = Application.Current.TryFindResource("CyanGlow"); break;
                    case LedColourType.Magenta: ret = Application.Current.TryFindResource("MagentaGlow"); break;
                    case LedColourType.Yellow: ret = Application.Current.TryFindResource("YellowGlow"); break;
                    case LedColourType.Orange: ret = Application.Current.TryFindResource("OrangeGlow"); break;
                    case LedColourType.Purple: ret = Application.Current.TryFindResource("PurpleGlow"); break;
                    case LedColourType.LightGreen: ret = Application.Current.TryFindResource("LightGreenGlow"); break;
                    case LedColourType.Pink: ret = Application.Current.TryFindResource("PinkGlow"); break;
                    case LedColourType.LightBlue: ret = Application.Current.TryFindResource("LightBlueGlow"); break;
                    case LedColourType.Unknown: ret = Application.Current.TryFindResource("Glow"); break;
                }
                // ret stays null both when the key is not defined in the resources and when the
                // colour has no case above, and either way control falls through to the error
                // trace.
                if (ret != null)
                {
                    return ret;
                }
            }
            else if (value == System.Windows.DependencyProperty.UnsetValue)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
            // Reached for null, non-colour input and colours whose resource is missing; the value
            // is put in the message to show which one failed.
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LedColourToGlowBrushConverter: Cannot convert value '{0}' to a brush", value);
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LedColourToGlowBrushConverter: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
