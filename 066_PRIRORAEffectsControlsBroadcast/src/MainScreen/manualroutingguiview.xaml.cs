/*
 * Code-behind for a WPF user control; constructing it loads the markup and nothing else.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    public partial class ManualRoutingGuiView : UserControl
    {
        public ManualRoutingGuiView()
        {
            InitializeComponent();
        }
    }
}
