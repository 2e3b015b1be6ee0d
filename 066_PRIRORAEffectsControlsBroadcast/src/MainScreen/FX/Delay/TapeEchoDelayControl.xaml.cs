/*
 * A WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Delay
{
    public partial class TapeEchoDelayControl : UserControl
    {
        public TapeEchoDelayControl()
        {
            InitializeComponent();
        }
    }
}
