using System.Globalization;
using PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow;
using Xunit;

namespace ChannelView.Controls.Broadcast.Tests
{
    public class DecimalToInfinityConverterTests
    {
        private static readonly DecimalToInfinityConverter Converter = new DecimalToInfinityConverter();

        // The details window shows a double above 1e11 (a ratio without limit) as "Infinity"; 1e11 itself, smaller
        // doubles and other values pass as given, and nothing is turned back.
        [Fact]
        public void Convert_ShowsDoublesAbove1e11AsInfinity_AndPassesTheRestThrough()
        {
            Assert.Equal("Infinity", Converter.Convert(1e12, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(100000000000.0, Converter.Convert(100000000000.0, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(4.5, Converter.Convert(4.5, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(200000000000m, Converter.Convert(200000000000m, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("Infinity", Converter.ConvertBack("Infinity", typeof(double), null, CultureInfo.InvariantCulture));
        }
    }
}
