using System.Globalization;
using System.Threading;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using Xunit;

namespace DisplayUtils.Tests
{
    /// <summary>Value display strings and parsing them back.</summary>
    public class DisplayStringTests
    {
        public DisplayStringTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        private static RealPrepareEventArgs Prepare(DisplayAs displayAs, double min, double max)
        {
            return new RealPrepareEventArgs { DisplayAs = displayAs, DisplayUnits = DisplayUnits.Plain, TravelMin = min, TravelMax = max, ScaledMin = min, ScaledMax = max };
        }

        private static string Show(DisplayAs displayAs, double value, double min, double max, int? maxChars = null)
        {
            var text = new RealValueEventArgs(value).RealDisplayString(Prepare(displayAs, min, max), maxChars);
            return text.Value + (text.UnitsSuffix ?? "");
        }

        [Fact]
        public void RealValuesShowInTheirDisplayForm()
        {
            Assert.Equal("L25/75R", Show(DisplayAs.Position_1_1_PanKnob, 0.5, -1, 1));
            Assert.Equal("75R", Show(DisplayAs.Position_1_1_PanKnob, 0.5, -1, 1, 5));
            Assert.Equal("L><R", Show(DisplayAs.Position_1_1_PanKnob, 0, -1, 1, 5));
            Assert.Equal("Off", Show(DisplayAs.DecibelsMax3, -90, -100, 10));
            Assert.Equal("-3.00dB", Show(DisplayAs.DecibelsMax3, -3, -100, 10));
            Assert.Equal("70:30", Show(DisplayAs.Picture, 30, 0, 100));
            Assert.Equal("None", Show(DisplayAs.Samples, 1, 0, 100));
        }

        [Fact]
        public void DisplayStringsParseBackToTheValue()
        {
            Assert.True(ValueDisplayStringParser.ParseString("L25/75R", Prepare(DisplayAs.Position_1_1_PanKnob, -1, 1), out var pan));
            Assert.Equal(0.5, ((RealValueEventArgs)pan).RealValue, 6);

            Assert.True(ValueDisplayStringParser.ParseString("70:30", Prepare(DisplayAs.Picture, 0, 100), out var ratio));
            Assert.Equal(30, ((RealValueEventArgs)ratio).RealValue, 6);

            Assert.True(ValueDisplayStringParser.ParseString("2k", Prepare(DisplayAs.FrequencyLog, 20, 20000), out var freq));
            Assert.Equal(2000, ((RealValueEventArgs)freq).RealValue, 6);

            var intPrepare = new IntPrepareEventArgs { TravelMin = 0, TravelMax = 20 };
            Assert.True(ValueDisplayStringParser.ParseString("12dB", intPrepare, out var number));
            Assert.Equal(12, ((IntValueEventArgs)number).IntValue);
        }

        [Fact]
        public void OutOfRangeTextIsClampedAndReportedAsFailed()
        {
            // "Off" maps to -10000, beyond the travel: the limit comes back, but the parse fails.
            Assert.False(ValueDisplayStringParser.ParseString("Off", Prepare(DisplayAs.DecibelsMax3, -100, 10), out var off));
            Assert.Equal(-100, ((RealValueEventArgs)off).RealValue);

            Assert.False(ValueDisplayStringParser.ParseString("abc", Prepare(DisplayAs.DecibelsMax3, -100, 10), out var none));
            Assert.Null(none);

            Assert.False(ValueDisplayStringParser.ParseString("1", new RealPrepareEventArgs { DisplayAs = DisplayAs.BYPASSED_UNKNOWN }, out _));
        }

        [Fact]
        public void TypedNumbersParseAsTypedOrFailWithoutThrowing()
        {
            Assert.False(ValueDisplayStringParser.ParseString("99999999999", new IntPrepareEventArgs { TravelMin = 0, TravelMax = 20 }, out var tooLong));
            Assert.Null(tooLong);

            Assert.True(ValueDisplayStringParser.ParseString("Infinity", Prepare(DisplayAs.DecibelsMax3, double.NegativeInfinity, double.PositiveInfinity), out var infinite));
            Assert.Equal(double.PositiveInfinity, ((RealValueEventArgs)infinite).RealValue);

            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(ValueDisplayStringParser.ParseString("-2,5dB", Prepare(DisplayAs.DecibelsMax3, -100, 10), out var fraction));
                Assert.Equal(-2.5, ((RealValueEventArgs)fraction).RealValue, 6);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }
        }

        [Fact]
        public void DelaySamplesConvertToTimeAtTheSampleRate()
        {
            DisplayAsUnitsConverterExtensions.SetSampleRate(SampleRate.Rate48KHZ);
            try
            {
                Assert.True(DisplayAs.EqCalibratedTime.GetDisplayValue(480, DisplayUnits.Milliseconds, out var ms));
                Assert.Equal(10, ms, 6);
                Assert.True(DisplayAs.EqCalibratedTime.GetFunctionValue(10, DisplayUnits.Milliseconds, out var samples));
                Assert.Equal(480, samples, 6);
            }
            finally
            {
                DisplayAsUnitsConverterExtensions.SetSampleRate(SampleRate.Hz44100);
            }
        }

        [Fact]
        public void AbbreviateDropsSpacesThenSymbolsThenLowercaseThenCuts()
        {
            Assert.Equal("Vox 1", "Vox 1".Abbreviate(5));
            Assert.Equal("Vox-12", "Vox - 12".Abbreviate(6));
            Assert.Equal("Vox12", "Vox - 12".Abbreviate(5));
            Assert.Equal("GuiL", "GuitarLeft".Abbreviate(4));
            Assert.Equal("GL", "GuitarLeft".Abbreviate(2));
            Assert.Equal("A", "ABC".Abbreviate(1));
        }
    }
}
