using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.RalneRen.Platform.DisplayStrings
{
	/// <summary>
	/// Keeps the delay unit conversions of the display strings (samples to time, frames and distance) on the
	/// console's sample rate, video frame rate and speed of sound.
	/// </summary>
	public static class DisplayAsDelayUnitConverterHelper
	{
		/// <summary>
		/// Runs after the SystemSettingsViewer has been created: hands its current values to the converter and
		/// each later change as it arrives.
		/// </summary>
		public static void RegisterWithSettingsViewerAndHelper()
		{
			SystemSettingsViewer viewer = SystemSettingsViewer.TheSettingsViewer;

			viewer.CurrentSampleRate.ValueChanged += (sender, e) => UpdateSampleRate(viewer);
			viewer.CurrentVideoFrameRate.ValueChanged += (sender, e) => UpdateFrameRate(viewer);
			viewer.SpeedOfSound.ValueChanged += (sender, e) => UpdateSpeedOfSound(viewer);

			UpdateSampleRate(viewer);
			UpdateFrameRate(viewer);
			UpdateSpeedOfSound(viewer);
		}

		private static void UpdateSampleRate(SystemSettingsViewer viewer)
		{
			DisplayAsUnitsConverterExtensions.SetSampleRate(viewer.CurrentSampleRate.GetValue());
		}

		private static void UpdateFrameRate(SystemSettingsViewer viewer)
		{
			DisplayAsUnitsConverterExtensions.SetFrameRate(viewer.CurrentVideoFrameRate.GetFrameRate());
		}

		private static void UpdateSpeedOfSound(SystemSettingsViewer viewer)
		{
			DisplayAsUnitsConverterExtensions.SetSpeedOfSound(viewer.SpeedOfSound.GetRealValue());
		}
	}
}
