/*
 * Builds an EQ faders panel whose layout comes wholly from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.EQ
{
    public partial class GFlexEqFadersPanel : UserControl
    {
        public GFlexEqFadersPanel()
        {
            InitializeComponent();
        }
    }
}
