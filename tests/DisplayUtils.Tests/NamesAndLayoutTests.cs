using System.Collections.Generic;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DataProjection;
using PRIRORA.DisplayUtils.DisplayNames;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MidiLib;
using Xunit;

namespace DisplayUtils.Tests
{
    /// <summary>Display names, channel-name options, meter layouts, graphs, cue navigation and data projection.</summary>
    public class NamesAndLayoutTests
    {
        [Fact]
        public void EnumsGetTheirDisplayNames()
        {
            Assert.Equal("Channel", AssignerRegularity.InputChannel.ShorterFullDisplayName());
            Assert.Equal("Aux", AssignerRegularity.Aux.ShorterFullDisplayName());
            Assert.Equal("44.1 kHz", SampleRate.Rate44_1KHZ.ToDisplayName());
            Assert.Equal(SampleRate.Rate96KHZ, "96 kHz".ToSampleRate());
            Assert.Null("96kHz".ToSampleRate());
            Assert.Equal("Note On", MidiMessage.Command.NoteOn.FullDisplayName());
            Assert.Equal("Group Scenes", FilterUpdateMode.GroupScenes.FullDisplayName());
            Assert.Equal("Black Burst", SyncSource.BlackBurst.FullDisplayName());
        }

        [Fact]
        public void ChannelNameComesFromTheFirstSwitchedOnOptionThatHasText()
        {
            var switchedOn = new HashSet<ChannelNameOption> { ChannelNameOption.UserLabel, ChannelNameOption.IoLogicalDevice, ChannelNameOption.ChannelNameData };
            ChannelNameOptionPriorityStack.RegisterOptionsSwitchedOnDelegate(switchedOn.Contains);
            var args = new ChannelNameOptionDisplayValueEventArgs(new NameDisplayValueEventArgs(NameEditStatus.Normal, "Ch 1", NameEditStatus.Normal, "1"))
            {
                InheritedLabel = "Inherited",
                IoLogicalDevice = "Stage 3",
            };

            // UserLabel is on but empty; InheritedLabel has text but is off.
            Assert.Equal("Stage 3", ChannelNameOptionPriorityStack.GetChannelNameOptionDerivedString(args));

            args.IoLogicalDevice = null;
            Assert.Equal("Ch 1", ChannelNameOptionPriorityStack.GetChannelNameOptionDerivedString(args));
        }

        private static MeterPrepareEventArgs.SourceInfo Source(string label, double x, double y, FormatComponentType type = FormatComponentType.Lcr)
        {
            return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(1, (int)(x * 10 + y)), new MeterSourceFormattingInfo(label, type, x, y, 0));
        }

        [Fact]
        public void MeterSourcesAreFoldedIntoTheBarsThatFit()
        {
            var prepare = new MeterPrepareEventArgs();
            prepare.SourceInfoList.AddRange(new[] { Source("L", -1, 0), Source("C", 0, 0), Source("R", 1, 0) });

            Assert.Equal(new[] { "L", "C", "R" }, MeterFormatConverter.ProcessPrepareData(3, prepare).Select(b => b.Label));

            var stereo = MeterFormatConverter.ProcessPrepareData(2, prepare);
            Assert.Equal(new[] { "L", "R" }, stereo.Select(b => b.Label));
            // The centre source feeds both sides.
            Assert.Equal(2, stereo[0].MeterEntries.Count);
            Assert.Equal(2, stereo[1].MeterEntries.Count);

            var mono = MeterFormatConverter.ProcessPrepareData(1, prepare);
            Assert.Equal(3, mono.Single().MeterEntries.Count);
        }

        [Fact]
        public void DynamicsTimePlotRisesHoldsAndFallsAndReleaseInvertsIt()
        {
            var calc = new DynTimeGraphCalc(10, DynTimePlotType.StartOpen);
            calc.SetTimes(1, 1, 1);
            var values = calc.GetPlotValueArray();
            Assert.Equal(new[] { 0.0, 1, 0 }, new[] { values[0], values[4], values[9] });
            Assert.Equal(1.0 / 3, values[1], 6);

            calc.PlotType = DynTimePlotType.Release;
            values = calc.GetPlotValueArray();
            Assert.Equal(new[] { 1.0, 0, 1 }, new[] { values[0], values[4], values[9] });
        }

        [Fact]
        public void NoisePlotFallsWithFrequencyAndDepthShrinksPositionsTowardTheCentre()
        {
            var noise = new FuncGenPlusGraphCalc(3, 20, 20480, -60, 0) { FunctionType = GeneratorFunction.Noise };
            Assert.Equal(new[] { 1.0, 0.75, 0.5 }, noise.GetPlotValues(out _));

            var position = new MonitorFormatComponentXyzTo2DPosConverter(0.6, 0.6).Get2DPosition(1, 0, 0.5);
            Assert.Equal(0.9, position[0], 6);
            Assert.Equal(0.1, position[1], 6);
        }

        [Fact]
        public void CueNavigationPassesOverSkippedCuesUnlessBypassed()
        {
            var cues = new CueNavigatorValueEventArgs();
            cues.CueList.AddRange(new[] { new CueValueEventArgs(), new CueValueEventArgs { Skip = true }, new CueValueEventArgs() });

            Assert.Same(cues.CueList[2], CueNavigatorValueEventArgsHelper.GetNextCue(cues, 0));
            Assert.Same(cues.CueList[0], CueNavigatorValueEventArgsHelper.GetPreviousCue(cues, 2));
            Assert.Null(CueNavigatorValueEventArgsHelper.GetNextCue(cues, 2));

            cues.SkipBypass = true;
            Assert.Same(cues.CueList[1], CueNavigatorValueEventArgsHelper.GetNextCue(cues, 0));
        }

        [Fact]
        public void DataMatrixSelectsRowsAndColumnsByAxisEntry()
        {
            var x1 = new AxisEntry("x1");
            var x2 = new AxisEntry("x2");
            var y1 = new AxisEntry("y1");
            var y2 = new AxisEntry("y2");
            var matrix = new DataMatrix(new[] { new object[] { 1, 2 }, new object[] { 3, 4 } }, new[] { x1, x2 }, new[] { y1, y2 });

            Assert.Equal(new object[] { 3, 4 }, matrix.SelectDataInRows(new[] { y2, new AxisEntry("unknown") }));
            Assert.Equal(new object[] { 2, 4 }, matrix.SelectDataInColumns(new[] { x2 }));
            Assert.Throws<System.ArgumentException>(() => new DataMatrix(new[] { new object[] { 1 } }, new[] { x1 }, new[] { y1, y2 }));
        }
    }
}
