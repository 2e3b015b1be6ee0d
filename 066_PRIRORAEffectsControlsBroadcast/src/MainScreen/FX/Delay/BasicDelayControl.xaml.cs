/*
 * Hosts a delay panel whose whole layout comes from its XAML, loaded by InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Delay
{
    public partial class BasicDelayControl : UserControl
    {
        public BasicDelayControl()
        {
            InitializeComponent();
        }
    }
}
