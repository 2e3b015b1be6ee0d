using System.Collections.Generic;
using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.MidiTimecode;
using PRIRORA.NetworkTypes.TimecodeLib;
using Xunit;

namespace MidiUtils.Tests
{
    /// <summary>MIDI timecode received on a port, as a timecode port installs MtcHandler on its MidiHandler.</summary>
    public class TimecodeTests
    {
        readonly List<TimecodeAndFrameRateEventArgs> frames = new List<TimecodeAndFrameRateEventArgs>();
        readonly MidiHandler port = new MidiHandler(null);

        public TimecodeTests()
        {
            var mtc = new MtcHandler();
            mtc.FrameReceived += (s, e) => frames.Add(e);
            port.InstallMidiInterface(mtc);
        }

        void Rx(params byte[] message) => port.RxSingleMessage(message);

        // The eight quarter frames of 01:02:03:04 at 25 fps (rate code 1 in the last piece).
        void QuarterFrames(int count = 8)
        {
            byte[] pieces = { 0x04, 0x10, 0x23, 0x30, 0x42, 0x50, 0x61, 0x72 };
            for (int i = 0; i < count; i++)
                Rx(0xF1, pieces[i]);
        }

        [Fact]
        public void FullFrameSysExGivesTimecodeAndRateFromTheHourBits()
        {
            Rx(0xF0, 0x7F, 0x7F, 0x01, 0x01, 0x41, 0x02, 0x03, 0x04, 0xF7); // rate code 2: 30 drop-frame

            var e = Assert.Single(frames);
            Assert.Equal(new CFrameRate(30, true), e.FrameRate);
            Assert.Equal("01:02:03:04", e.Timecode.ToString());
            Assert.False(e.IsPositionalLocate);
        }

        [Fact]
        public void QuarterFramesMakeOneFrameThenAMidwayFrameAheadWhilePlayingForward()
        {
            QuarterFrames();
            QuarterFrames(4); // the next frame's first half: SecondMsb steps the last frame on by one

            Assert.Equal(new[] { "01:02:03:04", "01:02:03:05" }, frames.ConvertAll(e => e.Timecode.ToString()));
            Assert.Equal(new CFrameRate(25), frames[0].FrameRate);
        }

        [Fact]
        public void IncompleteQuarterFramesAreDropped()
        {
            Rx(0xF1, 0x04);
            Rx(0xF1, 0x72); // a boundary piece with six pieces missing

            Assert.Empty(frames);
        }

        [Fact]
        public void LocateIsPositionalAndHoldsOffQuarterFrames()
        {
            // MMC Locate: F0 7F dev 06 44 06 01 hr mn sc fr st F7, rate code 3 (30 fps).
            Rx(0xF0, 0x7F, 0x7F, 0x06, 0x44, 0x06, 0x01, 0x61, 0x02, 0x03, 0x04, 0x00, 0xF7);
            QuarterFrames();

            var e = Assert.Single(frames);
            Assert.True(e.IsPositionalLocate);
            Assert.Equal(new CFrameRate(30), e.FrameRate);
            Assert.Equal("01:02:03:04", e.Timecode.ToString());
        }

        static string Step(CFrameRate rate, byte h, byte m, byte s, byte f, bool forward)
        {
            var tc = new Timecode(rate, h, m, s, f);
            if (forward) tc.ForwardOneFrame(); else tc.BackOneFrame();
            return tc.ToString();
        }

        [Fact]
        public void FrameStepsCarryWrapAndSkipDroppedFrameNumbers()
        {
            var pal = new CFrameRate(25);
            var df = new CFrameRate(30, true);
            Assert.Equal("00:00:01:00", Step(pal, 0, 0, 0, 24, true));
            Assert.Equal("00:00:00:00", Step(pal, 23, 59, 59, 24, true));
            Assert.Equal("23:59:59:24", Step(pal, 0, 0, 0, 0, false));
            Assert.Equal("00:01:00:02", Step(df, 0, 0, 59, 29, true));
            Assert.Equal("00:00:59:29", Step(df, 0, 1, 0, 2, false));
            Assert.Equal("00:10:00:00", Step(df, 0, 9, 59, 29, true));
            Assert.Equal("00:09:59:29", Step(df, 0, 10, 0, 0, false));
        }
    }
}
