/*
 * Describes one direction's dual-domain channels as a count and a starting offset.
 */
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
    public interface ISpecifiesDualDomainChannelsConfiguration
    {
        ushort ChannelCount { get; }

        ushort StartingChannelOffset { get; }
    }
}
