/*
 * Code-behind for a WPF control whose constructor runs InitializeComponent to load its XAML layout
 * and does nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
    public partial class MeterBridgeGlobalSettingsControl
    {
        public MeterBridgeGlobalSettingsControl()
        {
            InitializeComponent();
        }
    }
}
