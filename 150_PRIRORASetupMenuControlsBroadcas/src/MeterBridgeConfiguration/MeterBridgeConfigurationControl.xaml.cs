/*
 * Code-behind that forwards the configuration view's apply, refresh, export and tab-change events
 * to the view model held in DataContext. Each handler does nothing unless DataContext is a
 * MeterBridgeConfigurationViewModel, so the view model must be assigned before these events can
 * have any effect.
 */
using System.Windows;
using System.Windows.Controls;
using GUIUtils;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
    public partial class MeterBridgeConfigurationControl
    {
        #region Construction

        public MeterBridgeConfigurationControl()
        {
            InitializeComponent();
        }

        #endregion Construction

        #region Button Click Handlers

        private void Applybutton_OnHoldReleased(object sender, RoutedEventArgs e)
        {
            if (DataContext is MeterBridgeConfigurationViewModel viewModel)
            {
                viewModel.ApplySettings(); 
            }
        }
        private void RefreshButton_OnHoldReleased(object sender, RoutedEventArgs e)
        {
            if (DataContext is MeterBridgeConfigurationViewModel viewModel)
            {
                viewModel.RefreshData();
            }
        }

        private void MainTabControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A SelectedIndex of -1 means no tab is selected, so nothing is pushed to the view
            // model.
            if (sender is not TabControl tabControl || tabControl.SelectedIndex == -1)
            {
                return;
            }

            if (DataContext is not MeterBridgeConfigurationViewModel viewModel)
            {
                return;
            }

            // Writing only a changed index avoids assigning SelectedSectionIndex again when it
            // already matches the selected tab.
            if (tabControl.SelectedIndex == viewModel.SelectedSectionIndex)
            {
                return;
            }

            viewModel.SelectedSectionIndex = tabControl.SelectedIndex;
        }

        private void ExportButtonClickHandler(object sender, RoutedEventArgs e)
        {
            if (DataContext is MeterBridgeConfigurationViewModel viewModel)
            {
                // Export is reached through the view model's ImportExport member, not a method on
                // the view model itself.
                viewModel.ImportExport.ExportConfiguration(); 
            }
        }


        #endregion Button Click Handlers
    }
}
