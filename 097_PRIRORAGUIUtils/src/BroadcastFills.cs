/*
 * Holds the resource keys of the gradient brushes used as broadcast fills and maps each LED colour
 * to one of those keys. It also adds two brush helpers: ToSolidColourBrush flattens a
 * LinearGradientBrush to one colour by averaging along its offsets, and ToSemiTransparentBrush
 * returns a half-opaque copy of a brush. Only key strings are kept here, and whoever holds a key
 * resolves the brush itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using PRIRORA.NetworkTypes;

// ReSharper disable once CheckNamespace
namespace PRIRORA.GUIUtils
{
    public static class BroadcastFills
    {
        public static readonly string BlueKey = "GradientBrush.Blue";
        public static readonly string CyanKey = "GradientBrush.Cyan";
        public static readonly string GrassGreenKey = "GradientBrush.GrassGreen";
        public static readonly string RedKey = "GradientBrush.Red";

        public static readonly string LightBlueKey = "GradientBrush.LightBlue";
        public static readonly string LightGreenKey = "GradientBrush.LightGreen";
        public static readonly string MagentaKey = "GradientBrush.Magenta";
        public static readonly string OrangeKey = "GradientBrush.Orange";
        public static readonly string PinkKey = "GradientBrush.Pink";
        public static readonly string PurpleKey = "GradientBrush.Purple";

        public static readonly string LightRedKey = "GradientBrush.LightRed";
        public static readonly string WhiteKey = "GradientBrush.White";
        public static readonly string YellowKey = "GradientBrush.Yellow";

        public static readonly string BlackKey = "GradientBrush.Black";
        public static readonly string TransparentKey = "GradientBrush.Transparent";

        private static readonly Dictionary<LedColourType, string> s_brushResourceKeyByLedColour = new Dictionary<LedColourType, string>
        {
            {LedColourType.White, WhiteKey},
            {LedColourType.Red, RedKey},
            {LedColourType.GrassGreen, GrassGreenKey},
            {LedColourType.Blue, BlueKey},
            {LedColourType.Cyan, CyanKey},
            {LedColourType.Magenta, MagentaKey},
            {LedColourType.Yellow, YellowKey},
            {LedColourType.Orange, OrangeKey},
            {LedColourType.Purple, PurpleKey},
            {LedColourType.LightGreen, LightGreenKey},
            {LedColourType.Pink, PinkKey},
            {LedColourType.LightBlue, LightBlueKey},
            {LedColourType.Black, BlackKey}
        };

        /// <summary>
        /// Returns a new dictionary on each read, so a caller can change its copy without altering
        /// the shared table.
        /// </summary>
        public static Dictionary<LedColourType, string> BrushResourceKeyByLedColour =>
            new Dictionary<LedColourType, string>(s_brushResourceKeyByLedColour);

        /// <summary>
        /// Averages the gradient's colour channel by channel, alpha included, over the span from
        /// the first to the last offset. It uses the trapezoid rule: each pair of neighbouring
        /// stops adds the mean of their colours, weighted by the share of the span they cover. A
        /// null or empty GradientStops collection gives null.
        /// </summary>
        public static SolidColorBrush ToSolidColourBrush(this LinearGradientBrush lgb)
        {
            if (lgb.GradientStops != null && lgb.GradientStops.Count > 0)
            {
                if (lgb.GradientStops.Count == 1)
                {
                    return new SolidColorBrush(lgb.GradientStops[0].Color);
                }

                var gradientStops = lgb.GradientStops;
                // Stops can be stored in any order, so they are sorted by offset before neighbours
                // are paired.
                var orderedStops = gradientStops.OrderBy(stop => stop.Offset);
                var stops = orderedStops.ToArray();
                // If every stop has the same offset this range is zero, so the first stop's colour
                // is used.
                var offsetRange = stops.Last().Offset - stops.First().Offset;
                if (offsetRange == 0)
                {
                    return new SolidColorBrush(stops[0].Color);
                }
                double alpha = 0;
                double red = 0;
                double green = 0;
                double blue = 0;
                for (var i = 1; i < stops.Count(); ++i)
                {
                    // Example: stops at offsets 0 and 1 with red 255 and 0 give weight 0.5 and red
                    // 0.5 × 255 = 127.5. Stops at 0, 0.5 and 1 with red 0, 255 and 0 give weight
                    // 0.25 per segment, and red is again 127.5.
                    var weight = 0.5 * (stops[i].Offset - stops[i - 1].Offset) / offsetRange;
                    alpha += weight * (stops[i].Color.A + (double)stops[i - 1].Color.A);
                    red += weight * (stops[i].Color.R + (double)stops[i - 1].Color.R);
                    green += weight * (stops[i].Color.G + (double)stops[i - 1].Color.G);
                    blue += weight * (stops[i].Color.B + (double)stops[i - 1].Color.B);
                }

                // System.Convert.ToByte rounds halves to even, so 127.5 becomes 128.
                return new SolidColorBrush(new Color
                {
                    A = System.Convert.ToByte(alpha),
                    R = System.Convert.ToByte(red),
                    G = System.Convert.ToByte(green),
                    B = System.Convert.ToByte(blue)
                });
            }

            return null;
        }

        public static Brush ToSemiTransparentBrush(this Brush brush)
        {
            // Clone leaves the source brush untouched, which matters when it is a shared resource.
            // The clone is not frozen, so its Opacity can be set.
            var newBrush = brush.Clone();
            newBrush.Opacity = 0.5;
            return newBrush;
        }
    }
}
