/*
 * Customises a strip tile bitmap control for broadcast paths by redrawing three parts of the base
 * class's display. The path name is drawn over a hatching image when the DSP is deallocated. The
 * bottom line shows either a two-part path label or, when InvertBottomLineOfDisplay is set, the
 * last legend in large bold text. A padlock image is prepended in both cases when the path is
 * locked. Each drawing method ends with Send so the tile shows the change.
 */
using System.Drawing;

using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.TileBitmapDisplayFonts;

namespace USBTiles.Broadcast
{
    class BroadcastStatusLabelPushDualLedDisplayControl: StripTileBitmapDisplayControl
    {
        public BroadcastStatusLabelPushDualLedDisplayControl(BroadcastTile tile, string path, AssignerRegularity regularity, int fileType, int uniqueMapID, TileBitmapDisplay tileBitmapDisplay) : base(tile, path, regularity, fileType, uniqueMapID, tileBitmapDisplay)
        {}

        #region Overridden methods
        protected override void DisplayPathName()
        {
            // When deallocated, the hatching is drawn first so the name drawn next sits on top of
            // it; m_dspDeallocated is also passed as the last DrawString flag.
            if (m_dspDeallocated)
            {
                BitmapDisplay.Bitmap.DrawImage(TileBitmap.HatchingBitmap, PathNameX, PathNameY);
            }

            BitmapDisplay.Bitmap.DrawString(m_pathName, PathNameX, PathNameY, PathNameWidth, PathNameHeight, FontList.SmallFont, true, StringAlignment.Center, StringAlignment.Center, true, false, m_dspDeallocated);
            BitmapDisplay.Send();
        }

        #endregion

        #region Protected methods

        protected void DrawPathLabel()
        {
            
            // The left text joins path type and number; the right text is the path format, drawn
            // far-aligned in the same row.
            string leftString = m_pathType + m_pathNumber;
            string rightString = m_pathFormat;

            int padlockOffset = 0;
            // A locked path draws the padlock at PadLockX and shifts the left text right by the
            // padlock's width, narrowing it by the same amount. For example, a padlock 7 pixels
            // wide moves the text to LabelLegendX1 + 7 with width LabelLegendWidth + 1.
            if (m_isPathLocked)
            {
                BitmapDisplay.Bitmap.DrawImage(TileBitmap.PadlockBitmap, PadLockX + 0, PadlockY);
                padlockOffset = TileBitmap.PadlockBitmap.Width;
            }

            BitmapDisplay.Bitmap.DrawString(leftString, LabelLegendX1 + padlockOffset, LabelLegendY, LabelLegendWidth + 8 - padlockOffset, LabelLegendHeight, FontList.TinyFont, false, StringAlignment.Near, StringAlignment.Center, true, InvertBottomLineOfDisplay, false);
            BitmapDisplay.Bitmap.DrawString(rightString, LabelLegendX2 + 8, LabelLegendY, LabelLegendWidth - 8, LabelLegendHeight, FontList.TinyFont, false, StringAlignment.Far, StringAlignment.Center, true, InvertBottomLineOfDisplay, false);

            BitmapDisplay.Send();
        }

        protected override void DoDrawLegend()
        {
            // Without inversion the bottom line shows the path label instead of the legend.
            if(!InvertBottomLineOfDisplay)
            {
                DrawPathLabel();
                return;
            }

            int padlockOffset = 0;
            if (m_isPathLocked)
            {
                // The legend area from ValueLegendX + 3 is cleared with OffBrush before the
                // padlock is drawn at PadLockX + 2.
                BitmapDisplay.Bitmap.FillRectangle(TileBitmap.OffBrush, ValueLegendX + 3, ValueLegendY, ValueLegendWidth - 3, ValueLegendHeight);
                BitmapDisplay.Bitmap.DrawImage(TileBitmap.PadlockBitmap, PadLockX + 2, PadlockY);
                padlockOffset = TileBitmap.PadlockBitmap.Width;
            }

            // The text is drawn inverted only when there is legend text, so an empty legend leaves
            // the row non-inverted. The text starts 11 pixels in, plus the padlock width when
            // locked.
            bool invert = InvertBottomLineOfDisplay && m_lastLegend.Length > 0;
            string legend = m_lastLegend;
            BitmapDisplay.Bitmap.DrawString(legend, ValueLegendX + 11 + padlockOffset, ValueLegendY, ValueLegendWidth - 11 - padlockOffset, ValueLegendHeight, FontList.LargeFontBold, true, StringAlignment.Center, StringAlignment.Center, true, invert, false);
            BitmapDisplay.Send();
        }
        #endregion
    }
}
