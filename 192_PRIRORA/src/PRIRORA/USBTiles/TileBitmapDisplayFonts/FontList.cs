using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.USBTiles.TileBitmapDisplayFonts
{
    /// <summary>
    /// The fonts a tile display draws text in. Several may be combined (Small | Medium): the text is then drawn in
    /// the largest of them in which it fits.
    /// </summary>
    [Flags]
    public enum FontList
    {
        /// <summary>3 x 5 pixel capitals.</summary>
        Small = 1,
        /// <summary>5 x 7 pixels.</summary>
        Medium = 2,
        /// <summary>The medium font at twice its size (10 x 14).</summary>
        Large = 4,
        /// <summary>The medium font, each stroke one pixel wider.</summary>
        MediumBold = 8,
        /// <summary>The small font as the layer and bank lists draw their names.</summary>
        UARTSmallRegular = 16,
        /// <summary>The small font, each stroke one pixel wider (the selected layer or bank).</summary>
        UARTSmallBold = 32,
        /// <summary>The large font, each stroke one pixel wider (the broadcast tiles' legends and softkeys, 193).</summary>
        LargeFontBold = 64,
        // The names the broadcast tiles (193) give the fonts above: the tiny font (labels) is the 3 x 5 one, the
        // small font (path names) and the 11 point one (the shared monitor legends) the 5 x 7 one, the 12 point
        // one (an OLED's gamma) the 10 x 14 one.
        TinyFont = Small,
        SmallFont = Medium,
        Font_11PtComic = Medium,
        Arial_12 = Large,
    }

    /// <summary>
    /// The glyphs of each font in FontList, made once from the two pixel tables below.
    /// </summary>
    public static class FontTable
    {
        private static readonly Dictionary<FontList, TileBitmapDisplayFont> s_fonts = new Dictionary<FontList, TileBitmapDisplayFont>
        {
            { FontList.Small, MakeFont(SmallGlyphs(), 3, 1, 1, 1, false) },
            { FontList.Medium, MakeFont(MediumGlyphs(), 3, 1, 1, 1, false) },
            { FontList.Large, MakeFont(MediumGlyphs(), 6, 2, 2, 2, false) },
            { FontList.MediumBold, MakeFont(MediumGlyphs(), 3, 1, 1, 1, true) },
            { FontList.UARTSmallRegular, MakeFont(SmallGlyphs(), 3, 1, 2, 1, false) },
            { FontList.UARTSmallBold, MakeFont(SmallGlyphs(), 3, 1, 2, 1, true) },
            { FontList.LargeFontBold, MakeFont(MediumGlyphs(), 6, 2, 2, 2, true) },
        };

        /// <summary>
        /// The single fonts a FontList value names, largest first; a value naming none gives Medium.
        /// </summary>
        public static IList<TileBitmapDisplayFont> Fonts(FontList fonts)
        {
            var named = s_fonts.Where(entry => (fonts & entry.Key) != 0)
                               .Select(entry => entry.Value)
                               .OrderByDescending(font => font.MaxHeight)
                               .ToList();
            if (named.Count == 0)
            {
                named.Add(s_fonts[FontList.Medium]);
            }
            return named;
        }

        /// <summary>
        /// Builds a font from glyph rows ('#' lit), scaled by <paramref name="scale"/>, and emboldened (each lit
        /// pixel also lights the one to its right) when <paramref name="bold"/>.
        /// </summary>
        private static TileBitmapDisplayFont MakeFont(Dictionary<char, string[]> glyphs, int spaceWidth, int scale,
            int charSpace, int lineSpace, bool bold)
        {
            var font = new Dictionary<char, TileBitmapChar>();
            foreach (var glyph in glyphs)
            {
                var rows = Scale(glyph.Value, scale);
                if (bold)
                {
                    rows = rows.Select(row => new string(Enumerable.Range(0, row.Length + 1)
                        .Select(i => (i < row.Length && row[i] != ' ') || (i > 0 && row[i - 1] != ' ') ? '#' : ' ')
                        .ToArray())).ToArray();
                }
                font.Add(glyph.Key, new TileBitmapChar(rows, rows[0].Length));
            }
            // A character the font lacks is drawn as a box.
            var box = glyphs['0'].Select((row, i) => i == 0 || i == glyphs['0'].Length - 1
                ? new string('#', row.Length)
                : "#" + new string(' ', row.Length - 2) + "#").ToArray();
            var invalid = Scale(box, scale);
            return new TileBitmapDisplayFont(font, new TileBitmapChar(invalid, invalid[0].Length), spaceWidth * scale,
                charSpace * scale, lineSpace * scale);
        }

        private static string[] Scale(string[] rows, int scale)
        {
            if (scale == 1)
            {
                return rows;
            }
            return rows.SelectMany(row => Enumerable.Repeat(string.Concat(row.Select(c => new string(c, scale))), scale))
                       .ToArray();
        }

        /// <summary>
        /// 5 x 7 glyphs of ' ' to '~', five columns each, bit 0 the top row.
        /// </summary>
        private static Dictionary<char, string[]> MediumGlyphs()
        {
            byte[] columns =
            {
                0x00, 0x00, 0x5F, 0x00, 0x00, /* ! */ 0x00, 0x07, 0x00, 0x07, 0x00, /* " */
                0x14, 0x7F, 0x14, 0x7F, 0x14, /* # */ 0x24, 0x2A, 0x7F, 0x2A, 0x12, /* $ */
                0x23, 0x13, 0x08, 0x64, 0x62, /* % */ 0x36, 0x49, 0x55, 0x22, 0x50, /* & */
                0x00, 0x05, 0x03, 0x00, 0x00, /* ' */ 0x00, 0x1C, 0x22, 0x41, 0x00, /* ( */
                0x00, 0x41, 0x22, 0x1C, 0x00, /* ) */ 0x14, 0x08, 0x3E, 0x08, 0x14, /* * */
                0x08, 0x08, 0x3E, 0x08, 0x08, /* + */ 0x00, 0x50, 0x30, 0x00, 0x00, /* , */
                0x08, 0x08, 0x08, 0x08, 0x08, /* - */ 0x00, 0x60, 0x60, 0x00, 0x00, /* . */
                0x20, 0x10, 0x08, 0x04, 0x02, /* / */ 0x3E, 0x51, 0x49, 0x45, 0x3E, /* 0 */
                0x00, 0x42, 0x7F, 0x40, 0x00, /* 1 */ 0x42, 0x61, 0x51, 0x49, 0x46, /* 2 */
                0x21, 0x41, 0x45, 0x4B, 0x31, /* 3 */ 0x18, 0x14, 0x12, 0x7F, 0x10, /* 4 */
                0x27, 0x45, 0x45, 0x45, 0x39, /* 5 */ 0x3C, 0x4A, 0x49, 0x49, 0x30, /* 6 */
                0x01, 0x71, 0x09, 0x05, 0x03, /* 7 */ 0x36, 0x49, 0x49, 0x49, 0x36, /* 8 */
                0x06, 0x49, 0x49, 0x29, 0x1E, /* 9 */ 0x00, 0x36, 0x36, 0x00, 0x00, /* : */
                0x00, 0x56, 0x36, 0x00, 0x00, /* ; */ 0x08, 0x14, 0x22, 0x41, 0x00, /* < */
                0x14, 0x14, 0x14, 0x14, 0x14, /* = */ 0x00, 0x41, 0x22, 0x14, 0x08, /* > */
                0x02, 0x01, 0x51, 0x09, 0x06, /* ? */ 0x32, 0x49, 0x79, 0x41, 0x3E, /* @ */
                0x7E, 0x11, 0x11, 0x11, 0x7E, /* A */ 0x7F, 0x49, 0x49, 0x49, 0x36, /* B */
                0x3E, 0x41, 0x41, 0x41, 0x22, /* C */ 0x7F, 0x41, 0x41, 0x22, 0x1C, /* D */
                0x7F, 0x49, 0x49, 0x49, 0x41, /* E */ 0x7F, 0x09, 0x09, 0x01, 0x01, /* F */
                0x3E, 0x41, 0x41, 0x51, 0x32, /* G */ 0x7F, 0x08, 0x08, 0x08, 0x7F, /* H */
                0x00, 0x41, 0x7F, 0x41, 0x00, /* I */ 0x20, 0x40, 0x41, 0x3F, 0x01, /* J */
                0x7F, 0x08, 0x14, 0x22, 0x41, /* K */ 0x7F, 0x40, 0x40, 0x40, 0x40, /* L */
                0x7F, 0x02, 0x04, 0x02, 0x7F, /* M */ 0x7F, 0x04, 0x08, 0x10, 0x7F, /* N */
                0x3E, 0x41, 0x41, 0x41, 0x3E, /* O */ 0x7F, 0x09, 0x09, 0x09, 0x06, /* P */
                0x3E, 0x41, 0x51, 0x21, 0x5E, /* Q */ 0x7F, 0x09, 0x19, 0x29, 0x46, /* R */
                0x46, 0x49, 0x49, 0x49, 0x31, /* S */ 0x01, 0x01, 0x7F, 0x01, 0x01, /* T */
                0x3F, 0x40, 0x40, 0x40, 0x3F, /* U */ 0x1F, 0x20, 0x40, 0x20, 0x1F, /* V */
                0x7F, 0x20, 0x18, 0x20, 0x7F, /* W */ 0x63, 0x14, 0x08, 0x14, 0x63, /* X */
                0x03, 0x04, 0x78, 0x04, 0x03, /* Y */ 0x61, 0x51, 0x49, 0x45, 0x43, /* Z */
                0x00, 0x7F, 0x41, 0x41, 0x00, /* [ */ 0x02, 0x04, 0x08, 0x10, 0x20, /* \ */
                0x00, 0x41, 0x41, 0x7F, 0x00, /* ] */ 0x04, 0x02, 0x01, 0x02, 0x04, /* ^ */
                0x40, 0x40, 0x40, 0x40, 0x40, /* _ */ 0x00, 0x01, 0x02, 0x04, 0x00, /* ` */
                0x20, 0x54, 0x54, 0x54, 0x78, /* a */ 0x7F, 0x48, 0x44, 0x44, 0x38, /* b */
                0x38, 0x44, 0x44, 0x44, 0x20, /* c */ 0x38, 0x44, 0x44, 0x48, 0x7F, /* d */
                0x38, 0x54, 0x54, 0x54, 0x18, /* e */ 0x08, 0x7E, 0x09, 0x01, 0x02, /* f */
                0x08, 0x14, 0x54, 0x54, 0x3C, /* g */ 0x7F, 0x08, 0x04, 0x04, 0x78, /* h */
                0x00, 0x44, 0x7D, 0x40, 0x00, /* i */ 0x20, 0x40, 0x44, 0x3D, 0x00, /* j */
                0x00, 0x7F, 0x10, 0x28, 0x44, /* k */ 0x00, 0x41, 0x7F, 0x40, 0x00, /* l */
                0x7C, 0x04, 0x18, 0x04, 0x78, /* m */ 0x7C, 0x08, 0x04, 0x04, 0x78, /* n */
                0x38, 0x44, 0x44, 0x44, 0x38, /* o */ 0x7C, 0x14, 0x14, 0x14, 0x08, /* p */
                0x08, 0x14, 0x14, 0x18, 0x7C, /* q */ 0x7C, 0x08, 0x04, 0x04, 0x08, /* r */
                0x48, 0x54, 0x54, 0x54, 0x20, /* s */ 0x04, 0x3F, 0x44, 0x40, 0x20, /* t */
                0x3C, 0x40, 0x40, 0x20, 0x7C, /* u */ 0x1C, 0x20, 0x40, 0x20, 0x1C, /* v */
                0x3C, 0x40, 0x30, 0x40, 0x3C, /* w */ 0x44, 0x28, 0x10, 0x28, 0x44, /* x */
                0x0C, 0x50, 0x50, 0x50, 0x3C, /* y */ 0x44, 0x64, 0x54, 0x4C, 0x44, /* z */
                0x00, 0x08, 0x36, 0x41, 0x00, /* { */ 0x00, 0x00, 0x7F, 0x00, 0x00, /* | */
                0x00, 0x41, 0x36, 0x08, 0x00, /* } */ 0x08, 0x04, 0x08, 0x10, 0x08, /* ~ */
            };
            var glyphs = new Dictionary<char, string[]>();
            for (var c = '!'; c <= '~'; c++)
            {
                var first = (c - '!') * 5;
                glyphs[c] = Enumerable.Range(0, 7).Select(row => new string(Enumerable.Range(0, 5)
                    .Select(col => (columns[first + col] & (1 << row)) != 0 ? '#' : ' ').ToArray())).ToArray();
            }
            return glyphs;
        }

        /// <summary>
        /// 3 x 5 glyphs of ' ' to '~', five rows of three pixels each; lower case is drawn as capitals.
        /// </summary>
        private static Dictionary<char, string[]> SmallGlyphs()
        {
            const string chars = "!\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`{|}~";
            string[] rows =
            {
                "010010010000010", "101101000000000", "101111101111101", "011110010011110", "101001010100101",
                "010101010101011", "010010000000000", "001010010010001", "100010010010100", "000101010101000",
                "000010111010000", "000000000010100", "000000111000000", "000000000000010", "001001010100100",
                "111101101101111", "010110010010111", "111001111100111", "111001111001111", "101101111001001",
                "111100111001111", "111100111101111", "111001001001001", "111101111101111", "111101111001111",
                "000010000010000", "000010000010100", "001010100010001", "000111000111000", "100010001010100",
                "111001011000010", "010101111100011", "010101111101101", "110101110101110", "011100100100011",
                "110101101101110", "111100110100111", "111100110100100", "011100101101011", "101101111101101",
                "111010010010111", "001001001101010", "101101110101101", "100100100100111", "101111111101101",
                "110101101101101", "010101101101010", "110101110100100", "010101101110011", "110101110101101",
                "011100010001110", "111010010010010", "101101101101111", "101101101101010", "101101111111101",
                "101101010101101", "101101010010010", "111001010100111", "110100100100110", "100100010001001",
                "011001001001011", "010101000000000", "000000000000111", "100010000000000", "011010110010011",
                "010010010010010", "110010011010110", "000011110000000",
            };
            var glyphs = new Dictionary<char, string[]>();
            for (var i = 0; i < chars.Length; i++)
            {
                glyphs[chars[i]] = Enumerable.Range(0, 5).Select(row => rows[i].Substring(row * 3, 3)
                    .Replace('0', ' ').Replace('1', '#')).ToArray();
            }
            for (var c = 'a'; c <= 'z'; c++)
            {
                glyphs[c] = glyphs[char.ToUpperInvariant(c)];
            }
            return glyphs;
        }
    }
}
