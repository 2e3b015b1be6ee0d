/*
 * Code-behind whose two button handlers pass clicks straight to the HardwareConfigViewModel held
 * in DataContext, one rebuilding and one exporting the hardware configuration. Each handler does
 * nothing when DataContext is null or of another type.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SystemConfig
{
    /// <summary>
    ///     Interaction logic for HardwareConfigGroupBoxView.xaml
    /// </summary>
    public partial class HardwareConfigGroupBoxView
    {
        public HardwareConfigGroupBoxView()
        {
            InitializeComponent();
        }

        private void RhcButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is HardwareConfigViewModel viewModel)) return;
            viewModel.RebuildHardwareConfiguration();
        }

        private void EhcButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is HardwareConfigViewModel viewModel)) return;
            viewModel.ExportHardwareConfiguration();
        }
    }
}
