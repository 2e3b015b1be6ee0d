/*
 * Relays three button clicks to the InputActionsViewModel held in the DataContext: toggling armed,
 * toggling one-shot and applying settings. Each handler checks the DataContext type first, so a
 * click does nothing while no such view model is set, and the view keeps no state of its own.
 */
using System.Windows.Controls;
using System.Windows;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails
{
    /// <summary>
    /// Interaction logic for InputActionsView.xaml
    /// </summary>
    public partial class InputActionsView : UserControl
    {
        public InputActionsView()
        {
            InitializeComponent();
        }

        private void ArmedButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.InputActionsViewModel)
            {
                (DataContext as ViewModels.InputActionsViewModel).ToggleArmed();
            }

        }

        private void OneShotButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.InputActionsViewModel)
            {
                (DataContext as ViewModels.InputActionsViewModel).ToggleOneShot();
            }

        }

        /// <summary>
        /// Settings reach the view model only through this call; the two toggle handlers do not
        /// apply anything themselves.
        /// </summary>
        private void ApplyButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.InputActionsViewModel)
            {
                (DataContext as ViewModels.InputActionsViewModel).ApplySettings();
            }

        }
    }
}
