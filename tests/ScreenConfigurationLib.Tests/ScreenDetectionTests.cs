using System;
using System.Drawing;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ScreenConfigurationLib;
using Xunit;

namespace ScreenConfigurationLib.Tests
{
    /// <summary>What detection reads from a monitor's EDID, and how it tells that a screen changed.</summary>
    public class ScreenDetectionTests
    {
        /// <summary>An EDID base block naming maker DEL, with one detailed timing: 1920x1080, 148.5 MHz, 2200x1125 total.</summary>
        static byte[] Edid1080p()
        {
            var edid = new byte[128];
            new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00, 0x10, 0xAC }.CopyTo(edid, 0);
            for (int i = 38; i < 54; i++)
            {
                edid[i] = 0x01;
            }
            new byte[] { 0x02, 0x3A, 0x80, 0x18, 0x71, 0x38, 0x2D, 0x40 }.CopyTo(edid, 54);
            edid[127] = (byte)(256 - edid.Sum(b => b) % 256);
            return edid;
        }

        [Fact]
        public void TheNativeResolutionIsTheFirstDetailedTiming()
        {
            var edid = new Edid(Edid1080p());
            var native = edid.GetNativeResolution();

            Assert.Equal("DEL", edid.Manufacturer);
            Assert.Equal(1920, native.HorizontalRes);
            Assert.Equal(1080, native.VerticalRes);
            Assert.Equal(60, native.Frequency);
        }

        [Fact]
        public void AnEdidFailingItsChecksumDecodesNothing()
        {
            var data = Edid1080p();
            data[127]++;

            Assert.Empty(new Edid(data).DetailedTiming);
        }

        [Fact]
        public void AScreenMovedOnRedetectionIsDifferent()
        {
            ScreenSettings Screen(int x) => new ScreenSettings { Id = ScreenID.Main, DeviceId = "DEL1234", Bounds = new Rectangle(x, 0, 1920, 1080) };

            Assert.True(Screen(0).IsDifferent(Screen(1920)));
        }
    }
}
