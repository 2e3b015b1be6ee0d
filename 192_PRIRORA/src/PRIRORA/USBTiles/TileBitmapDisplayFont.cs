using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace PRIRORA.USBTiles
{
    /// <summary>
    /// Holds one glyph as a 32bpp ARGB bitmap whose size comes from the pattern it was built from.
    /// Dispose releases that bitmap.
    /// </summary>
    public class TileBitmapChar : System.IDisposable
    {
        public TileBitmapChar(string[] lines, int width)
        {
            this.width = width;
            // The glyph height is the number of pattern lines, so every line adds one pixel row.
            this.height = lines.Length;
            this.bitmap = new Bitmap(this.width, this.height, PixelFormat.Format32bppArgb);

            var g = Graphics.FromImage(this.bitmap);
            g.Clear(TileBitmap.PixelOff);
            for (int y = 0; y < lines.Length; y++)
            {
                var line = lines[y];
                // Pad the end of the line to the maximum width, if necessary.
                if (line.Length < width)
                {
                    // Short lines get trailing spaces, so missing columns render as off pixels and
                    // are not read past the end of the string.
                    line = line.PadRight(width);
                }
                for (int x = 0; x < width; x++)
                {
                    // Any character other than a space lights the pixel. Lines longer than width
                    // are cut off at width.
                    if (line[x] != ' ')
                    {
                        g.FillRectangle(TileBitmap.OnBrush, x, y, 1, 1);
                    }
                }
            }
        }

        public int Width { get { return this.width; } }
        public int Height { get { return this.height; } }
        public Bitmap Bitmap { get { return this.bitmap; } }
        public bool IsInverted { get { return this.isInverted; } }

        bool isInverted = false;
        Bitmap bitmap;
        readonly int width;
        readonly int height;

        /// <summary>
        /// This creates a new bitmap by inverting every pixel in the char. This
        /// maintains all of the surrounding data (in case the bitmap was clipped
        /// on the right side, but overflowed to the left) without retaining
        /// references to shared bitmaps, so if you call this again, you may allocate
        /// a lot of garbage bitmaps.
        /// </summary>
        public void InvertBitmap()
        {
            // The old bitmap is replaced without being disposed, so each call leaves the previous
            // bitmap for the garbage collector.
            var newBitmap = new Bitmap(this.width, this.height);
            var g = Graphics.FromImage(newBitmap);
            // Each colour channel becomes 1 minus itself and alpha is kept. For example, an RGB
            // value of (255, 0, 0) becomes (0, 255, 255).
            var matrix = new ColorMatrix(
                new float[][]
                {
                    new float[]{-1f, 0, 0, 0, 0},
                    new float[]{0, -1f, 0, 0, 0 },
                    new float[]{0, 0, -1f, 0, 0 },
                    new float[]{0, 0, 0, 1f, 0 },
                    new float[]{1f, 1f, 1f, 0, 1f },
                }
            );
            var attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);
            g.DrawImage(this.bitmap, new Rectangle(0, 0, width, height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
            g.Dispose();
            this.bitmap = newBitmap;
            // Calling this twice restores the original pixels and sets the flag back to false, but
            // it allocates a new bitmap each time.
            this.isInverted = !this.IsInverted;
        }

        #region IDisposable implementation.

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                this.bitmap.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

    }

	/// <summary>
	/// A simple grouping of fonts that are all the same size, with some space extra space 
	/// around characters and lines, if desired.
	/// </summary>
	public class TileBitmapDisplayFont
	{
        /// <param name="font">
        /// The dictionary of characters to bitmaps. This should not include a
        /// space or tab character, as those will be added automatically with the
        /// given space width.
        /// </param>
        /// <param name="invalidChar">A character to use when rendering characters that are not valid in this font.</param>
        /// <param name="spaceCharWidth">The width of a space character.</param>
        /// <param name="charSpace">Extra pixels to put in between drawn characters.</param>
        /// <param name="lineSpace">Extra pixels to put in between lines of drawn text.</param>
		public TileBitmapDisplayFont(Dictionary<char, TileBitmapChar> font, TileBitmapChar invalidChar, int spaceCharWidth, int charSpace, int lineSpace)
		{
            this.font = font;
            // Space and tab are added here with Add, so a dictionary that already holds either key
            // throws ArgumentException. The passed-in dictionary is changed in place.
            this.font.Add(' ', new TileBitmapChar(new string[]{" ", " ", " ", " ", " "}, spaceCharWidth));
            this.font.Add('\t', new TileBitmapChar(new string[]{" ", " ", " ", " ", " "}, spaceCharWidth));
			this.invalidChar = invalidChar;
            this.charSpace = charSpace;
            this.lineSpace = lineSpace;

            // The height scan runs after space and tab are added, so their five-row height counts
            // toward MaxHeight. With glyphs of 7 rows MaxHeight is 7, and with glyphs of 3 rows it
            // is 5.
            foreach (var chars in this.font)
            {
                // The invalid character is not in the dictionary, so its height is not counted
                // here.
                this.maxHeight = System.Math.Max(this.maxHeight, chars.Value.Height);
            }
        }

        /// <value>The display font characters.</value>
        public Dictionary<char, TileBitmapChar> Font { get { return this.font; } }
        /// <value>The character to be displayed if the desired char is not in the font.</value>
        public TileBitmapChar InvalidChar { get { return this.invalidChar; } }
        /// <value>Extra space between characters.</value>
        public int CharSpace { get { return this.charSpace; } }
        /// <value>Extra space between lines of text.</value>
        public int LineSpace { get { return this.lineSpace; } }
        /// <value>The maximum height of any character in the font.</value>
        public int MaxHeight { get { return this.maxHeight; } }

        /// <value>Maps a character to the bitmapped version for that character.</value>
        private readonly Dictionary<char, TileBitmapChar> font;
        /// <value>The character to use when the passed character cannot be found in the font.</value>
        private readonly TileBitmapChar invalidChar;
        /// <value>The amount of pixels to add between each character drawn.</value>
        private readonly int charSpace;
        /// <value>The amount of pixels to add between each line drawn.</value>
        private readonly int lineSpace;

        /// <value>The maximum height of a character in the font.</value>
        private int maxHeight = 0;
	}
}
