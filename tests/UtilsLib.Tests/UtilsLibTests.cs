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
    }
}
