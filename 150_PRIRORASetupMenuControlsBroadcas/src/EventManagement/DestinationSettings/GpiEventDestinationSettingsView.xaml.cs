/*
 * Code-behind for the GPI destination settings view that sends button clicks back to its
 * GpiEventDestinationSettings view model. Both handlers read the view model from the view's
 * DataContext and the chosen value from the clicked button's own DataContext. They do nothing if
 * either cast fails.
 */
using System.Windows;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.DestinationSettings
{
    /// <summary>
    /// Interaction logic for GpiEventDestinationSettingsView.xaml
    /// </summary>
    public partial class GpiEventDestinationSettingsView
    {
        public GpiEventDestinationSettingsView()
        {
            InitializeComponent();
        }

        private void ActionButton_OnClick(object sender, RoutedEventArgs e)
        {
            GpiEventDestinationSettings viewModel = DataContext as GpiEventDestinationSettings;
            PriroraButton button = sender as PriroraButton;

            if (viewModel != null && button != null)
            {
                // The clicked button's DataContext must be a GpiOutputAction, because a direct
                // cast throws for any other type.
                viewModel.SendNewSettingsFromNewAction((GpiOutputAction) button.DataContext);
            }
        }

        private void InvertedButton_OnClick(object sender, RoutedEventArgs e)
        {
            GpiEventDestinationSettings viewModel = DataContext as GpiEventDestinationSettings;
            PriroraButton button = sender as PriroraButton;

            if (viewModel != null && button != null)
            {
                // Here the button's DataContext must be a boxed bool, and that value goes straight
                // to the view model as the inverted option.
                viewModel.SendNewSettingsFromOptions((bool) button.DataContext);
            }
        }
    }
}
