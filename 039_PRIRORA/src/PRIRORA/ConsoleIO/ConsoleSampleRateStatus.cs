/*
 * A process-wide lazy singleton that keeps the inherited SampleRate in step with the system
 * settings' current sample rate. It reads the rate once when first used and again on each change.
 */
using System;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.ConsoleIO
{
	public class ConsoleSampleRateStatus : SampleRateStatus
	{
		private static readonly Lazy<ConsoleSampleRateStatus> instance = new Lazy<ConsoleSampleRateStatus>(() => new ConsoleSampleRateStatus());

		private ConsoleSampleRateStatus()
		{
			// The handler is subscribed before the first read, so a change arriving in between is
			// still picked up.
			SampleRateSetting.ValueChanged += OnSampleRateChanged;
			UpdateSampleRate();
		}

		private static SampleRateSettingViewer SampleRateSetting
		{
			get { return SystemSettingsViewer.TheSettingsViewer.CurrentSampleRate; }
		}

		public static ConsoleSampleRateStatus Instance
		{
			get { return instance.Value; }
		}

		private void OnSampleRateChanged(object sender, EventArgs e)
		{
			UpdateSampleRate();
		}

		private void UpdateSampleRate()
		{
			SampleRate = SampleRateSetting.GetValue();
		}
	}
}
