/*
 * Forwards the trigger time panel's Apply, Arm, One Shot and Clear Time clicks to the
 * TriggerTimeViewModel in DataContext. Each handler ignores clicks when DataContext is another
 * type. Capture reads the view model's Timecode.TimecodeValue and copies its hours, minutes,
 * seconds and frames into the four matching editable fields.
 */
using System.Windows;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UIFramework;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails
{
	/// <summary>
	///     Interaction logic for TriggerTimeView.xaml
	/// </summary>
	public partial class TriggerTimeView
	{
		public TriggerTimeView()
		{
			InitializeComponent();
		}

		private void ApplyButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (DataContext is TriggerTimeViewModel)
			{
				((TriggerTimeViewModel) DataContext).Apply();
			}
		}

		private void ArmButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (DataContext is TriggerTimeViewModel)
			{
				((TriggerTimeViewModel) DataContext).ToggleArm();
			}
		}

		private void OneShotButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (DataContext is TriggerTimeViewModel)
			{
				((TriggerTimeViewModel) DataContext).ToggleOneShot();
			}
		}

        private void ClearTimeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is TriggerTimeViewModel)
            {
                ((TriggerTimeViewModel) DataContext).ClearTime();
            }
        }

        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is TriggerTimeViewModel)
            {
                // A null TimecodeValue leaves all four fields unchanged.
                var time = ((TriggerTimeViewModel) DataContext).Timecode.TimecodeValue;
                // For a timecode of 01:02:03:04, the fields become Hours 1, Minutes 2, Seconds 3
                // and Frames 4. Capture only writes these fields and does not call Apply, which
                // stays a separate button.
                if (time != null)
                {
                    //Update controls
                    ((TriggerTimeViewModel) DataContext).Hours.Value = time.Hours;
                    ((TriggerTimeViewModel) DataContext).Minutes.Value = time.Minutes;
                    ((TriggerTimeViewModel) DataContext).Seconds.Value = time.Seconds;
                    ((TriggerTimeViewModel) DataContext).Frames.Value = time.Frames;
                }
            }
        }
    }
}
