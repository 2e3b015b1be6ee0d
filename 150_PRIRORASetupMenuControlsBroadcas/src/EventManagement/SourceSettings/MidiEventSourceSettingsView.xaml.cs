/*
 * Code-behind for the MIDI event source settings view, turning user input into calls on a
 * MidiEventSourceSettings model. Command buttons and context-menu items each carry a
 * MidiMessage.Command as their DataContext and share one handler. The all-channels and pulse-fire
 * buttons ask the model to toggle those flags itself. A separate helper builds a complete MIDI
 * message and sends a configure request through EventManager's selected event and event source
 * view models.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.SourceSettings
{
    /// <summary>
    /// Represents the way to configure the <see cref="MidiEventSourceSettings"/> component.
    /// </summary>
    public partial class MidiEventSourceSettingsView
    {
        /// <summary>
        /// Creates a new instance of MidiEventSourceSettingsView class.
        /// </summary>
        public MidiEventSourceSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Acts only when the DataContext is a MidiEventSourceSettings and EventManager has both a
        /// selected event and a selected event source; otherwise it returns without doing anything.
        /// It builds a MidiMessage from the command, channel and five data bytes. It wraps that
        /// message with the model's routing ids, enabled flag, state and the two option flags, then
        /// addresses the request by the unique ids of the selected event and source.
        /// </summary>
        private void ConfigureSelectedEventSource(MidiMessage.Command command, int channel, byte firstByte, byte secondByte, byte thirdByte,
            byte fourthByte, byte fifthByte, bool allChannels, bool pulseFire)
        {
            MidiEventSourceSettings settings = DataContext as MidiEventSourceSettings;
            if (settings != null)
            {
                if (EventManager?.SelectedEventViewModel?.Event != null)
                {
                    if (EventManager.SelectedEventSourceViewModel?.EventSource != null)
                    {
                        MidiMessage message = MidiMessage.BuildCommonMessage(command, channel, firstByte, secondByte, thirdByte, fourthByte, fifthByte);

                        MidiEventSourceSettingsValueEventArgs settingsArgs =
                            new MidiEventSourceSettingsValueEventArgs(settings.EventRoutingId, settings.ModuleRoutingId
                                , settings.IsEnabled, settings.State, message
                                , allChannels, pulseFire, false, false);

                        ConfigureEventSourceValueEventArgs configureArgs = new ConfigureEventSourceValueEventArgs(
                            EventManager.SelectedEventViewModel.Event.UniqueId, EventManager
                                .SelectedEventSourceViewModel.EventSource.UniqueId, settingsArgs);

                        // The configure request goes to the selected source view model, not to the
                        // settings model bound to this view.
                        EventManager.SelectedEventSourceViewModel.Configure(configureArgs);
                    }
                }
            }
        }

        private void CommandButton_OnClick(object sender, RoutedEventArgs e)
        {
            MidiEventSourceSettings settings = DataContext as MidiEventSourceSettings;
            if (settings != null)
            {
                // Takes any FrameworkElement rather than a button, so the menu-item handlers can
                // reuse this method; the element's DataContext must be a MidiMessage.Command.
                FrameworkElement element = sender as FrameworkElement;
                if (element != null)
                {
                    settings.SendNewSettingsFromNewCommand((MidiMessage.Command) element.DataContext);
                }
            }
        }

        private void AllChannelsButton_OnClick(object sender, RoutedEventArgs e)
        {
            MidiEventSourceSettings settings = DataContext as MidiEventSourceSettings;
            PriroraButton button = sender as PriroraButton;
            if (settings != null && button != null)
            {
                // The model works out the new value itself, so the button's own checked state is
                // not read.
                settings.SendNewSettingsFromTogglingAllChannels();
            }
        }

        private void PulseFireButton_OnClick(object sender, RoutedEventArgs e)
        {
            MidiEventSourceSettings settings = DataContext as MidiEventSourceSettings;
            PriroraButton button = sender as PriroraButton;
            if (settings != null && button != null)
            {
                settings.SendNewSettingsFromTogglingPulseFire();
            }
        }

        /// <summary>
        /// Opens the button's context menu on a normal click, placed to the right of the button.
        /// The placement is set before IsOpen so the popup opens in that position.
        /// </summary>
        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button?.ContextMenu != null)
            {
                button.ContextMenu.Placement = PlacementMode.Right;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }

        private void NewCommandMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            CommandButton_OnClick(sender, e);
        }

        private void NewCommandMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            // TouchEventArgs is a RoutedEventArgs, so a touch release on a menu item goes through
            // the same command path as a click.
            CommandButton_OnClick(sender, e);
        }
    }
}
