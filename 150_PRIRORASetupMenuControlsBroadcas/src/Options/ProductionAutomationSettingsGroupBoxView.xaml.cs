/*
 * Code-behind for a GroupBox whose enable and disable click handlers drive the OnOff toggle of a
 * bound ProductionAutomationSettingsViewModel. Each handler reads the current LED state first and
 * sends a press only when that state differs from the one the button asks for, so repeated clicks
 * never flip the toggle back.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for ProductionAutomationSettingsGroupBoxView.xaml
    /// </summary>
    public partial class ProductionAutomationSettingsGroupBoxView : GroupBox
    {
        public ProductionAutomationSettingsGroupBoxView()
        {
            InitializeComponent();
        }


        private void ProductionAutomationEnableButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Without that view model as DataContext, clicks do nothing.
            if (!(DataContext is ProductionAutomationSettingsViewModel viewModel))
                return;

            if (!viewModel.OnOff.BoolLedState)
                viewModel.OnOff.SendPress();
        }


        private void ProductionAutomationDisableButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ProductionAutomationSettingsViewModel viewModel))
                return;

            // Disable sends a press only while the LED reports on.
            if (viewModel.OnOff.BoolLedState)
                viewModel.OnOff.SendPress();
        }
    }
}
