/*
 * Code-behind for a WPF control that only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
    public partial class MeterSlotConfigControl
    {
        public MeterSlotConfigControl()
        {
            InitializeComponent();
        }
    }
}
