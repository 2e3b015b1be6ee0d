using System.Globalization;
using System.Windows;
using PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.Monitor;
using Xunit;

namespace ChannelView.Controls.Broadcast.Tests
{
    public class LegendSplittingConverterTests
    {
        private static readonly LegendSplittingConverter Converter = new LegendSplittingConverter();

        [Fact]
        public void Convert_PutsEachWordOfAnExternalMonitorLegendOnItsOwnLine_AndLeavesNonStringsUnset()
        {
            Assert.Equal("Ext\n1\nMix", Converter.Convert("Ext 1 Mix", typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("A\n\nB", Converter.Convert("A  B", typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Same(DependencyProperty.UnsetValue, Converter.Convert(null, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Same(DependencyProperty.UnsetValue, Converter.Convert(5, typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
