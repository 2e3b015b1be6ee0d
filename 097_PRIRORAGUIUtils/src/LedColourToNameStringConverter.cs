/*
 * Maps each LedColourType member listed in the switch to a fixed English display name. The culture
 * argument is ignored, so the names are not localised. A value of another type, or an enum value
 * with no case, is traced as an error and yields UnsetValue. ConvertBack logs and returns
 * UnsetValue, so the conversion is one-way, and one shared instance is exposed through Instance.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// <para>Convert LedColourType to a friendly string</para>
    /// </summary>
    public sealed class LedColourToNameStringConverter : IValueConverter
    {
        #region Class data

        /// <summary>
        /// Created once and returned by Instance; the class declares no constructor, so the public
        /// default one still exists.
        /// </summary>
        private static readonly LedColourToNameStringConverter s_instance = new LedColourToNameStringConverter();

        #endregion

        public static LedColourToNameStringConverter Instance
        {
            get { return s_instance; }
        }

        #region Methods - IValueConverter members

        public object Convert(object                               value,
                              Type                                 targetType,
                              object                               parameter,
                              CultureInfo                          culture)
        {
            // Needs a boxed LedColourType; an int holding the same number does not match.
            if (value is LedColourType color)
            {
                // Fourteen members are mapped. None maps to the text "None", not to an empty
                // string, and the underscore names are reworded, so Green_Light gives "Light
                // Green" and Blue_Light gives "Light Blue".
                switch (color)
                {
                    case LedColourType.None:
                        return "None";
                    case LedColourType.White:
                        return "White";
                    case LedColourType.Red:
                        return "Red";
                    case LedColourType.Green:
                        return "Green";
                    case LedColourType.Blue:
                        return "Blue";
                    case LedColourType.Cyan:
                        return "Cyan";
                    case LedColourType.Magenta:
                        return "Magenta";
                    case LedColourType.Yellow:
                        return "Yellow";
                    case LedColourType.Orange:
                        return "Orange";
                    case LedColourType.Purple:
                        return "Purple";
                    case LedColourType.Green_Light:
                        return "Light Green";
                    case LedColourType.Pink:
                        return "Pink";
                    case LedColourType.Blue_Light:
                        return "Light Blue";
                    case LedColourType.Black:
                        return "Black";
                }
            }

            // Reached both for values of other types and for an enum value with no case, for
            // example one cast from an unmapped integer. The trace text says ColorNameConverter,
            // so log searches should use that name.
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ColorNameConverter: Cannot convert value to a colour name.");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object                           value, 
                                  Type                             targetType,
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            // Refuses to parse a name back into a colour and leaves the source unchanged.
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ColorNameConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
