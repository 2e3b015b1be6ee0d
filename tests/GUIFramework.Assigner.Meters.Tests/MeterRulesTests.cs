using System.Reflection;
using PRIRORA.DisplayUtils;
using PRIRORA.GUIFramework.Assigner.Meters;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace GUIFramework.Assigner.Meters.Tests
{
    internal sealed class OverloadLamp : IHandlesMeterOverloadUpdates
    {
        public bool? Lit;
        public void UpdateOverloadState(bool overloadState) => Lit = overloadState;
    }

    /// <summary>
    /// The meters' value rules: dB to bar height, peak hold, overload, colour break points. The bar and peak-hold
    /// renderer interfaces name WPF brushes, which Mono has not, so the heights the updater last handed on are read
    /// from the updater itself.
    /// </summary>
    public class MeterRulesTests
    {
        // The slot registry is process-wide: each domain is registered once.
        private static readonly MeterValuesCache Decibels = PRIRORA.MeterSlotsLib.MeterSlots.RegisterMetering(
            new MeteringProfile(MeterDomain.Core, 4, 8, 1) { SignalFormat = SignalFormat.Logarithmic });

        /// <summary>A bar on a slot holding the given level and held peak; its first refresh shows them at once.</summary>
        private static SignalMeterBarUpdater SignalBar(int slot, double levelDb, double peakDb, bool overload = false,
            IHandlesMeterOverloadUpdates lamp = null)
        {
            Decibels.UpdateFullMeter(0, slot, levelDb, peakDb, overload);
            var bar = new MeterFormatConverter.SingleMeterBarInfo();
            bar.MeterEntries.Add(new MeterEntry(MeterDomain.Core, 0, slot));
            var updater = new SignalMeterBarUpdater(MeterDisplayType.SignalSmall);
            updater.SetOverloadUpdateHandler(lamp);
            updater.SetMaxSignalDisplayHeight(100);
            updater.SetMeterBarInfo(bar);
            updater.RefreshAndUpdate();
            return updater;
        }

        private static double Shown(SignalMeterBarUpdater updater, string field) =>
            (double)typeof(SignalMeterBarUpdater).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(updater);

        [Fact]
        public void DecibelsBecomeWholePixelBarHeights()
        {
            // -9 dB is 4.5/7 of the SignalSmall scale: 64.3 px of 100, rounded up.
            Assert.Equal(65, Shown(SignalBar(0, -9, -9), "lastDisplayLevel"));
            // Full scale stops one pixel short of the top; below the scale the bar is empty.
            Assert.Equal(99, Shown(SignalBar(1, 3, 3), "lastDisplayLevel"));
            Assert.Equal(0, Shown(SignalBar(2, -80, -80), "lastDisplayLevel"));
        }

        [Fact]
        public void PeakHoldFollowsThePeakAndNeverVanishes()
        {
            // The held peak (-6 dB, 5/7 of the scale) stands above the level: 71.4 px of 100, rounded up.
            var updater = SignalBar(3, -24, -6);
            Assert.Equal(29, Shown(updater, "lastDisplayLevel"));
            Assert.Equal(72, Shown(updater, "lastPeakDisplayLevel"));
            // In silence the peak line keeps one pixel.
            Assert.Equal(1, Shown(SignalBar(4, -80, -80), "lastPeakDisplayLevel"));
        }

        [Fact]
        public void OverloadLampFollowsTheSlotUnlessHidden()
        {
            var lamp = new OverloadLamp();
            var updater = SignalBar(5, 0, 0, true, lamp);
            Assert.True(lamp.Lit);

            updater.SetDisplayOverload(false);
            updater.RefreshAndUpdate();
            Assert.False(lamp.Lit);
        }

        [Fact]
        public void ColourBreakPointsSitOnTheMetersScale()
        {
            // Without console settings the break points are -9 dB (warning) and -18 dB (caution), measured from the
            // top: on SignalSmall they are 4.5/7 and 3/7 of the way up a 140 px bar.
            var heights = MeterBreakPointDisplayValues.GetBreakPointHeights(140, MeterDisplayType.SignalSmall);
            Assert.Equal(50, heights.WarningBpHeight, 9);
            Assert.Equal(80, heights.CautionBpHeight, 9);
            Assert.False(heights.WarningBpDisabled || heights.CautionBpDisabled);

            // On the loudness scale (17 labels, -45 to +9) the same points are labels 10 and 7.
            var loudness = MeterBreakPointDisplayValues.GetSectionBreakPoints(MeterDisplayType.LoudnessPlus9);
            Assert.Equal(10.0 / 16, loudness.WarningPoint, 9);
            Assert.Equal(7.0 / 16, loudness.CautionPoint, 9);
        }

        [Fact]
        public void TextAndNeedleMetersCombineSlotsAsTheyAsk()
        {
            // A bar over three slots: 0.01, 1 and no reading.
            Decibels.SetMeterValue(1, 0, 0.01);
            Decibels.SetMeterValue(1, 1, 1);
            Decibels.SetMeterValue(1, 2, double.NaN);
            var bar = new MeterFormatConverter.SingleMeterBarInfo();
            for (var slot = 0; slot < 3; slot++)
                bar.MeterEntries.Add(new MeterEntry(MeterDomain.Core, 1, slot));

            // The needles' power readings in dB, the first input with a reading (the BBC PPM's rule).
            var needle = new MeteredValue { MeterInfo = bar, NullValue = -45,
                ConversionMethod = MeteredValue.SlotValueConversionMethod.ConvertDb10,
                CombinationMethod = MeteredValue.MultiSlotCombinationMethod.FirstOfVisibleInputs };
            needle.Refresh();
            Assert.Equal(-20, needle.Value, 9);

            // The text meters' average: a slot without a reading counts as the null value.
            var text = new MeteredValue { MeterInfo = bar, NullValue = -140,
                ConversionMethod = MeteredValue.SlotValueConversionMethod.Max,
                CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Average };
            text.Refresh();
            Assert.Equal((0.01 + 1 - 140) / 3, text.Value, 9);
        }
    }
}
