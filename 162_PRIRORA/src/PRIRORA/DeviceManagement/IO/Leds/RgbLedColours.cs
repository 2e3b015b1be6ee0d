namespace PRIRORA.DeviceManagement.IO.Leds
{
    using System;
    using System.Diagnostics;
    using NetworkTypes;

    /// <summary>
    /// Lookup tables indexed by the byte value of a colour enum, so the entry order must match the
    /// enum order. A value past the end of a table throws IndexOutOfRangeException.
    /// </summary>
    public static class RgbLedColours
    {
        /// <summary>
        /// The maximum rgb value is 15
        /// </summary>
        private static readonly Rgb[] tileRgbs = new[]
        {
            new Rgb(0,  0,  0 ),
            new Rgb(15, 15, 15),
            new Rgb(15, 0,  0 ),
            new Rgb(0,  15, 0 ),
            new Rgb(0,  0,  15),
            new Rgb(0,  15, 15),
            new Rgb(15, 0,  15),
            new Rgb(15, 14, 0 ),
            new Rgb(15, 3,  0 ),
            new Rgb(3,  0,  15),
            new Rgb(4,  15, 1 ),
            new Rgb(15, 2,  4 ),
            new Rgb(2,  3,  15),
            new Rgb(0,  0,  0 )
        };

        /// <summary>
        /// The maximum rgb value is 5
        /// </summary>
        private static readonly Rgb[] tileDimRgbs = new[]
        {
            new Rgb(0, 0, 0),
            new Rgb(5, 5, 5),
            new Rgb(5, 0, 0),
            new Rgb(0, 5, 0),
            new Rgb(0, 0, 5),
            new Rgb(0, 5, 5),
            new Rgb(5, 0, 5),
            new Rgb(5, 5, 0),
            new Rgb(5, 1, 0),
            new Rgb(1, 0, 5),
            new Rgb(1, 5, 0),
            new Rgb(5, 1, 1),
            new Rgb(1, 1, 5),
            new Rgb(0, 0, 0)
        };

        /// <summary>
        /// The maximum rgb value is 1
        /// </summary>
        private static readonly Rgb[] backlightRgbs = new[]
        {
            new Rgb(0, 0, 0),
            new Rgb(1, 1, 1),
            new Rgb(1, 0, 0),
            new Rgb(0, 1, 0),
            new Rgb(0, 0, 1),
            new Rgb(0, 1, 1),
            new Rgb(1, 0, 1),
            new Rgb(1, 1, 0)
        };

        /// <summary>
        /// The colour of each row of the two tile tables, in row order. LedColourType no longer
        /// numbers its colours in this order, so a colour finds its row by name; a colour with no
        /// row of its own takes row 0 (black), as the default colour does.
        /// </summary>
        private static readonly LedColourType[] tileRowColours =
        {
            LedColourType.Off, LedColourType.White, LedColourType.Red, LedColourType.Green, LedColourType.Blue,
            LedColourType.Cyan, LedColourType.Magenta, LedColourType.Yellow, LedColourType.Amber, LedColourType.Purple,
            LedColourType.LightGreen, LedColourType.Pink, LedColourType.LightBlue, LedColourType.Black
        };

        private static int TileRow(LedColourType colour) => Math.Max(0, Array.IndexOf(tileRowColours, colour));

        /// <summary>
        /// Full-brightness tile colour. The table has 14 rows, and the first and last entries are
        /// both black.
        /// </summary>
        public static Rgb ToTileRgb(this LedColourType colour)
        {
            return tileRgbs[TileRow(colour)];
        }

        /// <summary>
        /// Same indexing as ToTileRgb, but each channel is capped at 5 instead of 15 to give the
        /// dimmed display.
        /// </summary>
        public static Rgb ToTileDimRgb(this LedColourType colour)
        {
            // Returns dimmed version of colour
            return tileDimRgbs[TileRow(colour)];
        }

        /// <summary>
        /// Backlight colours use channels of 0 or 1 only, and the table covers backlight values 0
        /// to 7.
        /// </summary>
        public static Rgb ToTileRgb(this BacklightColour backlightColour)
        {
            return backlightRgbs[(byte)backlightColour];
        }

        [Conditional("DEBUG")]
        private static void DebugHook()
        {
        }
    }
}
