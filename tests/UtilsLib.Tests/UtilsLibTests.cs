using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.UtilsLib;
using Xunit;

namespace PRIRORA.UtilsLib.Tests
{
    public class UtilsLibTests
    {
        private enum Mode
        {
            [Description("Stereo Link")] Linked,
            Single
        }

        [Fact]
        public void HexDumpShowsAddressHexAndText()
        {
            var line = HexDump.Dump(new byte[] { 0x41, 0x42, 0x01 }, 4);
            Assert.StartsWith("00000000   41 42 01      AB·", line);
            Assert.Equal("", HexDump.Dump(new byte[0]));
            Assert.Equal("<null>", HexDump.Dump((byte[]) null));
        }

        [Fact]
        public void EnumDescriptionsRoundTrip()
        {
            Assert.Equal("Stereo Link", Mode.Linked.ToDescription());
            Assert.True("Single".TryGetEnumValue(out Mode single));
            Assert.Equal(Mode.Single, single);
            Assert.False("Linked".TryGetEnumValue(out Mode _));
        }

        [Fact]
        public void HashSetToAllStringBracketsAndModifiesItems()
        {
            Assert.Equal("[A, B]", new HashSet<string> { "a", "b" }.ToAllString(s => s.ToUpper()));
            Assert.Equal(string.Empty, ((HashSet<int>) null).ToAllString());
        }

        [Fact]
        public void ProgressCombinerWeighsReporters()
        {
            var combiner = new ProgressCombiner();
            var seen = new List<int>();
            combiner.ProgressChanged += (s, e) => seen.Add(e.PercentProgress);
            int heavy = combiner.RegisterProgressReporter(3);
            int light = combiner.RegisterProgressReporter(1);
            combiner.UpdateProgress(light, 100);
            combiner.UpdateProgress(heavy, 100);
            Assert.Equal(new[] { 25, 100 }, seen);
        }

        [Fact]
        public void ShutdownIsAnnouncedOnceAndMarksTheStates()
        {
            int begun = 0, ended = 0;
            LifetimeManagement.OnBeginShutDown += (s, e) => begun++;
            LifetimeManagement.OnShutDown += (s, e) => ended++;
            LifetimeManagement.InformBeginShuttingDown(ShutdownSource.Sss);
            LifetimeManagement.InformBeginShuttingDown(ShutdownSource.Sss);
            Assert.True(LifetimeManagement.ApplicationHasBegunShuttingDown);
            Assert.False(LifetimeManagement.ApplicationIsShuttingDown);
            LifetimeManagement.InformShuttingDown(ShutdownSource.Sss);
            Assert.True(LifetimeManagement.ApplicationIsShuttingDown);
            Assert.Equal(1, begun);
            Assert.Equal(1, ended);
        }
    }
}
