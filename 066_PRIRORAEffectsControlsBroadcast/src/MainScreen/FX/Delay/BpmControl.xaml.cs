/*
 * Builds a tempo panel entirely from its XAML markup, loaded by InitializeComponent at
 * construction.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Delay
{
    public partial class BpmControl : UserControl
    {
        public BpmControl()
        {
            InitializeComponent();
        }
    }
}
