/*
 * Fader start event source settings view whose button clicks toggle mute or unlink on the
 * FaderStartEventSourceSettings in the DataContext. Each handler does nothing unless both the data
 * context and the sender have the expected types.
 */
using System.Windows;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.SourceSettings
{
    /// <summary>
    /// Interaction logic for FaderStartEventSourceSettingsView.xaml
    /// </summary>
    public partial class FaderStartEventSourceSettingsView : EventSettingsView
    {
        public FaderStartEventSourceSettingsView()
        {
            InitializeComponent();
        }

        private void MuteButton_OnClick(object sender, RoutedEventArgs e)
        {
            FaderStartEventSourceSettings fsEvent = DataContext as FaderStartEventSourceSettings;
            PriroraButton priroraButton = sender as PriroraButton;
            if (fsEvent != null && priroraButton != null)
            {
                // No value is read from the button; it is only type-checked before the call.
                fsEvent.SendNewSettingsFromTogglingMute();
            }
        }

        private void UnlinkButton_OnClick(object sender, RoutedEventArgs e)
        {
            FaderStartEventSourceSettings fsEvent = DataContext as FaderStartEventSourceSettings;
            PriroraButton priroraButton = sender as PriroraButton;
            if (fsEvent != null && priroraButton != null)
            {
                fsEvent.SendNewSettingsFromUnlinking();
            }
        }
    }
}
