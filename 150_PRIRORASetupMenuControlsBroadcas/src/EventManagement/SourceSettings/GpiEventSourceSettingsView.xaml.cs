/*
 * GPI event source settings view whose buttons pass values to the GpiEventSourceSettings in the
 * DataContext, with each button's own DataContext carrying the value to send.
 */
using System.Windows;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.SourceSettings
{
    /// <summary>
    /// Interaction logic for GpiEventSourceSettingsView.xaml
    /// </summary>
    public partial class GpiEventSourceSettingsView : EventSettingsView
    {
        public GpiEventSourceSettingsView()
        {
            InitializeComponent();
        }

        private void ActionButton_OnClick(object sender, RoutedEventArgs e)
        {
            GpiEventSourceSettings gpioEvent = DataContext as GpiEventSourceSettings;
            PriroraButton priroraButton = sender as PriroraButton;
            if (gpioEvent != null && priroraButton != null)
            {
                // The button's DataContext is cast to GpiInputAction, so every button wired to
                // this handler must be bound to an action value.
                gpioEvent.SendNewSettingsFromNewAction((GpiInputAction)priroraButton.DataContext);
            }
        }

        private void InvertedButton_OnClick(object sender, RoutedEventArgs e)
        {
            GpiEventSourceSettings gpioEvent = DataContext as GpiEventSourceSettings;
            PriroraButton priroraButton = sender as PriroraButton;
            if (gpioEvent != null && priroraButton != null)
            {
                // Here the button's DataContext is the bool option value, which is sent as it is.
                gpioEvent.SendNewSettingsFromOptions((bool)priroraButton.DataContext);
            }
        }
    }
}
