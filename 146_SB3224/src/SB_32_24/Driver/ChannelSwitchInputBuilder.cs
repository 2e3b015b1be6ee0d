/*
 * Creates one ChannelSwitchInput per number for a slot; the base driver sets Count from the
 * attribute's ChannelSwitchCount.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace SB_32_24.Driver
{
    internal sealed class ChannelSwitchInputBuilder : SourceDeviceIOBuilder<ChannelSwitchInput>
    {
        public ChannelSwitchInputBuilder()
        {
        }

        protected override ChannelSwitchInput BuildOne(Slot slot, int number)
        {
            return new ChannelSwitchInput(slot, number);
        }
    }
}
