/*
 * Builds an EQ panel entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.EQ
{
    public partial class GFlexEqControl : UserControl
    {
        public GFlexEqControl()
        {
            InitializeComponent();
        }
    }
}
