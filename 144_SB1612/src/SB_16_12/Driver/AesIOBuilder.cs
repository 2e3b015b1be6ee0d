/*
 * Builds the AES channel drivers for a slot: digital input and output channel drivers, created by
 * CreateChannels from the slot, the constant 1 and the base InputCount or OutputCount.
 */
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace SB_16_12.Driver
{
	internal sealed class AesIOBuilder : AudioDeviceIOBuilder<DigitalInputChannelDriver, DigitalOutputChannelDriver>
	{
		public AesIOBuilder()
		{
		}

		protected override IEnumerable<DigitalInputChannelDriver> BuildInputChannels(Slot slot)
		{
			return DigitalInputChannelDriver.CreateChannels(slot, 1, base.InputCount);
		}

		protected override IEnumerable<DigitalOutputChannelDriver> BuildOutputChannels(Slot slot)
		{
			return DigitalOutputChannelDriver.CreateChannels(slot, 1, base.OutputCount);
		}
	}
}
