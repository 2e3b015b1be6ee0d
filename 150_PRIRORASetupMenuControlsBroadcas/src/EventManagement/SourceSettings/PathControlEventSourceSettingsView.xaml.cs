/*
 * Path control event source settings view that forwards button clicks to the
 * PathControlEventSourceSettings in the DataContext, sending either an action read from the
 * button's DataContext or the switch-follows-event-tally flag.
 */
using PRIRORA.ViewModel.Events;
using System.Windows;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.SourceSettings
{
	public partial class PathControlEventSourceSettingsView : EventSettingsView
	{
		public PathControlEventSourceSettingsView()
		{
			InitializeComponent();
		}

		private void ActionButton_OnClick(object sender, RoutedEventArgs e)
		{
			PathControlEventSourceSettings levelEvent = DataContext as PathControlEventSourceSettings;
			if (levelEvent != null)
			{
				PriroraButton priroraButton = sender as PriroraButton;
				if (priroraButton != null)
				{
					levelEvent.SendNewSettingsFromNewAction((NetworkTypes.Events.UserKeyAction) priroraButton.DataContext);
				}
			}
		}

		private void SwitchFollowsEventTally_OnClick(object sender, RoutedEventArgs e)
		{
			PathControlEventSourceSettings levelEvent = DataContext as PathControlEventSourceSettings;
			if (levelEvent != null)
			{
				PriroraButton priroraButton = sender as PriroraButton;
				if (priroraButton != null)
				{
					// Sends the inverse of the button's Checked state, so a checked button asks
					// for false.
					levelEvent.SendNewSettingsAfterSwitchFollowsEventTallyChanged(!priroraButton.Checked);
				}
			}
		}
	}
}
