/*
 * Splits a tile's bitmap into four quadrants with a cross of black lines and draws a text label in
 * each quadrant. The constructor draws the grid once, then creates four label controls with
 * indexes 0 to 3, adds each to the tile and subscribes to its display changes. When a label
 * control reports text, DrawLabel picks that quadrant's origin and horizontal alignment, draws the
 * string into a box slightly smaller than half the bitmap, and sends the bitmap.
 */
using System;
using System.Drawing;
using System.Collections.Concurrent;
using PRIRORA.CmdInterp;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.StatusBarLib;
using Options;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.DeviceManagement;

namespace PRIRORA.USBTiles
{
    public class QuadUserSoftkeyDisplayControl : TileBitmapDisplayControl
    {
        public QuadUserSoftkeyDisplayControl(Tile tile, string name, AssignerRegularity regularity, int regular, int index,
            TileBitmapDisplay tileBitmapDisplay)
            : base(name, regularity, regular, index, tileBitmapDisplay)
        {
            DrawGrid();
            for (int i = 0; i < 4; i++)
            {
                EventAssignerControl valueStringControl = new EventAssignerControl(name + ".Label", regularity, regular, i);
                // The loop variable is copied into a local so each lambda captures its own
                // quadrant number instead of the single shared loop variable.
                int quadrant = i;
                valueStringControl.DisplayChanged += (c, u) => DrawLabel(c, u, quadrant);
                tile.AddControl(valueStringControl);
            }
        }

        private void DrawGrid()
        {
            //Draw grid
            BitmapDisplay.Bitmap.DrawLine(Pens.Black, BitmapDisplay.Bitmap.HalfWidth, 0, BitmapDisplay.Bitmap.HalfWidth, BitmapDisplay.BitmapHeight);
            BitmapDisplay.Bitmap.DrawLine(Pens.Black, 0, BitmapDisplay.Bitmap.HalfHeight, BitmapDisplay.BitmapWidth, BitmapDisplay.Bitmap.HalfHeight);
        }

        private void DrawLabel(object sender, ValueEventArgs e, int quadrant)
        {
            // Value events that do not carry text are ignored and nothing is drawn.
            TextValueEventArgs args = e as TextValueEventArgs;
            if (args == null)
                return;

            int x, y;
            StringAlignment hAlign;

            // Quadrant 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right; the
            // right-hand labels are far-aligned, and the +2 offsets keep lower and right-hand
            // labels clear of the grid lines.
            switch (quadrant)
            {
                case 0:
                    x = 0;
                    y = 0;
                    hAlign = StringAlignment.Near;
                    break;
                case 1:
                    x = BitmapDisplay.Bitmap.HalfWidth+2;
                    y = 0;
                    hAlign = StringAlignment.Far;
                    break;
                case 2:
                    x = 0;
                    y = BitmapDisplay.Bitmap.HalfHeight+2;
                    hAlign = StringAlignment.Near;
                    break;
                case 3:
                    x = BitmapDisplay.Bitmap.HalfWidth + 2;
                    y = BitmapDisplay.Bitmap.HalfHeight + 2;
                    hAlign = StringAlignment.Far;
                    break;
                default:
                    // The constructor only creates controls with quadrants 0 to 3.
                    throw new NotImplementedException();
            }

            // The box is two pixels under half size to match the +2 offset; for example, with
            // HalfWidth 32 a right-hand label starts at x 34 and is 30 pixels wide, ending at 64.
            int halfWidth = BitmapDisplay.Bitmap.HalfWidth-2;
            int halfHeight = BitmapDisplay.Bitmap.HalfHeight-2;

            BitmapDisplay.Bitmap.DrawString(args.TxtValue, x, y, halfWidth, halfHeight, TileBitmapDisplayFonts.FontList.Medium, true, hAlign, StringAlignment.Center);
            // The whole bitmap is sent after each label is drawn, so every label change refreshes
            // the display.
            BitmapDisplay.Send();
        }
    }
}
