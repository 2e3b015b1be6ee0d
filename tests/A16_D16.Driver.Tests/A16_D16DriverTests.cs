using MixedFormatStageBox.Driver.Tests;
using Xunit;
using static MixedFormatStageBox.Driver.Tests.Server;

namespace A16_D16.Driver.Tests
{
    public class A16_D16DriverTests
    {
        // An A16.D16 box found on the network gets the A16.D16 driver, which comes online with its IO ready.
        [Fact]
        public void FoundBoxGetsTheA16D16Driver()
        {
            PRIRORA.A16_D16.Driver.DriverComposer.ComposeDriver();
            new Box("a16d16", 1, new byte[] { 0, 0, 0, 0, 0, 0xAB, 0x17, 0x99 });
            Assert.IsType<PRIRORA.A16_D16.Driver.DeviceDriver>(Online("a16d16"));
        }
    }
}
