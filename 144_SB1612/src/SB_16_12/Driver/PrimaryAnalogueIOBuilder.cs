/*
 * Builds the primary analogue channels for a slot: compensated input channel drivers and analogue
 * output channel drivers, each built from the slot, the constant 1 and the base input or output
 * count.
 */
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace SB_16_12.Driver
{
	internal sealed class PrimaryAnalogueIOBuilder : AudioDeviceIOBuilder<CompensatedInputChannelDriver, AnalogueOutputChannelDriver>
	{
		public PrimaryAnalogueIOBuilder()
		{
		}

		protected override IEnumerable<CompensatedInputChannelDriver> BuildInputChannels(Slot slot)
		{
			return CompensatedInputChannelDriver.BuildFrom(slot, 1, base.InputCount);
		}

		protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
		{
			return AnalogueOutputChannelDriver.BuildFrom(slot, 1, base.OutputCount);
		}
	}
}
