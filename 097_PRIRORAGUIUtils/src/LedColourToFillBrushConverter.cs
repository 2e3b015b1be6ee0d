using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Maps LED colours to fill brushes in three sets (gradient, solid, semi-transparent solid) and
    /// back again. The sets are built once per process, and the parameter string picks a set.
    /// </summary>
    public sealed class LedColourToFillBrushConverter : IValueConverter
    {
        #region Class data
        private static readonly LedColourToFillBrushConverter s_instance;
        private static readonly Dictionary<LedColourType, Brush> s_gradientBrushesByLedColour;
        private static readonly Dictionary<Brush, LedColourType> s_ledColoursByGradientBrush;
        private static readonly Dictionary<LedColourType, Brush> s_solidBrushesByLedColour;
        private static readonly Dictionary<Brush, LedColourType> s_ledColoursBySolidBrush;
        private static readonly Dictionary<LedColourType, Brush> s_solidSemiTransparentBrushesByLedColour;
        private static readonly Dictionary<Brush, LedColourType> s_ledColoursBySolidSemiTransparentBrush;
        #endregion // Class data

        #region Construction
        static LedColourToFillBrushConverter()
        {
            s_instance = new LedColourToFillBrushConverter();

            // Colours with no resource are looked up with White as the fallback brush. None is
            // then set to Transparent, so every colour in the lookup has some brush.
            s_gradientBrushesByLedColour = AppResourceHelpers.ToAppResourceLookup(
                                               BroadcastFills.BrushResourceKeyByLedColour,
                                               (Brush)Brushes.White
                                           );
            s_gradientBrushesByLedColour[LedColourType.None] = Brushes.Transparent;

            // In design mode the null brushes are filtered out, because ToDictionary throws on a
            // null key. Outside design mode a null brush here would throw.
            IEnumerable<KeyValuePair<LedColourType, Brush>> gradientList =
                ProcessUtil.IsInDesignMode
                    ? s_gradientBrushesByLedColour.Where(pair => pair.Value != null)
                    : s_gradientBrushesByLedColour;

            // The reverse map needs each brush to be unique. Two colours sharing one brush
            // instance would make ToDictionary throw a duplicate-key exception.
            s_ledColoursByGradientBrush =
                gradientList.ToDictionary(pair => pair.Value, pair => pair.Key);

            // Fill the solid dictionaries from the LEDGradient brushes.
            s_solidBrushesByLedColour = new Dictionary<LedColourType, Brush>();
            s_solidSemiTransparentBrushesByLedColour = new Dictionary<LedColourType, Brush>();

            // Only linear gradient brushes give a solid brush. Colours whose brush is not a
            // LinearGradientBrush, such as None with Transparent, are left out of both solid sets,
            // so Solid lookups for them fail.
            foreach (KeyValuePair<LedColourType, Brush> kvp in s_gradientBrushesByLedColour)
            {
                if (kvp.Value is LinearGradientBrush linearGradientBrush)
                {
                    SolidColorBrush solidBrush = linearGradientBrush.ToSolidColourBrush();
                    if (solidBrush != null)
                    {
                        s_solidBrushesByLedColour.Add(kvp.Key, solidBrush);
                        s_solidSemiTransparentBrushesByLedColour.Add(kvp.Key, solidBrush.ToSemiTransparentBrush());
                    }
                }
            }

            s_ledColoursBySolidBrush =
                s_solidBrushesByLedColour.ToDictionary(pair => pair.Value,
                                                       pair => pair.Key);

            s_ledColoursBySolidSemiTransparentBrush =
                s_solidSemiTransparentBrushesByLedColour.ToDictionary(pair => pair.Value,
                                                                      pair => pair.Key);

            // Freezing happens only after the reverse maps are built. Frozen brushes can then be
            // shared across threads and cannot be changed later.
            AppResourceHelpers.FreezeResources(s_gradientBrushesByLedColour.Values);
            AppResourceHelpers.FreezeResources(s_solidBrushesByLedColour.Values);
            AppResourceHelpers.FreezeResources(s_solidSemiTransparentBrushesByLedColour.Values);
        }
        #endregion // Construction

        #region Methods: IValueConverter members
        public object Convert(object                               value,
                              Type                                 targetType, 
                              object                               parameter,
                              CultureInfo                          culture)
        {
            // A null parameter means the gradient set. An unknown name leaves the table null, so
            // the value is traced and UnsetValue is returned.
            string brushSetOption = parameter as string;
            if (value is LedColourType)
            {
                LedColourType led = (LedColourType)value;
                // None is shown as White. This means None never returns the Transparent brush
                // stored for it.
                if (led == LedColourType.None)
                {
                    led = LedColourType.White;
                }

                Brush colorRef;
                Dictionary<LedColourType, Brush> table = null;
                if (brushSetOption == null || IsBrushSetOption(brushSetOption, "Gradient"))
                {
                    table = s_gradientBrushesByLedColour;
                }
                else if (IsBrushSetOption(brushSetOption, "Solid") || IsBrushSetOption(brushSetOption, "Saturated"))
                {
                    table = s_solidBrushesByLedColour;
                }
                else if (IsBrushSetOption(brushSetOption, "SolidSemiTransparent"))
                {
                    table = s_solidSemiTransparentBrushesByLedColour;
                }

                if (table != null && table.TryGetValue(led, out colorRef))
                {
                    return colorRef;
                }
            }

            // UnsetValue arrives while a binding is still unresolved, so it is passed through
            // without tracing.
            if (value != DependencyProperty.UnsetValue)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "LedColourToFillBrushConverter: Cannot convert value '{0}' to a {1}",
                    value,
                    brushSetOption == null ? "brush" : brushSetOption + " brush");
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object                           value,
                                  Type                             targetType,
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            string brushSetOption = parameter as string;
            // Reverse lookup is by reference, because Brush does not override equality. Only the
            // exact instances from these maps convert back; an equal-looking new brush does not.
            if (value is Brush b)
            {
                LedColourType colorRef;
                Dictionary<Brush, LedColourType> table = null;
                if (brushSetOption == null || IsBrushSetOption(brushSetOption, "Gradient"))
                {
                    table = s_ledColoursByGradientBrush;
                }
                else if (IsBrushSetOption(brushSetOption, "Solid") || IsBrushSetOption(brushSetOption, "Saturated"))
                {
                    table = s_ledColoursBySolidBrush;
                }
                else if (IsBrushSetOption(brushSetOption, "SolidSemiTransparent"))
                {
                    table = s_ledColoursBySolidSemiTransparentBrush;
                }

                if (table != null && table.TryGetValue(b, out colorRef))
                {
                    return colorRef;
                }
            }

            if (value != DependencyProperty.UnsetValue)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LedColourToFillBrushConverter: Cannot convert " +
                        (brushSetOption == null ? "brush" : brushSetOption + " brush") +
                        " back to a LedColourType.");
            }

            return DependencyProperty.UnsetValue;
        }
        #endregion // Methods: IValueConverter members

        #region Methods - static accessors
        /// <summary>
        ///     Converts a LedColourType into a solid colour brush using this converter.  
        /// </summary>
        /// <param name="ledColour">The LedColourType to convert.</param>
        /// <returns>Converted brush.</returns>
        public static Brush ConvertToSolidBrush(LedColourType ledColour)
        {
            // The cast throws InvalidCastException if the conversion fails, because UnsetValue is
            // not a Brush.
            return (Brush)Instance.Convert(ledColour, typeof(object), "Solid", CultureInfo.CurrentCulture);
        }

        /// <summary>
        ///     Converts a LedColourType into a solid colour brush using this converter.  
        /// </summary>
        /// <param name="ledColour">The LedColourType to convert.</param>
        /// <param name="adjustBrightnessBy">Adjust the brightness of the resulting brush by this amount (-255, 255). Resulting RGB values will be clipped.</param>
        /// <returns>Converted brush or null if conversion fails.</returns>
        public static Brush ConvertToSolidBrush(LedColourType ledColour, int adjustBrightnessBy)
        {
            // Make a dot net color out of the colorRef, split it into rgb.  Increase each value by adjustBrightnessBy to adjust bightness.
            // Now create a brush from the resulting color.
            Brush background = Instance.Convert(
                                   ledColour,
                                   typeof(object),
                                   "Solid",
                                   CultureInfo.CurrentCulture) as SolidColorBrush;

            if (!(background is SolidColorBrush brush))
            {
                return null;
            }

            System.Windows.Media.Color colorToAdj = brush.Color;
            // The sum is done in int, so it cannot overflow. Each channel is clamped to 0..255.
            // For example, 200 + 100 gives 255 and 30 - 50 gives 0.
            Func<byte, byte> boundsAdj = (component =>
            {
                if (component + adjustBrightnessBy > byte.MaxValue)
                {
                    return byte.MaxValue;
                }
                if (component + adjustBrightnessBy < byte.MinValue)
                {
                    return byte.MinValue;
                }

                return (byte)(component + adjustBrightnessBy);
            });

            colorToAdj.R = boundsAdj(colorToAdj.R);
            colorToAdj.G = boundsAdj(colorToAdj.G);
            colorToAdj.B = boundsAdj(colorToAdj.B);


            return new SolidColorBrush(colorToAdj);
        }

        /// <summary>
        ///     Converts a LedColourType into a solid colour grey brush using this converter.  
        /// </summary>
        /// <param name="ledColour">The LedColourType to convert.</param>
        /// <returns>Converted brush or null if conversion fails.</returns>
        public static Brush ConvertToSolidBrushGreyScale(LedColourType ledColour)
        {
            Brush background = Instance.Convert(
                                   ledColour,
                                   typeof(object),
                                   "Solid",
                                   CultureInfo.CurrentCulture) as SolidColorBrush;

            if (!(background is SolidColorBrush brush))
            {
                return null;
            }

            System.Windows.Media.Color colorToAdj = brush.Color;
            // The grey is the plain mean of the channels with integer division. For example, (255
            // + 128 + 0) / 3 = 127. Alpha is kept.
            byte grey7Color = (byte)((colorToAdj.R + colorToAdj.G + colorToAdj.B) / 3);
            colorToAdj.R = grey7Color;
            colorToAdj.G = grey7Color;
            colorToAdj.B = grey7Color;
            return new SolidColorBrush(colorToAdj);
        }

        /// <summary>
        ///     Converts a LedColourType into a solid colour grey brush using this converter.  
        /// </summary>
        /// <param name="ledColour">The LedColourType to convert.</param>
        /// <param name="adjustBrightnessBy">Adjust the brightness of the resulting brush by this amount (-255, 255). Resulting RGB values will be clipped.</param>
        /// <param name="fractionGrey">The faction of grey to show (in a range from 0 - 1)</param>
        /// <returns>Converted brush or null if conversion fails.</returns>
        public static Brush ConvertToSolidBrushGreyScale(LedColourType ledColour,
                                                         int           adjustBrightnessBy,
                                                         double fractionGrey = 1)
        {
            // Make a dot net color out of the colorRef, split it into rgb.  Increase each value by adjustBrightnessBy to adjust bightness.
            // Now create a brush from the resulting color.
            double fractionColor = 1 - fractionGrey;

            Brush background = Instance.Convert(
                                   ledColour,
                                   typeof(object),
                                   "Solid",
                                   CultureInfo.CurrentCulture) as SolidColorBrush;

            if (!(background is SolidColorBrush brush))
            {
                return null;
            }

            System.Windows.Media.Color colorToAdj = brush.Color;
            Func<byte, byte> boundsAdj = (component =>
            {
                if (component + adjustBrightnessBy > byte.MaxValue)
                {
                    return byte.MaxValue;
                }
                if (component + adjustBrightnessBy < byte.MinValue)
                {
                    return byte.MinValue;
                }

                return (byte)(component + adjustBrightnessBy);
            });

            colorToAdj.R = boundsAdj(colorToAdj.R);
            colorToAdj.G = boundsAdj(colorToAdj.G);
            colorToAdj.B = boundsAdj(colorToAdj.B);

            // make color gray
            byte grey7Color = (byte)((colorToAdj.R + colorToAdj.G + colorToAdj.B) / 3);
            // The brightness adjustment comes first, so the grey is taken from the adjusted
            // channels. Convert.ToByte rounds instead of truncating. For example, grey 100 at 0.5
            // with R 200 gives 150.
            colorToAdj.R = System.Convert.ToByte(grey7Color * fractionGrey + colorToAdj.R * fractionColor);
            colorToAdj.G = System.Convert.ToByte(grey7Color * fractionGrey + colorToAdj.G * fractionColor);
            colorToAdj.B = System.Convert.ToByte(grey7Color * fractionGrey + colorToAdj.B * fractionColor);

            return new SolidColorBrush(colorToAdj);
        }

        /// <summary>
        ///     Converts a LedColourType to a <see cref="SolidColorBrush"/> using this converter, BrushResourceKeyByLedColour
        /// </summary>
        /// <param name="ledColour">The LedColourType to convert.</param>
        /// <returns>FillBrush for the current colour theme.</returns>
        public static Brush ConvertToSemiTransparentFillBrush(LedColourType ledColour)
        {
            // The cast throws InvalidCastException if the conversion fails, because UnsetValue is
            // not a Brush.
            return (Brush)Instance.Convert(ledColour, typeof(object), "SolidSemiTransparent", CultureInfo.CurrentCulture);
        }

        /// <summary>
        ///     Converts a LedColourType to a <see cref="GradientBrush"/> using this converter, BrushResourceKeyByLedColour
        /// </summary>
        /// <param name="ledColour">The LedColourType to convert.</param>
        /// <returns>Gradient brush for the current colour theme.</returns>
        public static Brush ConvertToGradientFillBrush(LedColourType ledColour)
        {
            return (Brush)Instance.Convert(ledColour, typeof(object), "Gradient", CultureInfo.CurrentCulture);
        }

        /// <summary>
        ///     Comparer for the Brush strings.
        /// </summary>
        /// <param name="option">The first string to compare.</param>
        /// <param name="brushSetName">The second string to compare.</param>
        /// <returns>true if the strings are equal (case insensitive).</returns>
        private static bool IsBrushSetOption(string option, string brushSetName)
        {
            // Matching ignores case, so "solid" and "SOLID" pick the same set.
            return String.Equals(option, brushSetName, StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion // Methods - static accessors

        #region Properties
        public static LedColourToFillBrushConverter Instance
        {
            get { return s_instance; }
        }
        #endregion // Properties
    }
}
