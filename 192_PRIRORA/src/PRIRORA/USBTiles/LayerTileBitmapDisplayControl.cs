/*
 * Draws a list of layer names from a layer-cue event onto the tile in up to three rows, with the
 * cued layer in bold, and sends the bitmap; any other event is passed to the base control.
 */
using System.Drawing;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles {
    public class LayerTileBitmapDisplayControl : TileBitmapDisplayControl {
        public LayerTileBitmapDisplayControl(string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay) : base(name, regularity, regular, index, tileBitmapDisplay) { }

        public override void Display(ValueEventArgs e) {
            LayerCueEventArgs args = e as LayerCueEventArgs;
            if (args == null) {
                base.Display(e);
                return;
            }
            DrawLayerNames(args);
            BitmapDisplay.Send();
        }
        private void DrawLayerNames(LayerCueEventArgs args) {
            // Each row is one third of the bitmap height, so at most three names fit.
            int adjustedYSpacing = BitmapDisplay.BitmapHeight / 3;
            int halfYSpacing = adjustedYSpacing / 2;
            // The screen is cleared before the count check, so an empty list leaves a blank tile,
            // which Display still sends.
            BitmapDisplay.Bitmap.ClearScreen();

            int nextLayerNameY;
            // The start row centres the block vertically: with height 48 (spacing 16, half 8), one
            // name sits at y 16 and two names sit at y 8 and 24.
            switch (args.LayerNames.Count) {
                case 0:
                    return;
                case 1:
                    nextLayerNameY = adjustedYSpacing;
                    break;
                case 2:
                    nextLayerNameY = halfYSpacing;
                    break;
                default:
                    nextLayerNameY = 0;
                    break;
            }
            // Names after the third are not drawn.
            int currentLayer = System.Math.Min(3, args.LayerNames.Count);
            for (int i = 0; i < currentLayer; i++) {
                BitmapDisplay.Bitmap.DrawString(args.LayerNames[i], 0, nextLayerNameY, BitmapDisplay.BitmapWidth, adjustedYSpacing, i == args.CuedLayerIndex ? TileBitmapDisplayFonts.FontList.UARTSmallBold : TileBitmapDisplayFonts.FontList.UARTSmallRegular, true, StringAlignment.Center, StringAlignment.Center, true, reverseImage: false, StickyProtoclValues: false);
                nextLayerNameY += adjustedYSpacing;
            }
        }
    }
}
