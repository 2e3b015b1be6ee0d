/*
 * Control deriving from MeterBridgeFxSlotBaseControl whose own code only loads its XAML in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;


namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
    public partial class PhaseScopeControl : MeterBridgeFxSlotBaseControl
    {
        public PhaseScopeControl()
        {
            InitializeComponent();
        }
    }
}
