/*
 * Builds a dynamic EQ panel entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Dynamics
{
    public partial class DynEqControl : UserControl
    {
        public DynEqControl()
        {
            InitializeComponent();
        }
    }
}
