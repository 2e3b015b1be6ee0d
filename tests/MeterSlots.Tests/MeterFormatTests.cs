using System;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace MeterSlots.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class Knob : EventAssignerControl
    {
        public Knob(string name) : base(name, AssignerRegularity.View, 0, 0) { }
    }

    /// <summary>Meter readings in each signal format, converted to decibels, scale fills and combined values.</summary>
    public class MeterFormatTests
    {
        // The registry is process-wide: each domain is registered once, with its own format.
        private static readonly MeterValuesCache Linear = Register(MeterDomain.Daw, SignalFormat.Linear, false);
        private static readonly MeterValuesCache Logarithmic = Register(MeterDomain.Core, SignalFormat.Logarithmic, true);

        private static MeterValuesCache Register(MeterDomain domain, SignalFormat format, bool latch)
        {
            var profile = new MeteringProfile(domain, 4, 8, 1) { SignalFormat = format, LatchOverloads = latch };
            return PRIRORA.MeterSlotsLib.MeterSlots.RegisterMetering(profile);
        }

        private static MeterFormatConverter.SingleMeterBarInfo Bar(MeterDomain domain, short type, params int[] slots)
        {
            var bar = new MeterFormatConverter.SingleMeterBarInfo();
            foreach (var slot in slots)
                bar.MeterEntries.Add(new MeterEntry(domain, type, slot));
            return bar;
        }

        private static MeteredSignalLevel SignalLevel(MeterFormatConverter.SingleMeterBarInfo bar)
        {
            var level = new MeteredSignalLevel(-100) { MeterInfo = bar };
            level.SetMeterDisplayType(MeterDisplayType.SignalSmall);
            level.Refresh();
            return level;
        }

        [Fact]
        public void LinearAndLogarithmicSlotsReadAsDecibels()
        {
            Linear.SetMeterValue(0, 0, 0.5);
            Linear.SetMeterValue(0, 1, 2.0);
            Logarithmic.SetMeterValue(0, 0, -12);

            // Linear 0.5 is -6 dB; the first refresh jumps straight to the target.
            var half = SignalLevel(Bar(MeterDomain.Daw, 0, 0));
            Assert.Equal(-6.0206, half.SignalLevelDecibels, 3);
            Assert.Equal(-6.0206, half.PeakLevelDecibels, 3);
            Assert.False(half.IsOverloaded);

            // Above full scale: clamped to the scale's top (0 dB), and the slot reports an overload.
            var over = SignalLevel(Bar(MeterDomain.Daw, 0, 0, 1));
            Assert.Equal(0, over.SignalLevelDecibels, 6);
            Assert.True(over.IsOverloaded);
            Assert.Equal(1.0, over.SignalMeterFillProportion, 6);

            // Logarithmic slots already hold decibels.
            Assert.Equal(-12, SignalLevel(Bar(MeterDomain.Core, 0, 0)).SignalLevelDecibels, 6);

            // A threshold compares both formats on one scale.
            var threshold = new MeteredThresholdLevel(-9) { MeterInfo = Bar(MeterDomain.Core, 0, 0) };
            threshold.Refresh();
            Assert.True(threshold.LevelIsUnderThreshold);
            threshold.MeterInfo = Bar(MeterDomain.Daw, 0, 0);
            threshold.Refresh();
            Assert.True(threshold.LevelIsOverThreshold);
        }

        [Fact]
        public void UnreadLogarithmicSlotIsUnderAThreshold()
        {
            Logarithmic.SetMeterValue(1, 0, double.NaN);
            var threshold = new MeteredThresholdLevel(-9) { MeterInfo = Bar(MeterDomain.Core, 1, 0) };
            threshold.Refresh();
            Assert.True(threshold.LevelIsUnderThreshold);
        }

        [Fact]
        public void ScaleFillAndDecibelsConvertBothWays()
        {
            // Each label step is an equal share: -9 dB lies halfway between the 5th and 6th of 8 labels.
            Assert.Equal(4.5 / 7, MeterTableScale.GetMeterFill(-9, MeterDisplayType.SignalSmall), 9);
            Assert.Equal(-9, MeterTableScale.GetDb(4.5 / 7, MeterDisplayType.SignalSmall), 9);
            Assert.Equal(0, MeterTableScale.GetMeterFill(-60, MeterDisplayType.SignalSmall));
            Assert.Equal(1, MeterTableScale.GetMeterFill(6, MeterDisplayType.SignalSmall));
            Assert.Equal(0, MeterTableScale.GetDb(1, MeterDisplayType.SignalSmall));

            // Gain reduction fills from the other end; bidirectional meters by magnitude.
            Assert.Equal(1, MeterTableScale.GetMeterFill(-24, MeterDisplayType.CompressorSmall));
            Assert.Equal(MeterTableScale.GetMeterFill(6, MeterDisplayType.BiDirectional),
                MeterTableScale.GetMeterFill(-6, MeterDisplayType.BiDirectional));

            // A control law over the scale: position 5 of 0..10 is the middle of the SignalLarge labels.
            var law = new MeterScaleLaw(MeterDisplayType.SignalLarge, 0, 10);
            Assert.Equal(5, law.FunctionToControl(law.ControlToFunction(5)), 9);
            Assert.True(law.UseMe(new RealPrepareEventArgs { TravelMin = -42, TravelMax = 0 }));
            Assert.False(law.UseMe(new RealPrepareEventArgs { TravelMin = -60, TravelMax = 0 }));
        }

        [Fact]
        public void MeteredValuesConvertThenCombine()
        {
            Linear.SetMeterValue(1, 0, 0.01);
            Linear.SetMeterValue(1, 1, 0.1);
            Linear.SetMeterValue(1, 2, double.NaN);
            var bar = Bar(MeterDomain.Daw, 1, 0, 1, 2);

            var db = new MeteredValue { MeterInfo = bar, ConversionMethod = MeteredValue.SlotValueConversionMethod.LinearToDb, NullValue = 0, Offset = 1 };
            db.Refresh();
            Assert.Equal(-41, db.Value, 9);

            var loudness = new MeteredValue { MeterInfo = bar, ConversionMethod = MeteredValue.SlotValueConversionMethod.PowerToLoudness,
                CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Max, NullValue = -100 };
            loudness.Refresh();
            Assert.Equal(-10.691, loudness.Value, 9);

            var natural = new MeteredValue { MeterInfo = Bar(MeterDomain.Daw, 1, 1), ConversionMethod = MeteredValue.SlotValueConversionMethod.NaturalLogToDb,
                CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Max, NullValue = -100 };
            natural.Refresh();
            Assert.Equal(0.8686, natural.Value, 4);
        }

        [Fact]
        public void OverloadsLatchOnlyWhereTheProfileSaysSo()
        {
            var entry = new MeterEntry(MeterDomain.Core, 2, 3);
            Logarithmic.UpdateMeter(2, 3, -1, true);
            Logarithmic.UpdateMeter(2, 3, -20, false);
            Assert.True(PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(entry));
            Assert.True(Logarithmic.ResetLatchedOverload(2, 3));
            Assert.False(PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(entry));

            Linear.UpdateMeter(2, 3, 0.5, true);
            Linear.UpdateMeter(2, 3, 0.5, false);
            Assert.False(Linear.GetMeterOverload(new MeterEntry(MeterDomain.Daw, 2, 3)));
            Assert.False(Linear.ResetLatchedOverload(2, 3));

            // Out of the profile's range: silence, no slot, no overload.
            var outside = new MeterEntry(MeterDomain.Core, 9, 0);
            Assert.Equal(0, Logarithmic.GetRawMeterValue(outside));
            Assert.Null(Logarithmic.GetRawPeakOverloadValue(outside));
        }
    
        [Fact]
        public void BallisticsFollowTheConsoleSettings()
        {
            GC.KeepAlive(TestAssigner.Instance);
            PRIRORA.TalbeVik.ProcessUtil.SetHardwarePlatform(PRIRORA.TalbeVik.HardwarePlatform.PC);
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.SystemFilePaths.SetProductFileStructure(PRIRORA.TalbeVik.SystemFilePaths.ProductFileStructure.TempestBroadcast);
            var settings = MeterSettings.Instance;
            settings.CreateAssignerFunctions();
            var knob = new Knob("MeterAttackRateKnob");
            TestAssigner.Instance.AssignById(knob, new FunctionId("MeterAttackRate", AssignerRegularity.View, 0, 0), AssignerFunctionLocation.Local);

            knob.Send(new RealValueEventArgs(40));

            Assert.Equal(40, settings.AttackRate);
            Assert.Equal(500, settings.AttackDelta);
            Assert.Equal(-40, settings.ReleaseDelta);
        }
    }
}
