using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.SegmentedDisplay;
using PRIRORA.NetworkTypes;
using Xunit;

namespace DeviceManagement.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>An RGB LED whose tile is this test: it keeps what would go down the wire.</summary>
    internal sealed class WireRgbLed : RgbLed
    {
        public Rgb MainRgb;
        public byte? LedValue;

        public WireRgbLed(int num) : base(null, num) { }

        protected override void SendMainRgbToTile(Rgb rgbColour) => MainRgb = rgbColour;
        protected override void SendAltRgbToTile(Rgb rgbColour) { }
        protected override void SendLedValueToTile(byte ledValue) => LedValue = ledValue;

        public string Rgb => MainRgb == null ? null : $"{MainRgb.Red},{MainRgb.Green},{MainRgb.Blue}";
    }

    public class DeviceManagementTests
    {
        static DeviceManagementTests() => GC.KeepAlive(TestAssigner.Instance);

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(10);
            Assert.True(done());
        }

        static List<WireRgbLed> Leds(int count) => Enumerable.Range(0, count).Select(i => new WireRgbLed(i)).ToList();

        static string Lit(IEnumerable<WireRgbLed> leds) => string.Concat(leds.Select(l => l.LedValue ?? 0));

        [Fact]
        public void A_tile_display_shows_a_value_as_text_formatted_against_the_latest_prepare()
        {
            using (var text = new ValueDisplayTextFunction("DisplayText", AssignerRegularity.Global, 0, 0, null))
            {
                IDisplayer display = new TileBitmapValueLegendDisplayer(text, null);

                // A value before any prepare cannot be formatted and is dropped.
                display.RequestDisplayValue(new IntValueEventArgs(7), true, null);
                Thread.Sleep(100);
                Assert.Equal("", ((TextValueEventArgs)text.LastDisplayedValue).TxtValue);

                display.RequestPrepare(new PrepareEventArgs { DisplayAs = DisplayAs.SimpleInt, InputValid = InputValidity.Valid, OutputValid = OutputValidity.Valid });
                display.RequestDisplayValue(new IntValueEventArgs(42), true, null);
                WaitFor(() => ((TextValueEventArgs)text.LastDisplayedValue).TxtValue == "42");
            }
        }

        [Fact]
        public void A_meter_bargraph_lights_the_segments_up_to_its_level_in_red()
        {
            var leds = Leds(4);
            var meter = new SegmentedMeterRgbLed(new[] { -40.0, -20.0, -10.0, 0.0 }, leds.Cast<RgbLed>().ToList());

            meter.SendLevel(-15);
            Assert.Equal("1100", Lit(leds));
            Assert.All(leds, l => Assert.Equal("15,0,0", l.Rgb));

            // A level that equals a segment's level lights that segment too.
            meter.SendLevel(-10);
            Assert.Equal("1110", Lit(leds));

            // The peak lights its own segment and an overload the top one.
            meter.SendLevel(-35, -5, true);
            Assert.Equal("1011", Lit(leds));
        }

        [Fact]
        public void Colour_breaks_paint_the_segments_from_their_level_upward()
        {
            var leds = Leds(4);
            var meter = new SegmentedMeterRgbLed(new[] { -40.0, -20.0, -10.0, 0.0 }, leds.Cast<RgbLed>().ToList());
            meter.SetColourBreaks(new List<Tuple<double, LedColourType>> { Tuple.Create(-10.0, LedColourType.Green) });

            meter.SendLevel(0);
            Assert.Equal(new[] { "15,0,0", "15,0,0", "0,15,0", "0,15,0" }, leds.Select(l => l.Rgb));
        }

        [Fact]
        public void A_segmented_display_shows_numbers_and_in_test_mode_a_bar()
        {
            var segments = Leds(16);
            SegmentedDigit Digit(int first) => new SegmentedDigit(segments[first], segments[first + 1], segments[first + 2], segments[first + 3],
                segments[first + 4], segments[first + 5], segments[first + 6], segments[first + 7]);
            var display = new SegmentedDisplay(new[] { Digit(0), Digit(8) });
            display.RequestPrepare(new RealPrepareEventArgs { TravelMin = 0, TravelMax = 1, ScaledMin = 0, ScaledMax = 1, InputValid = InputValidity.Valid, OutputValid = OutputValidity.Valid });

            // Segments in the order top, right top, right bottom, bottom, left bottom, left top, middle, point.
            display.RequestDisplayValue(new IntValueEventArgs(7));
            Assert.Equal("11111100" + "11100000", Lit(segments));

            // 1.5 keeps every digit: "1." then "5".
            display.RequestDisplayValue(new RealValueEventArgs(1.5));
            Assert.Equal("01100001" + "10110110", Lit(segments));

            // Out of range: one dash per digit.
            display.RequestDisplayValue(new IntValueEventArgs(100));
            Assert.Equal("00000010" + "00000010", Lit(segments));

            display.SetTestMode(true);
            display.RequestDisplayValue(new RealValueEventArgs(0.625));
            Assert.Equal("11111111" + "11000000", Lit(segments));
        }

        [Fact]
        public void An_led_follows_its_function_only_while_the_function_is_valid()
        {
            var led = new WireRgbLed(0);
            var handler = new LedAssignerOutputHandler(led);

            handler.HandlePrepare(new PrepareEventArgs { InputValid = InputValidity.Valid, OutputValid = OutputValidity.Valid, BaseColour = LedColourType.Red });
            handler.HandleDisplay(LedValueEventArgs.Create(LedStatus.Flash, LedColourType.Green));
            Assert.Equal("0,15,0", led.Rgb);
            Assert.Equal((byte)TileLed.TileLedState.TileLedFlash, led.LedValue);

            // An invalid function leaves the LED off, whatever value it sends.
            handler.HandlePrepare(new PrepareEventArgs { InputValid = InputValidity.Invalid, OutputValid = OutputValidity.Invalid, BaseColour = LedColourType.Red });
            handler.HandleDisplay(LedValueEventArgs.Create(LedStatus.On, LedColourType.Green));
            Assert.Equal((byte)TileLed.TileLedState.TileLedOff, led.LedValue);
        }

        [Fact]
        public void Led_statuses_reach_the_tile_as_its_own_states()
        {
            var led = new WireRgbLed(0) { MainColour = LedColourType.Red };

            led.LedStatus = LedStatus.PulseDisplayStatusOff;
            Assert.Equal((byte)TileLed.TileLedState.TileLedFlash, led.LedValue);

            led.LedStatus = LedStatus.SolidDisplayStatusDim;
            Assert.Equal((byte)TileLed.TileLedState.TileLedOn, led.LedValue);
            Assert.Equal("5,0,0", led.Rgb);

            // No brightness is off, whatever the status.
            led.LedStatus = LedStatus.On;
            led.MainBrightnessPercentage = 0;
            Assert.Equal((byte)TileLed.TileLedState.TileLedOff, led.LedValue);
        }

        [Fact]
        public void A_switch_test_lights_its_led_in_the_whack_a_mole_test_only()
        {
            var test = new TestPushSwitchFunction("TestSwitch", AssignerRegularity.Global, 0, 0);

            // The modes as the test mode function (041) sends them.
            test.TestMode = TileTestModeType.WhackAMole;
            Assert.Equal(LedStatus.On, ((LedValueEventArgs)test.LastDisplayedValue).LedStatus);

            test.TestMode = TileTestModeType.Test;
            Assert.Equal(LedStatus.Off, ((LedValueEventArgs)test.LastDisplayedValue).LedStatus);
        }
    }
}
