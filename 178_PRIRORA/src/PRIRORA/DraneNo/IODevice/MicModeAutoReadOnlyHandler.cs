using PRIRORA.WelveZo;
using PRIRORA.IONet;
using PRIRORA.DraneNo.IODevice.Control;

using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{
	/// <remarks>
	/// IDP 148331, 148332:
	/// Per SCR, verify that parameters marked as mic-mode-only behave correctly when the
	/// input-mode value is programmatically changed to a value other than mic.
	/// NOTE: While general-purpose handlers are provided in <see cref="PRIRORA.IODevice"/>, this 
	/// handler is specific to a device category.
	/// </remarks>
	public sealed class MicModeAutoReadOnlyHandler : HardwareObject
	{
		private readonly PRIRORA.IODevice.Parameter.EnumDeviceParameter<AnalogueInputMode> inputModeParameter;

		private readonly DeviceParameter[] micModeOnlyParameters;

		public MicModeAutoReadOnlyHandler(
			PRIRORA.IODevice.Parameter.EnumDeviceParameter<AnalogueInputMode> inputModeParameter,
			DeviceParameter[] micModeOnlyParameters)
		{
			PriroraAssert.Assert(inputModeParameter != null);

			this.inputModeParameter = inputModeParameter;
			this.micModeOnlyParameters = micModeOnlyParameters;

			// With no mic-only parameters there is nothing to update, so no handler is subscribed.
			if (this.micModeOnlyParameters.Length == 0)
			{
				return;
			}

			this.inputModeParameter.PreviewValueUpdated += HandleInputModePreviewValueUpdated;
		}

		private void UpdateReadOnlyStates(AnalogueInputMode inputMode)
		{
			// NOTE: Only AnalogueInputMode.mic == 0.
			bool enabled = (uint) inputMode != 0;

			foreach (DeviceParameter param in micModeOnlyParameters)
			{
				// The input-mode parameter is the read-only reason, which keeps this separate from
				// other reasons.
				param.UpdateReadOnly(this.inputModeParameter, enabled, true);
			}
		}

		private void HandleInputModePreviewValueUpdated(object sender, ParameterValueEventArgs<AnalogueInputMode> e)
		{
			// Reacts to the preview value, so the read-only state changes before the mode change
			// is committed.
			UpdateReadOnlyStates(e.Value);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Unsubscribing is harmless even if the constructor returned early without
					// subscribing.
					inputModeParameter.PreviewValueUpdated -= HandleInputModePreviewValueUpdated;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
