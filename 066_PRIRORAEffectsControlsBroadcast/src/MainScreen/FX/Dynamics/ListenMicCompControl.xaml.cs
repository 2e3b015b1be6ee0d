/*
 * Builds a listen-mic compressor panel whose layout comes wholly from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Dynamics
{
    public partial class ListenMicCompControl : UserControl
    {
        public ListenMicCompControl()
        {
            InitializeComponent();
        }
    }
}
