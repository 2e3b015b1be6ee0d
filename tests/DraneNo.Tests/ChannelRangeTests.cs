using System.Linq;
using Xunit;

namespace PRIRORA.DraneNo.Tests
{
    public class ChannelRangeTests
    {
        // A driver picks its channels by count from an offset; no count takes the rest, and an
        // offset past the end takes none.
        [Fact]
        public void RangeSelectsCountFromOffsetOrAllTheRest()
        {
            var channels = Enumerable.Range(0, 10).ToArray();
            Assert.Equal(new[] { 2, 3, 4, 5 }, new RangeSpecifier(4, 2).SelectRange(channels));
            Assert.Equal(channels, RangeSpecifier.All.SelectRange(channels));
            Assert.Empty(new RangeSpecifier(4, 12).SelectRange(channels));

            var ranges = new DanteChannelRanges(new RangeSpecifier(8, 8), new RangeSpecifier(0));
            Assert.Equal(new[] { 8, 9 }, ranges.TxChannels.SelectRange(channels));
            Assert.Empty(ranges.RxChannels.SelectRange(channels));
        }
    }
}
