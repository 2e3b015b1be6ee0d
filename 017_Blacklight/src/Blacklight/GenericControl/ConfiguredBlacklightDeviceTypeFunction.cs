/*
 * Output-only function that shows a primary port's configured device type as a signed 32-bit
 * integer. It refreshes whenever the driver raises ConfiguredDeviceTypeChanged. A value is sent
 * only when a type is set and is not Undetected, and the output is then marked Good. Otherwise the
 * output is marked Invalid and no value is sent.
 */
using System;
using PRIRORA.Blacklight;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal class ConfiguredBlacklightDeviceTypeFunction : OutputOnlyAssignerFunction
	{
		private readonly PrimaryBlacklightPortDriver blacklightPortDriver;

		public ConfiguredBlacklightDeviceTypeFunction(FunctionId functionId, PrimaryBlacklightPortDriver blacklightPortDriver)
			: base(functionId, DisplayAs.S32, null)
		{
			PriroraAssert.Assert(functionId != null, "functionId != null");
			PriroraAssert.Assert(blacklightPortDriver != null, "blacklightPortDriver != null");
			this.blacklightPortDriver = blacklightPortDriver;
			this.blacklightPortDriver.ConfiguredDeviceTypeChanged += OnConfiguredDeviceTypeChanged;
			// Run once here so the output state is right before the first change event arrives.
			UpdateValue();
		}

		private void OnConfiguredDeviceTypeChanged(object sender, EventArgs e) => UpdateValue();

		private void UpdateValue()
		{
			var configureDeviceType = blacklightPortDriver.ConfiguredDeviceType;
			if (configureDeviceType.HasValue)
			{
				var type = configureDeviceType.Value;
				if (type != BlacklightDeviceType.Undetected)
				{
					SetOutputValidity(OutputValidity.Good, true);
					// The enum is sent as its integer value.
					SendToDisplays(new IntValueEventArgs((int) configureDeviceType.Value));
					return;
				}
			}

			// Reached both when no type is configured (null) and when the type is Undetected.
			SetOutputValidity(OutputValidity.Invalid, true);
		}
	}
}
