using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    /// <summary>
    ///     Intended to be a base class that can be used by any custom control that displays a TileBitmap
    /// </summary>
    public abstract class TileBitmapDisplayControl : AssignerControl
    {
        #region Declarations

        protected readonly TileBitmapDisplay BitmapDisplay;
        private bool inTestMode;

        #endregion

        #region Public
        protected TileBitmapDisplayControl(string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay) : base(name, regularity, regular, index)
        {
            BitmapDisplay = tileBitmapDisplay;
        }

        public bool InTestMode
        {
            get { return inTestMode; }
            set { inTestMode = value; }
        }

        #endregion

        #region Private Members

        protected override void ProcessDisconnection()
        {
            // Clears the tile and resets inversion before the base handling, so a dropped
            // connection leaves a blank, normal display.
            BitmapDisplay.Send(null);
            BitmapDisplay.InverseDisplay(false);
            base.ProcessDisconnection();
        }

        public override void Prepare(PrepareEventArgs e) { }

        /// <summary>
        ///     The display every subclass falls back on: a bitmap sent by a function is shown as it is, and an inverse
        ///     event inverts the tile's display (a selected bank call); other values are not shown here.
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            if (e is TileBitmapDisplayValueEventArgs bitmapEvent)
            {
                BitmapDisplay.Send(bitmapEvent.Bitmap);
            }
            else if (e is InverseTileBitmapDisplayValueEventArgs inverseEvent)
            {
                BitmapDisplay.InverseDisplay(inverseEvent.Inverse);
            }
        }

        /// <summary>
        ///     Returns the longest string from the list that fits in the given area, or null if none fits
        /// </summary>
        protected string FindStringToFit(List<string> stringList, int x, int y, int width, int height,
            TileBitmapDisplayFonts.FontList font = TileBitmapDisplayFonts.FontList.Medium, bool toUpper = true)
        {
            if (stringList == null) return null;
            var bitmap = new TileBitmap(BitmapDisplay.BitmapWidth, BitmapDisplay.BitmapHeight);

            while (stringList.Count > 0)
            {
                // Aggregate seeds with "" and keeps the later item on a tie, so of equal-length
                // captions the last one wins. Given ["OK", "CANCEL", "CLOSE"], the first pass
                // yields "CANCEL".
                var longest = stringList.Aggregate("", (current, candidate) => (current.Length > candidate.Length) ? current : candidate);

                // The caption is only measured on a scratch bitmap, never sent. The flag is true
                // only for the last candidate left.
                if (longest != null && bitmap.DrawString(longest, x, y, width, height, font, toUpper, StringAlignment.Center, StringAlignment.Center, stringList.Count == 1, false, false))
                {
                    return longest;
                }

                // Removes every copy of the caption that failed, so duplicates are not drawn
                // again. The list passed in is changed, and the loop always ends because each pass
                // removes at least one item.
                stringList.RemoveAll(candidate => candidate == longest);
            }
            return null;
        }

        #endregion
    }
}
