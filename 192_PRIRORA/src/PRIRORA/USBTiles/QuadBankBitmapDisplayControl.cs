/*
 * Shows four bank names as stacked rows, each row fed by its own Name and Selected assigner with
 * Logical regularity and index 1 to 4. Both handlers store the new value at index minus one and
 * then redraw all four rows. A selected row is filled black and drawn in bold with reversed text.
 */
using System.Drawing;

using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles {
    public class QuadBankBitmapDisplayControl : TileBitmapDisplayControl {
        private readonly string[] bankNames = new string[4];
        private readonly bool[] bankSelected = new bool[4];

        public QuadBankBitmapDisplayControl(Tile tile, string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay) : base(name, regularity, regular, index, tileBitmapDisplay) {
            // first, add assigner connections to the 8 controls
            for (int i = 0; i < 4; i++) {
                    // Index values 1 to 4 are used, so each handler can map Index minus one to
                    // array slots 0 to 3.
                    int logical = i + 1; // count from one
                // Uses Logical regularity whatever regularity was passed to the constructor.
                EventAssignerControl eaControl = new EventAssignerControl($"{name}.Name", AssignerRegularity.Logical, regular, logical);
                    eaControl.DisplayChanged += OnNameChanged;
                    tile.AddControl(eaControl);

                    eaControl = new EventAssignerControl($"{name}.Selected", AssignerRegularity.Logical, regular, logical);
                    eaControl.DisplayChanged += OnSelectedChanged;
                    tile.AddControl(eaControl);
            } // for i < 4
        }

        // set the strings and redraw
        private void OnNameChanged(object sender, ValueEventArgs e) {
            TextValueEventArgs args = e as TextValueEventArgs;
            EventAssignerControl eaControl = sender as EventAssignerControl;

            // Non-text events, or senders that are not assigner controls, are ignored.
            if ((args == null) || (eaControl == null)) {
                return;
            }
            int controlNum = eaControl.Index - 1;
            bankNames[controlNum] = args.TxtValue;
            Redraw();
        }

        // by selected bool
        private void OnSelectedChanged(object sender, ValueEventArgs e) {
            LedValueEventArgs args = e as LedValueEventArgs;
            EventAssignerControl eaControl = sender as EventAssignerControl;
            if ((args == null) || (eaControl == null)) {
                return;
            }
            int controlNum = eaControl.Index - 1;
            // Any LED status other than Off counts as selected.
            bool state = !(args.LedStatus == LedStatus.Off);
            bankSelected[controlNum] = state;
            Redraw();
        }

        // redraw with the selected names inverted
        private void Redraw() {
            // draw the four black or white rectangles to represent the four controls
            int heightEachCell = BitmapDisplay.Bitmap.OneQuarterHeight;
            for (int i = 0; i < 4; i++) {
                bool selected = bankSelected[i];
                string txt = bankNames[i];

                TileBitmapDisplayFonts.FontList fonted = selected ? TileBitmapDisplayFonts.FontList.UARTSmallBold : TileBitmapDisplayFonts.FontList.UARTSmallRegular;
                // A selected row gets a black fill together with reverseImage, so its text stays
                // readable against the fill.
                Brush brush = selected ? Brushes.Black : Brushes.White;
                BitmapDisplay.Bitmap.FillRectangle(brush, 0, heightEachCell * i, BitmapDisplay.BitmapWidth, heightEachCell);
                BitmapDisplay.Bitmap.DrawString(txt, 0, heightEachCell * i, BitmapDisplay.BitmapWidth, heightEachCell, fonted, true, StringAlignment.Center, StringAlignment.Center, true, reverseImage: selected, StickyProtoclValues: false);
            }
            BitmapDisplay.Send();
        }
    }
}
