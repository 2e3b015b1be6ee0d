/*
 * Code-behind for a WPF control that only loads its XAML layout and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
    public partial class MeterBridgeConfigBayControl
    {
        public MeterBridgeConfigBayControl()
        {
            InitializeComponent();
        }
    }
}
