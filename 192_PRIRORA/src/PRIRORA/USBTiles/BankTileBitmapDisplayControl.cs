 /*
  * Shows a bank name centred on a tile bitmap. The constructor adds a sub-control with a ".Name"
  * suffix to the tile. Its DisplayChanged events reach OnReceivedEvent, which stores and redraws
  * text values and passes any other value to the inherited Display.
  */
 using System.Drawing;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    public class BankTileBitmapDisplayControl : TileBitmapDisplayControl
    {
        private string m_text;

        public BankTileBitmapDisplayControl(Tile tile, string name, AssignerRegularity regularity, int regular,
            int index, TileBitmapDisplay tileBitmapDisplay)
            : base(name, regularity, regular, index, tileBitmapDisplay)
        {
            // add subcontrol to the tile to show the bank name
            var bankNameController = new EventAssignerControl(name + ".Name", AssignerRegularity.SingleControl, regular, index);
            bankNameController.DisplayChanged += OnReceivedEvent;
            tile.AddControl(bankNameController);
        }

        private void OnReceivedEvent(object sender, ValueEventArgs e)
        {
            if (!(e is TextValueEventArgs textEvent))
            {
                Display(e);
                return;
            }

            // The latest text is kept, and the parameterless Display draws from it.
            m_text = textEvent.TxtValue;
            Display();
        }

        private void Display()
        {
            // Draws across the whole bitmap, centred both ways in the Medium font, then sends the
            // bitmap.
            BitmapDisplay.Bitmap.DrawString(m_text, 0, 0, BitmapDisplay.BitmapWidth, BitmapDisplay.BitmapHeight, TileBitmapDisplayFonts.FontList.Medium, true, StringAlignment.Center, StringAlignment.Center, true);
            BitmapDisplay.Send();
        }
    }
}
