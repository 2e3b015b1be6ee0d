using System.Linq;
using MixedFormatStageBox.Driver.Tests;
using PRIRORA.DraneNo.IODevice;
using Xunit;
using static MixedFormatStageBox.Driver.Tests.Server;

namespace D64.Driver.Tests
{
    public class D64DriverTests
    {
        // A D64 box found on the network gets the D64 driver, built with the 64 AES inputs and outputs
        // its specification gives.
        [Fact]
        public void FoundBoxGetsTheD64DriverWithItsAesChannels()
        {
            PRIRORA.D64.Driver.DriverComposer.ComposeDriver();
            new Box("d64", 1, new byte[] { 0, 0, 0, 0, 0, 0xab, 0x17, 0x9b });
            var driver = Assert.IsType<PRIRORA.D64.Driver.DeviceDriver>(Online("d64"));
            Assert.Equal(64, driver.GetDeviceIOCollection(SubHostId.Aes).Inputs.Count());
            Assert.Equal(64, driver.GetDeviceIOCollection(SubHostId.Aes).Outputs.Count());
        }
    }
}
