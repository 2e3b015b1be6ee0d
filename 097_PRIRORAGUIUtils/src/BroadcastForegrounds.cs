/*
 * Maps each LED colour to the resource key of the foreground brush drawn over a broadcast fill of
 * that colour. Black gets StandardForegroundTextBrush, and every other listed colour, Off
 * included, gets MediumDarkGrey.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

// ReSharper disable once CheckNamespace
namespace PRIRORA.GUIUtils
{
    public static class BroadcastForegrounds
    {
        public const string DarkGreyKey = "SolidBrush.DarkGrey";
        public const string MediumDarkGreyKey = "SolidBrush.MediumDarkGrey";
        public const string MediumGreyKey = "SolidBrush.MediumGrey";
        public const string StandardForegroundTextBrushKey = "StandardForegroundTextBrush";

        private static readonly Dictionary<LedColourType, string> s_fgBrushResourceKeyByLedColour = new Dictionary<LedColourType, string>
        {
            {LedColourType.Off, MediumDarkGreyKey},
            {LedColourType.White, MediumDarkGreyKey},
            {LedColourType.Red, MediumDarkGreyKey},
            {LedColourType.GrassGreen, MediumDarkGreyKey},
            {LedColourType.Blue, MediumDarkGreyKey},
            {LedColourType.Cyan, MediumDarkGreyKey},
            {LedColourType.Magenta, MediumDarkGreyKey},
            {LedColourType.Yellow, MediumDarkGreyKey},
            {LedColourType.Orange, MediumDarkGreyKey},
            {LedColourType.Purple, MediumDarkGreyKey},
            {LedColourType.LightGreen, MediumDarkGreyKey},
            {LedColourType.Pink, MediumDarkGreyKey},
            {LedColourType.LightBlue, MediumDarkGreyKey},
            {LedColourType.Black, StandardForegroundTextBrushKey}
        };

        /// <summary>
        /// Returns a fresh copy on every read, which keeps the shared table unchanged whatever the
        /// caller does with the result.
        /// </summary>
        public static Dictionary<LedColourType, string> FgBrushResourceKeyByLedColour =>
            new Dictionary<LedColourType, string>(s_fgBrushResourceKeyByLedColour);
    }
}
