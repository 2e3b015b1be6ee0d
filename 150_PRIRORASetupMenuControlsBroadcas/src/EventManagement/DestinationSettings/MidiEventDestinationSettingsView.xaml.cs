/*
 * Code-behind for the MIDI destination settings view that turns clicks into a MIDI message and
 * pushes it to the selected event destination. All click paths go through
 * ConfigureDestinationSettings. It reads the selected event and destination from EventManager,
 * builds a common MIDI message, and wraps it with the view model's routing ids, enabled flag and
 * state in the argument objects for Configure. Command buttons and context menu items supply a new
 * command. The all-channels button keeps the current command and flips the all-channels flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.DestinationSettings
{
    /// <summary>
    /// Interaction logic for MidiEventDestinationSettingsView.xaml
    /// </summary>
    public partial class MidiEventDestinationSettingsView
    {
        public MidiEventDestinationSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns without sending anything if the DataContext is not a
        /// MidiEventDestinationSettings or no event and destination are selected. The settings args
        /// carry the view model's routing ids, enabled flag and state, and the outer args add the
        /// unique ids of the selected event and destination.
        /// </summary>
        private void ConfigureDestinationSettings(MidiMessage.Command command, int channel, byte noteNumber, byte noteVelocity, byte program, byte controlNumber, byte controlValue, bool allChannels)
        {
            var midiEventDestinationSettingsViewModel = DataContext as MidiEventDestinationSettings;

            if (midiEventDestinationSettingsViewModel != null)
            {
                if (EventManager?.SelectedEventViewModel?.Event != null && EventManager.SelectedEventDestinationViewModel.EventDestination != null)
                {
                    var midiMessage = MidiMessage.BuildCommonMessage(command, channel, noteNumber, noteVelocity, program, controlNumber, controlValue);

                    var eventDestinationSettings = new MidiEventDestinationSettingsValueEventArgs(midiEventDestinationSettingsViewModel.EventRoutingId, midiEventDestinationSettingsViewModel.ModuleRoutingId, midiEventDestinationSettingsViewModel.IsEnabled,
                        midiEventDestinationSettingsViewModel.State, midiMessage, allChannels);
                    var destinationValueEventArgs = new ConfigureEventDestinationValueEventArgs(EventManager.SelectedEventViewModel.Event.UniqueId, EventManager.SelectedEventDestinationViewModel.EventDestination.UniqueId, eventDestinationSettings);

                    EventManager.SelectedEventDestinationViewModel.Configure(destinationValueEventArgs);
                }
            }
        }

        private void CommandButton_OnClick(object sender, RoutedEventArgs e)
        {
            MidiEventDestinationSettings viewModel = DataContext as MidiEventDestinationSettings;
            if (viewModel != null)
            {
                FrameworkElement button = sender as FrameworkElement;
                if (button != null)
                {
                    // Channel and program number are lowered by one before the message is built,
                    // so a displayed channel 1 and program 1 become 0 and 0. The sender is taken
                    // as a FrameworkElement rather than a PriroraButton so that forwarded menu
                    // items are accepted too.
                    this.ConfigureDestinationSettings((MidiMessage.Command) button.DataContext, viewModel.Channel.Value - 1, viewModel.NoteNumber.Value, viewModel.NoteVelocity.Value, (byte) (viewModel.ProgramNumber.Value - 1),
                        viewModel.ControlNumber.Value, viewModel.ControlValue.Value, viewModel.AllChannels);
                }
            }
        }

        private void AllChannelsButton_OnClick(object sender, RoutedEventArgs e)
        {
            MidiEventDestinationSettings viewModel = DataContext as MidiEventDestinationSettings;
            PriroraButton button = sender as PriroraButton;

            if (viewModel != null && button != null)
            {
                // Reuses the current command and values but passes the negated AllChannels flag,
                // so each click toggles the setting.
                this.ConfigureDestinationSettings(viewModel.Command, viewModel.Channel.Value - 1, viewModel.NoteNumber.Value, viewModel.NoteVelocity.Value,(byte) (viewModel.ProgramNumber.Value - 1), viewModel.ControlNumber.Value,
                    viewModel.ControlValue.Value, !viewModel.AllChannels);
            }
        }

        /// <summary>
        /// Opens the button's context menu from code, anchored to the right side of that button.
        /// The menu's placement and target are set before IsOpen so it appears next to the button
        /// that was clicked.
        /// </summary>
        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            if (button?.ContextMenu != null)
            {
                button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }

        private void NewCommandMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The menu item is passed on as the sender, so its DataContext must hold the
            // MidiMessage.Command to apply.
            CommandButton_OnClick(sender, e);
        }

        private void NewCommandMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            // Touch release on a menu item takes the same path as a mouse click.
            CommandButton_OnClick(sender, e);
        }
    }
}
