/*
 * Code-behind for a user control; the constructor only loads the XAML layout via
 * InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for LtRtDownMixerControl.xaml
    /// </summary>
    public partial class LtRtDownMixerControl : UserControl
    {
        public LtRtDownMixerControl()
        {
            InitializeComponent();
        }
    }
}
