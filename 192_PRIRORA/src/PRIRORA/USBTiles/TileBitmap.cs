using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using PRIRORA.USBTiles.TileBitmapDisplayFonts;

namespace PRIRORA.USBTiles
{
    /// <summary>
    /// The picture of one monochrome tile display: white is an unlit pixel, black a lit one. Controls draw text,
    /// bars and shapes on it; TileBitmapDisplay takes a snapshot of it and sends it to the tile as pages of 8 rows.
    /// </summary>
    public class TileBitmap : IDisposable
    {
        public static readonly Color PixelOff = Color.White;
        public static readonly Color PixelOn = Color.Black;
        public static readonly Brush OffBrush = Brushes.White;
        public static readonly Brush OnBrush = Brushes.Black;

        private readonly Bitmap m_bitmap;
        private readonly object m_lock = new object();

        public TileBitmap(int width, int height)
        {
            Width = width;
            Height = height;
            m_bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            ClearScreen();
        }

        public int Width { get; }
        public int Height { get; }
        public int HalfWidth => Width / 2;
        public int HalfHeight => Height / 2;
        public int OneQuarterHeight => Height / 4;
        public int ThreeQuarterHeight => Height * 3 / 4;

        /// <summary>
        /// The padlock a strip display (193) draws before a locked path's label: 5 x 7, lit where '#', the rest
        /// transparent.
        /// </summary>
        public static readonly Bitmap PadlockBitmap = MakeImage(new[]
        {
            " ### ",
            "#   #",
            "#   #",
            "#####",
            "## ##",
            "## ##",
            "#####",
        });

        /// <summary>
        /// The hatching a strip display (193) draws under the name of a path whose DSP is not allocated: a diagonal
        /// line every fourth pixel across a 96 x 32 area, the rest transparent.
        /// </summary>
        public static readonly Bitmap HatchingBitmap = MakeImage(Enumerable.Range(0, 32)
            .Select(y => new string(Enumerable.Range(0, 96).Select(x => (x + y) % 4 == 0 ? '#' : ' ').ToArray()))
            .ToArray());

        private static Bitmap MakeImage(string[] rows)
        {
            var image = new Bitmap(rows[0].Length, rows.Length, PixelFormat.Format32bppArgb);
            for (var y = 0; y < rows.Length; y++)
            {
                for (var x = 0; x < rows[y].Length; x++)
                {
                    image.SetPixel(x, y, rows[y][x] == '#' ? PixelOn : Color.Transparent);
                }
            }
            return image;
        }

        /// <summary>
        /// Lights the pixels that are lit (opaque and dark) in <paramref name="image"/>, its top left corner at x, y;
        /// the rest of the display is left as it is, and what falls outside it is dropped.
        /// </summary>
        public void DrawImage(Bitmap image, int x, int y)
        {
            lock (m_lock)
            {
                for (var iy = 0; iy < image.Height; iy++)
                {
                    for (var ix = 0; ix < image.Width; ix++)
                    {
                        var px = x + ix;
                        var py = y + iy;
                        var colour = image.GetPixel(ix, iy);
                        if (px >= 0 && py >= 0 && px < Width && py < Height && colour.A != 0 && IsOn(colour.ToArgb()))
                        {
                            m_bitmap.SetPixel(px, py, PixelOn);
                        }
                    }
                }
            }
        }

        public void DrawRectangle(Pen pen, int x, int y, int width, int height)
        {
            WithGraphics(g => g.DrawRectangle(pen, x, y, width, height));
        }

        /// <summary>
        /// Draws the text over the whole display, centred, as DrawString does in an area (193's OLED gamma display).
        /// </summary>
        public bool DrawString(string text, bool toUpper, FontList font)
        {
            return DrawString(text, 0, 0, Width, Height, font, toUpper, StringAlignment.Center, StringAlignment.Center, true);
        }

        /// <summary>True when the pixel is lit (dark).</summary>
        public bool IsPixelOn(int x, int y)
        {
            lock (m_lock)
            {
                return IsOn(m_bitmap.GetPixel(x, y).ToArgb());
            }
        }

        public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
        {
            WithGraphics(g => g.DrawLine(pen, x1, y1, x2, y2));
        }

        public void FillRectangle(Brush brush, int x, int y, int width, int height)
        {
            WithGraphics(g => g.FillRectangle(brush, x, y, width, height));
        }

        public void ClearScreen()
        {
            WithGraphics(g => g.Clear(PixelOff));
        }

        public void ClearArea(int x, int y, int width, int height)
        {
            FillRectangle(OffBrush, x, y, width, height);
        }

        /// <summary>
        /// Clears the area and draws the text in it, a line for each line break in it. With
        /// several fonts named, the largest in which the text fits is used. Text that fits nowhere is drawn only
        /// when <paramref name="displayDotsIfNeedEllipses"/> is set: in the smallest font, cut to the area and
        /// ended by "..". <paramref name="reverseImage"/> draws unlit text on a lit area; <paramref name="StickyProtoclValues"/>
        /// draws the text dotted (every other pixel), as for a path whose DSP is not allocated.
        /// </summary>
        /// <returns>True when the text was drawn (an empty or null text draws nothing and returns true).</returns>
        public bool DrawString(string text, int x, int y, int width, int height, FontList font, bool toUpper,
            StringAlignment horizontalAlignment, StringAlignment verticalAlignment, bool displayDotsIfNeedEllipses = false,
            bool reverseImage = false, bool StickyProtoclValues = false)
        {
            lock (m_lock)
            {
                FillRectangle(reverseImage ? OnBrush : OffBrush, x, y, width, height);
                if (string.IsNullOrEmpty(text))
                {
                    return true;
                }
                if (toUpper)
                {
                    text = text.ToUpperInvariant();
                }

                var fonts = FontTable.Fonts(font);
                foreach (var candidate in fonts)
                {
                    var lines = Wrap(text);
                    if (lines.All(line => MeasureWidth(line, candidate) <= width) && BlockHeight(lines.Count, candidate) <= height)
                    {
                        DrawLines(lines, candidate, x, y, width, height, horizontalAlignment, verticalAlignment, !reverseImage, StickyProtoclValues);
                        return true;
                    }
                }

                if (!displayDotsIfNeedEllipses)
                {
                    return false;
                }

                var smallest = fonts[fonts.Count - 1];
                var all = Wrap(text);
                var fit = Math.Max(1, Enumerable.Range(1, all.Count).LastOrDefault(n => BlockHeight(n, smallest) <= height));
                var shown = all.Take(fit).ToList();
                shown[fit - 1] = Ellipsise(fit < all.Count ? shown[fit - 1] + ".." : shown[fit - 1], smallest, width);
                DrawLines(shown, smallest, x, y, width, height, horizontalAlignment, verticalAlignment, !reverseImage, StickyProtoclValues);
                return true;
            }
        }

        /// <summary>
        /// Clears the area and draws the text on one line, centred vertically and left aligned. Text too wide is
        /// shortened before its last <paramref name="endCharsToKeep"/> characters (a cue's closing '-' stays).
        /// </summary>
        public void DrawStringWithFixedEndChars(string text, int endCharsToKeep, int x, int y, int width, int height,
            FontList font, bool toUpper, bool reverseImage)
        {
            lock (m_lock)
            {
                FillRectangle(reverseImage ? OnBrush : OffBrush, x, y, width, height);
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                if (toUpper)
                {
                    text = text.ToUpperInvariant();
                }

                var fonts = FontTable.Fonts(font);
                var chosen = fonts.FirstOrDefault(f => MeasureWidth(text, f) <= width && f.MaxHeight <= height) ?? fonts[fonts.Count - 1];
                var keep = Math.Max(0, Math.Min(endCharsToKeep, text.Length));
                var head = text.Substring(0, text.Length - keep);
                var tail = text.Substring(text.Length - keep);
                while (head.Length > 0 && MeasureWidth(head + tail, chosen) > width)
                {
                    head = head.Substring(0, head.Length - 1);
                }
                DrawLines(new List<string> { head + tail }, chosen, x, y, width, height, StringAlignment.Near,
                    StringAlignment.Center, !reverseImage, false);
            }
        }

        /// <summary>
        /// A level bar: lit from the zero position (the left edge when there is none) to <paramref name="pos"/>,
        /// with a mark at the zero position.
        /// </summary>
        public void DrawGainBar(int pos, int? zeroPos, int x, int y, int width, int height)
        {
            var from = zeroPos ?? 0;
            var left = Clamp(Math.Min(from, pos), width);
            var right = Clamp(Math.Max(from, pos), width);
            FillRectangle(OnBrush, x + left, y, right - left + 1, height);
            if (zeroPos.HasValue)
            {
                FillRectangle(OnBrush, x + Clamp(zeroPos.Value, width), y, 1, height);
            }
        }

        /// <summary>
        /// A pan position: a cursor three pixels wide at <paramref name="pos"/>, and a centre mark half the height
        /// at the zero position.
        /// </summary>
        public void DrawPannerBar(int pos, int? zeroPos, int x, int y, int width, int height)
        {
            var left = Clamp(pos - 1, width);
            var right = Clamp(pos + 1, width);
            FillRectangle(OnBrush, x + left, y, right - left + 1, height);
            if (zeroPos.HasValue)
            {
                FillRectangle(OnBrush, x + Clamp(zeroPos.Value, width), y + height / 4, 1, Math.Max(1, height / 2));
            }
        }

        /// <summary>
        /// A pan width: <paramref name="pos"/> pixels centred in the area, solid, or as an outline when the width
        /// is negative (the sides swapped).
        /// </summary>
        public void DrawPannerWidthBar(int pos, bool widthNeg, int x, int y, int width, int height)
        {
            var span = Math.Max(1, Math.Min(pos, width));
            var left = x + (width - span) / 2;
            if (widthNeg && height > 2 && span > 2)
            {
                WithGraphics(g => g.DrawRectangle(Pens.Black, left, y, span - 1, height - 1));
            }
            else
            {
                FillRectangle(OnBrush, left, y, span, height);
            }
        }

        /// <summary>
        /// An LED ring: one segment per LED across the area, lit as the LED is, and a centre LED drawn as a block
        /// below the middle.
        /// </summary>
        public void DrawIndividualSegmentsBar(List<bool> individualLedStates, bool centreLedState, int x, int y, int width, int height)
        {
            var count = individualLedStates?.Count ?? 0;
            var segmentHeight = centreLedState ? Math.Max(1, height - 2) : height;
            for (var i = 0; i < count; i++)
            {
                var left = i * width / count;
                var right = (i + 1) * width / count - 1;
                if (individualLedStates[i] && right > left)
                {
                    FillRectangle(OnBrush, x + left, y, right - left, segmentHeight);
                }
            }
            if (centreLedState)
            {
                FillRectangle(OnBrush, x + width / 2 - 1, y + height - 2, 2, 2);
            }
        }

        /// <summary>
        /// A copy of the pixels, taken so the sending thread renders a snapshot, not the live picture.
        /// </summary>
        public ColourBitmapData CopyToSystemMemory()
        {
            lock (m_lock)
            {
                var data = m_bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    var pixels = new int[Width * Height];
                    for (var row = 0; row < Height; row++)
                    {
                        Marshal.Copy(data.Scan0 + row * data.Stride, pixels, row * Width, Width);
                    }
                    return new ColourBitmapData(Width, Height, pixels);
                }
                finally
                {
                    m_bitmap.UnlockBits(data);
                }
            }
        }

        /// <summary>
        /// The tile's display buffer: one page per 8 rows, each page one byte per column, bit 0 the page's top row,
        /// a bit set for a lit pixel.
        /// </summary>
        public static byte[] RenderColourBitmapDataToLcdBuffer(ColourBitmapData src)
        {
            var pages = src.Height / 8;
            var buffer = new byte[pages * src.Width];
            for (var page = 0; page < pages; page++)
            {
                for (var column = 0; column < src.Width; column++)
                {
                    byte bits = 0;
                    for (var bit = 0; bit < 8; bit++)
                    {
                        if (IsOn(src.Pixels[(page * 8 + bit) * src.Width + column]))
                        {
                            bits |= (byte)(1 << bit);
                        }
                    }
                    buffer[page * src.Width + column] = bits;
                }
            }
            return buffer;
        }

        public void Dispose()
        {
            m_bitmap.Dispose();
        }

        /// <summary>The ARGB pixels of a bitmap, row by row.</summary>
        public class ColourBitmapData
        {
            public ColourBitmapData(int width, int height, int[] pixels)
            {
                Width = width;
                Height = height;
                Pixels = pixels;
            }

            public int Width { get; }
            public int Height { get; }
            public int[] Pixels { get; }
        }

        private static bool IsOn(int argb)
        {
            var colour = Color.FromArgb(argb);
            return colour.A >= 128 && colour.R + colour.G + colour.B < 3 * 128;
        }

        private static int Clamp(int value, int width)
        {
            return Math.Max(0, Math.Min(width - 1, value));
        }

        private void WithGraphics(Action<Graphics> draw)
        {
            lock (m_lock)
            {
                using (var g = Graphics.FromImage(m_bitmap))
                {
                    draw(g);
                }
            }
        }

        private static int BlockHeight(int lineCount, TileBitmapDisplayFont font)
        {
            return lineCount * font.MaxHeight + (lineCount - 1) * font.LineSpace;
        }

        private static TileBitmapChar Glyph(char c, TileBitmapDisplayFont font)
        {
            return font.Font.TryGetValue(c, out var glyph) ? glyph : font.InvalidChar;
        }

        private static int MeasureWidth(string line, TileBitmapDisplayFont font)
        {
            if (line.Length == 0)
            {
                return 0;
            }
            return line.Sum(c => Glyph(c, font).Width) + (line.Length - 1) * font.CharSpace;
        }

        /// <summary>Splits the text at its line breaks.</summary>
        private static List<string> Wrap(string text)
        {
            return text.Split('\n').ToList();
        }

        /// <summary>Cuts a line to the width, ending it with "..".</summary>
        private static string Ellipsise(string line, TileBitmapDisplayFont font, int width)
        {
            if (MeasureWidth(line, font) <= width)
            {
                return line;
            }
            while (line.Length > 0 && MeasureWidth(line + "..", font) > width)
            {
                line = line.Substring(0, line.Length - 1);
            }
            return line + "..";
        }

        private void DrawLines(List<string> lines, TileBitmapDisplayFont font, int x, int y, int width, int height,
            StringAlignment horizontalAlignment, StringAlignment verticalAlignment, bool lit, bool dotted)
        {
            var blockHeight = BlockHeight(lines.Count, font);
            var top = y + Offset(verticalAlignment, height, blockHeight);
            foreach (var line in lines)
            {
                var left = x + Offset(horizontalAlignment, width, MeasureWidth(line, font));
                foreach (var c in line)
                {
                    var glyph = Glyph(c, font);
                    for (var gy = 0; gy < glyph.Height; gy++)
                    {
                        for (var gx = 0; gx < glyph.Width; gx++)
                        {
                            var px = left + gx;
                            var py = top + gy;
                            if (px < x || px >= x + width || py < y || py >= y + height || px >= Width || py >= Height || px < 0 || py < 0)
                            {
                                continue;
                            }
                            if (!GlyphPixels(glyph)[gx, gy] || (dotted && ((px + py) & 1) != 0))
                            {
                                continue;
                            }
                            m_bitmap.SetPixel(px, py, lit ? PixelOn : PixelOff);
                        }
                    }
                    left += glyph.Width + font.CharSpace;
                }
                top += font.MaxHeight + font.LineSpace;
            }
        }

        private static readonly Dictionary<TileBitmapChar, bool[,]> s_glyphPixels = new Dictionary<TileBitmapChar, bool[,]>();

        /// <summary>
        /// The lit pixels of a glyph, read once from its bitmap; glyphs are shared by every display, so they are
        /// read under one lock.
        /// </summary>
        private static bool[,] GlyphPixels(TileBitmapChar glyph)
        {
            lock (s_glyphPixels)
            {
                if (!s_glyphPixels.TryGetValue(glyph, out var pixels))
                {
                    pixels = new bool[glyph.Width, glyph.Height];
                    for (var gy = 0; gy < glyph.Height; gy++)
                    {
                        for (var gx = 0; gx < glyph.Width; gx++)
                        {
                            pixels[gx, gy] = IsOn(glyph.Bitmap.GetPixel(gx, gy).ToArgb());
                        }
                    }
                    s_glyphPixels[glyph] = pixels;
                }
                return pixels;
            }
        }

        private static int Offset(StringAlignment alignment, int room, int size)
        {
            switch (alignment)
            {
                case StringAlignment.Center:
                    return (room - size) / 2;
                case StringAlignment.Far:
                    return room - size;
                default:
                    return 0;
            }
        }
    }
}
