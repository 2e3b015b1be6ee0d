/*
 * Code-behind for a WPF user control; construction just builds the XAML-declared visual tree.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    public partial class EffectInstanceDspUsageView : UserControl
    {
        public EffectInstanceDspUsageView()
        {
            this.InitializeComponent();
        }
    }
}
