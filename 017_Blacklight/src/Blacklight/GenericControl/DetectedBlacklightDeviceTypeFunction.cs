/*
 * Output-only function that publishes a primary port's detected device type to displays as a
 * signed 32-bit integer. It sends the value once on construction and again each time the driver
 * raises DetectedDeviceTypeChanged. Unlike the configured-type function, it leaves output validity
 * untouched and forwards every value it reads.
 */
using System;
using PRIRORA.Blacklight;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal class DetectedBlacklightDeviceTypeFunction : OutputOnlyAssignerFunction
	{
		private readonly PrimaryBlacklightPortDriver blacklightPortDriver;

		public DetectedBlacklightDeviceTypeFunction(FunctionId functionId, PrimaryBlacklightPortDriver blacklightPortDriver)
			: base(functionId, DisplayAs.S32, null)
		{
			PriroraAssert.Assert(functionId != null, "functionId != null");
			PriroraAssert.Assert(blacklightPortDriver != null, "blacklightPortDriver != null");
			this.blacklightPortDriver = blacklightPortDriver;
			this.blacklightPortDriver.DetectedDeviceTypeChanged += OnDetectedDeviceTypeChanged;
			// Sends the current value at once, since the event only reports later changes.
			UpdateValue();
		}

		private void OnDetectedDeviceTypeChanged(object sender, EventArgs e)
		{
			UpdateValue();
		}

		private void UpdateValue()
		{
			SendToDisplays(new IntValueEventArgs((int) blacklightPortDriver.DetectedDeviceType));
		}
	}
}
