/*
 * Chooses a path glow brush for an LED colour from the running application's resources, using keys
 * prefixed with "Path". Convert maps the colour to a key, fetches it through
 * Application.Current.TryFindResource on each call, and returns the resource when it is found.
 * Null, other input types, colours without a case and undefined keys are traced as errors and
 * yield UnsetValue. An incoming UnsetValue is returned as is, without a trace. The single
 * stateless instance is shared through Instance, and ConvertBack always refuses.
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
    public sealed class LedColourToPathGlowBrushConverter : IValueConverter
    {
        static public LedColourToPathGlowBrushConverter Instance
        {
            get { return s_instance; }
        }
        static readonly LedColourToPathGlowBrushConverter s_instance = new LedColourToPathGlowBrushConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is LedColourType)
            {
                object ret = null;
                // Offline, StreamOff and Unknown fall back to "PathGlow"; each other colour uses
                // "Path" plus its name plus "Glow", so Blue becomes "PathBlueGlow".
                switch ((LedColourType)value)
                {
                    case LedColourType.Offline: ret = Application.Current.TryFindResource("PathGlow"); break;
                    case LedColourType.StreamOff: ret = Application.Current.TryFindResource("PathGlow"); break;
                    case LedColourType.Red: ret = Application.Current.TryFindResource("PathRedGlow"); break;
                    case LedColourType.Green: ret = Application.Current.TryFindResource("PathGreenGlow"); break;
                    case LedColourType.Blue: ret = Application.Current.TryFindResource("PathBlueGlow"); break;
                    case LedColourType.Cyan: ret = Application.Current.TryFindResource("PathCyanGlow"); break;
                    case LedColourType.Magenta: ret = Application.Current.TryFindResource("PathMagentaGlow"); break;
                    case LedColourType.Yellow: ret = Application.Current.TryFindResource("PathYellowGlow"); break;
                    case LedColourType.Orange: ret = Application.Current.TryFindResource("PathOrangeGlow"); break;
                    case LedColourType.Purple: ret = Application.Current.TryFindResource("PathPurpleGlow"); break;
                    case LedColourType.LightGreen: ret = Application.Current.TryFindResource("PathLightGreenGlow"); break;
                    case LedColourType.Pink: ret = Application.Current.TryFindResource("PathPinkGlow"); break;
                    case LedColourType.LightBlue: ret = Application.Current.TryFindResource("PathLightBlueGlow"); break;
                    case LedColourType.Unknown: ret = Application.Current.TryFindResource("PathGlow"); break;
                }
                // Null here means either that the key is not defined in any reachable resource
                // dictionary or that the colour matched no case.
                if (ret != null)
                {
                    return ret;
                }
            }
            else if (value == System.Windows.DependencyProperty.UnsetValue)
            {
                // Returning UnsetValue untraced keeps an unresolved source from producing an error
                // entry.
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // Covers null, non-colour input and colours whose resource lookup failed.
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LedColourToPathGlowBrushConverter: Cannot convert value to a brush.");
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Write-back is not supported, and returning UnsetValue leaves the binding source
        /// unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LedColourToPathGlowBrushConverter: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
