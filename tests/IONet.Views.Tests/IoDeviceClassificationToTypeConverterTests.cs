using System.Globalization;
using System.Windows;
using PRIRORA.IONet.Views.Utils;
using Xunit;

namespace IONet.Views.Tests
{
    public class IoDeviceClassificationToTypeConverterTests
    {
        private static object Convert(object value) =>
            IoDeviceClassificationToTypeConverter.Instance.Convert(value, typeof(string), null, CultureInfo.InvariantCulture);

        [Fact]
        public void Convert_ShowsTheProductTypeOfAClassification_CompensatedAndPlainApart()
        {
            Assert.Equal("Net I/O SB 16.12 (Comp)", Convert("SB 16.12 B"));
            Assert.Equal("Net I/O SB 16.12", Convert("SB 16.12"));
            Assert.Equal("Net I/O SB 8.8 (Comp)", Convert("8 I/O Dante Stage Box (Compensated)"));
            Assert.Equal("Dante HC", Convert("DanteHC"));
        }

        [Fact]
        public void Convert_PassesUnknownAndNullThrough_AndRefusesNonStrings()
        {
            // Keys match case-sensitively: another casing is unknown and shown unchanged.
            Assert.Equal("sb 16.12", Convert("sb 16.12"));
            Assert.Null(Convert(null));
            Assert.Same(DependencyProperty.UnsetValue, Convert(42));
        }
    }
}
