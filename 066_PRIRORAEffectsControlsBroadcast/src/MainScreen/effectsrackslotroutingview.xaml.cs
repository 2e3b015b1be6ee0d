/*
 * WPF user control with no logic of its own; its constructor only calls InitializeComponent to
 * load markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    
    public partial class EffectsRackSlotRoutingView : UserControl
    {
        public EffectsRackSlotRoutingView()
        {
            this.InitializeComponent();
        }
    }
}
