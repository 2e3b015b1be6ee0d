/*
 * Applies one gain conditioning provider to many mic gain owners. Each owner gets the provider's
 * auto-pad switch, then each of its gain adjustment handlers gets that switch together with the
 * operating level.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBox.Driver
{
	internal static class MicGainOwnerExtensions
	{
		public static void ConfigureGainRanges(this IEnumerable<IMicGainOwner> micGainOwners, IProvidesAnalogueGainConditioning analogueGainConditioningProvider)
		{
			PriroraAssert.Assert(analogueGainConditioningProvider != null, "analogueGainConditioningProvider != null");
			PriroraAssert.Assert(micGainOwners != null, "micGainOwners != null");
			foreach (var micGainOwner in micGainOwners)
			{
				micGainOwner.ConfigureAutoPad(analogueGainConditioningProvider.AutoPadEnable);
				foreach (var gainAdjustmentHandler in micGainOwner.GainAdjustmentHandlers)
				{
					// OperatingLevel is read once per handler, so a provider whose getter throws
					// fails at the first handler it reaches.
					gainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(analogueGainConditioningProvider.AutoPadEnable, analogueGainConditioningProvider.OperatingLevel);
				}
			}
		}
	}
}
