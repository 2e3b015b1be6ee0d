/*
 * Builds an EQ gain fader strip whose layout comes wholly from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.EQ
{
    public partial class GFlexEqGainFaders : UserControl
    {
        public GFlexEqGainFaders()
        {
            InitializeComponent();
        }
    }
}
