/*
 * Builds a rack gate panel whose layout comes wholly from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Dynamics
{
    public partial class RackGateControl : UserControl
    {
        public RackGateControl()
        {
            InitializeComponent();
        }
    }
}
