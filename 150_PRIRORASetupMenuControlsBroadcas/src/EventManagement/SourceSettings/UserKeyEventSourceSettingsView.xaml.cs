/*
 * Code-behind for the user key event source settings view. A click on an action button sends the
 * UserKeyAction held in that button's DataContext to the UserKeyEventSourceSettings model. The
 * switch-follows-event-tally button sends a new boolean setting to the same model.
 */
using System.Windows;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.SourceSettings
{
    /// <summary>
    /// Represents the way to configure the <see cref="EventSourceSettings"/> component.
    /// </summary>
    public partial class UserKeyEventSourceSettingsView
    {
        /// <summary>
        /// Creates a new instance of UserKeyEventSourceSettingsView class.
        /// </summary>
        public UserKeyEventSourceSettingsView()
        {
            InitializeComponent();
        }

        private void ActionButton_OnClick(object sender, RoutedEventArgs e)
        {
            UserKeyEventSourceSettings settings = DataContext as UserKeyEventSourceSettings;
            PriroraButton button = sender as PriroraButton;
            if (settings != null && button != null)
            {
                // Each action button carries its UserKeyAction as its DataContext.
                settings.SendNewSettingsFromNewAction((UserKeyAction) button.DataContext);
            }
        }

        private void SwitchFollowsEventTally_OnClick(object sender, RoutedEventArgs e)
        {
            UserKeyEventSourceSettings settings = DataContext as UserKeyEventSourceSettings;
            if (settings != null)
            {
                PriroraButton button = sender as PriroraButton;
                if (button != null)
                {
                    // Sends the inverse of the button's Checked value as read when the click is
                    // handled.
                    settings.SendNewSettingsAfterSwitchFollowsEventTallyChanged(!button.Checked);
                }
            }
        }
    }
}
