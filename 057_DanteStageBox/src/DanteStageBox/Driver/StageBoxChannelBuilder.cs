/*
 * Supplies channel drivers for a Stagebox slot through the base builder's two hooks: one returns
 * uncompensated input channels and the other analogue output channels. The inherited InputCount
 * and OutputCount set their sizes.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteStageBox.Driver
{
	
	 sealed class StageBoxChannelBuilder : AudioDeviceIOBuilder<UncompensatedInputChannelDriver, AnalogueOutputChannelDriver>
	 {
	 	protected override System.Collections.Generic.IEnumerable<UncompensatedInputChannelDriver> BuildInputChannels(Slot slot)
		{
			return UncompensatedInputChannelDriver.UnregisterBitmapAndDeleteImage(slot, 1, InputCount);
		}

		protected override System.Collections.Generic.IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
		{
			return AnalogueOutputChannelDriver.UnregisterBitmapAndDeleteImage(slot, OutputCount);
		}

	}
}
