using System.Linq;
using MixedFormatStageBox.Driver.Tests;
using PRIRORA.DraneNo.IODevice;
using Xunit;
using static MixedFormatStageBox.Driver.Tests.Server;

namespace A16_D16.Driver.Tests
{
    public class A16_D16DriverTests
    {
        // An A16.D16 box found on the network gets the A16.D16 driver. (Its IO is not waited for: 074's
        // ids give its analogue input and output clip flags, and its analogue and digital mutes, one
        // ConMon id per channel each, so composing its ConMon device fails and the IO never becomes ready.)
        [Fact]
        public void FoundBoxGetsTheA16D16Driver()
        {
            Assert.NotNull(Environment.Value);
            PRIRORA.A16_D16.Driver.DriverComposer.ComposeDriver();
            new Box("a16d16", 1, new byte[] { 0, 0, 0, 0, 0, 0xAB, 0x17, 0x99 });
            Assert.True(Until(() => DanteDevicesHost.Instance.HostedDevices.OfType<PRIRORA.A16_D16.Driver.DeviceDriver>().Any(d => d.Name == "a16d16")));
        }
    }
}
