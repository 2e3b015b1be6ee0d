/*
 * Builds one ChannelSwitchInput for each number in a slot; the driver sets Count to half its AES
 * input count.
 */
using PRIRORA.SB_16_12.Driver;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace SB_16_12.Driver
{
	internal sealed class ChannelSwitchInputIOBuilder : SourceDeviceIOBuilder<ChannelSwitchInput>
	{
		public ChannelSwitchInputIOBuilder()
		{
		}

		protected override ChannelSwitchInput BuildOne(Slot slot, int number)
		{
			return new ChannelSwitchInput(slot, number);
		}
	}
}
