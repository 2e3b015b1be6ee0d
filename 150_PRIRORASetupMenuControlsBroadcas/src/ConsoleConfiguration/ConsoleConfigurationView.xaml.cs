/*
 * Code-behind for a console configuration view that passes Apply and Refresh button clicks to its
 * ConsoleConfigurationViewModel data context. Each handler marks the view model busy, turns off
 * edit and interop modes, runs the view model's own operation, and then clears the busy flag.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ViewModel.ConsoleConfig;

namespace PRIRORA.SetupMenu.Controls.Broadcast.ConsoleConfiguration
{
    /// <summary>
    /// Interaction logic for ConsoleConfigurationView.xaml
    /// </summary>
    public partial class ConsoleConfigurationView : UserControl
    {
        public ConsoleConfigurationView()
        {
            InitializeComponent();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // The handler acts only when DataContext is a ConsoleConfigurationViewModel; a null or
            // other context makes the click do nothing.
            var vm = DataContext as ConsoleConfigurationViewModel;
            if (vm == null)
            {
                return;
            }

            // Apply runs only while the view model is editable or in interop mode, so a click in
            // any other state changes nothing.
            if (vm.IsEditable || vm.IsInInteropMode)
            {
                vm.IsCurrentlyApplyingOrRefreshing = true;
                vm.IsEditable = false;
                vm.IsCurrentlyApplyingOrRefreshing = true;
                vm.IsInInteropMode = false;
                vm.Apply();
                vm.IsCurrentlyApplyingOrRefreshing = false;
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ConsoleConfigurationViewModel;
            if (vm == null)
            {
                return;
            }

            // Unlike Apply, Refresh always runs, whatever the editable or interop state.
            vm.IsCurrentlyApplyingOrRefreshing = true;
            vm.IsEditable = false;
            vm.IsCurrentlyApplyingOrRefreshing = true;
            vm.IsInInteropMode = false;
            vm.RefreshFromBackingData();
            vm.IsCurrentlyApplyingOrRefreshing = false;
        }
    }
}
