 /*
  * Forwards button label values to a menu tile display at the location fixed at construction. Null
  * values are dropped, and Prepare does nothing.
  */
 using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    public class FPButtonLabelAssignerControl : AssignerControl
    {
        /// <summary>
        /// Selects which label slot on the display this control writes to. The value is passed
        /// unchanged to DisplayButtonLabel.
        /// </summary>
        public enum Location
        {
            TopLeft,
            BottomLeft,
            BottomRight
        }

        private readonly IMenuTileBitmapDisplayControl m_lbCtrl;
        private readonly Location m_location;

        public FPButtonLabelAssignerControl(string name, AssignerRegularity regularity, int regular, int index, IMenuTileBitmapDisplayControl display, Location location)
            : base(name, regularity, regular, index)
        {
            m_lbCtrl = display;
            m_location = location;
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void Display(ValueEventArgs e)
        {
            if (e == null)                      return;

            m_lbCtrl.DisplayButtonLabel(m_location, e);
        }
    }
}
