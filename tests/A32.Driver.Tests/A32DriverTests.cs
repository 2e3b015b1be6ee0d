using MixedFormatStageBox.Driver.Tests;
using Xunit;
using static MixedFormatStageBox.Driver.Tests.Server;

namespace A32.Driver.Tests
{
    public class A32DriverTests
    {
        // An A32 box found on the network gets the A32 driver, which comes online with its IO ready.
        [Fact]
        public void FoundBoxGetsTheA32Driver()
        {
            PRIRORA.A32.Driver.DriverComposer.ComposeDriver();
            new Box("a32", 1, new byte[] { 0, 0, 0, 0, 0, 171, 23, 154 });
            Assert.IsType<PRIRORA.A32.Driver.DeviceDriver>(Online("a32"));
        }
    }
}
