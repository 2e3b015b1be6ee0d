/*
 * Narrows an ordered sequence of channels by a dual domain channels configuration. One method
 * keeps the configured range; the other keeps the channels before that range, or those after it
 * when the range starts at zero.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
    public static class DualDomainChannelsConfigurationExtensions
    {
        public static IEnumerable<T> SelectDualDomainRoutingChannels<T>(this IEnumerable<T> enumerable,
            ISpecifiesDualDomainChannelsConfiguration dualDomainChannelsConfiguration)
        {
            PriroraAssert.Assert(enumerable != null, "enumerable != null");
            PriroraAssert.Assert(dualDomainChannelsConfiguration != null, "dualDomainChannelsConfiguration != null");
            // The offset counts skipped items by position, not a slot number. Offset 8 and count
            // 16 keep the 9th to 24th items, and a shorter sequence just yields fewer.
            return enumerable.Skip((int)dualDomainChannelsConfiguration.StartingChannelOffset)
                .Take((int)dualDomainChannelsConfiguration.ChannelCount);
        }

        public static IEnumerable<T> SelectVirtualTieLinesChannels<T>(this IEnumerable<T> enumerable, ISpecifiesDualDomainChannelsConfiguration dualDomainChannelsConfiguration)
        {
            PriroraAssert.Assert(enumerable != null, "enumerable != null");
            PriroraAssert.Assert(dualDomainChannelsConfiguration != null, "dualDomainChannelsConfiguration != null");

            // With a positive offset only the items before the range are kept, so offset 8 keeps
            // the first 8. With offset 0, everything after the first ChannelCount items is kept.
            if (dualDomainChannelsConfiguration.StartingChannelOffset > 0)
            {
                return enumerable.Take((int)dualDomainChannelsConfiguration.StartingChannelOffset);
            }
            return enumerable.Skip((int)dualDomainChannelsConfiguration.ChannelCount);
        }
    }

}
