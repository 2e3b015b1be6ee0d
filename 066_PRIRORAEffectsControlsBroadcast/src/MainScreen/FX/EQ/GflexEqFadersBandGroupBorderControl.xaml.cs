/*
 * Builds the border drawn around a group of EQ fader bands; the constructor loads all of its
 * layout from XAML.
 */
using PRIRORA.Effects.ViewModels.EQ;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.EQ
{
    public partial class GflexEqFadersBandGroupBorderControl : UserControl
    {
        public GflexEqFadersBandGroupBorderControl()
        {
            InitializeComponent();
        }
    }
}
