 /*
  * Feeds the group label of a menu tile display. Prepare records whether output is disabled and,
  * when output is enabled, drops the current value. Display stores every value except temporary
  * text. Update shows empty text while output is blank or no value is stored, and shows the stored
  * value otherwise.
  */
 using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    public class FPGroupLabelAssignerControl : AssignerControl
    {
        private readonly IMenuTileBitmapDisplayControl m_lbCtrl;

        public FPGroupLabelAssignerControl(string name, AssignerRegularity regularity, int regular, int index, IMenuTileBitmapDisplayControl display)
            : base(name, regularity, regular, index)
        {
            m_lbCtrl = display;
        }

        private static readonly TextValueEventArgs s_gestureNameListen = new TextValueEventArgs(string.Empty);

        private bool m_blankState;
        private ValueEventArgs m_currentValue;

        public override void Prepare(PrepareEventArgs e)
        {
            m_blankState = e.OutputValid == OutputValidity.OutputDisabled;
            // While output is disabled, the label is not redrawn here; the empty text appears on
            // the next Display.
            if (m_blankState) return;
            m_currentValue = null;
            Update();
        }

        public override void Display(ValueEventArgs e)
        {

            if (e is TempTextValueEventArgs) return;

            m_currentValue = e;
            Update();
        }

        private void Update()
        {
            var temp = m_currentValue;

            m_lbCtrl.DisplayFPLabel(m_blankState || temp == null ? s_gestureNameListen : temp);
        }
    }
}
