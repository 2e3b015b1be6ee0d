/*
 * Base for gain conditioning providers that supply only an auto-pad switch; reading OperatingLevel
 * through the interface throws NotSupportedException.
 */
using System;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DanteStageBox.Driver
{
	internal abstract class AutoPadGainConditioningProvider : IProvidesAnalogueGainConditioning
	{
		protected AutoPadGainConditioningProvider()
		{
		}

		public abstract SwitchDeviceParameter AutoPadEnable { get; }

		IntDeviceParameter IProvidesAnalogueGainConditioning.OperatingLevel
		{
			get { throw new NotSupportedException(); }
		}
	}
}
