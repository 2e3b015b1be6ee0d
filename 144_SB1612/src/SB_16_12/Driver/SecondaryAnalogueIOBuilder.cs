/*
 * Builds the secondary analogue channels for a slot: plain analogue input drivers, not the
 * compensated ones of PrimaryAnalogueIOBuilder, and the same analogue output drivers, each built
 * from 1 and the base counts.
 */
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace SB_16_12.Driver
{
	internal sealed class SecondaryAnalogueIOBuilder : AudioDeviceIOBuilder<AnalogueInputChannelDriver, AnalogueOutputChannelDriver>
	{
		public SecondaryAnalogueIOBuilder()
		{
		}

		protected override IEnumerable<AnalogueInputChannelDriver> BuildInputChannels(Slot slot)
		{
			return AnalogueInputChannelDriver.BuildFrom(slot, 1, base.InputCount);
		}

		protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
		{
			return AnalogueOutputChannelDriver.BuildFrom(slot, 1, base.OutputCount);
		}
	}
}
