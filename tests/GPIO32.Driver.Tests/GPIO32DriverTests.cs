using System.Linq;
using MixedFormatStageBox.Driver.Tests;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using static MixedFormatStageBox.Driver.Tests.Server;

namespace GPIO32.Driver.Tests
{
    public class GPIO32DriverTests
    {
        // A GPIO32 box found on the network gets the GPIO32 driver; once the box reports this desk as the
        // owner of its first GPO, a state set on that GPO through the driver reaches the box.
        [Fact]
        public void FoundBoxGetsTheGpio32Driver_AndAGpoSetThroughItReachesTheBox()
        {
            PRIRORA.GPIO32.Driver.DriverComposer.ComposeDriver();
            var box = new Box("gpio32", 1, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xAB, 0x17, 0x9C });
            var driver = Assert.IsType<PRIRORA.GPIO32.Driver.DeviceDriver>(Online("gpio32"));
            var state = ((DanteDeviceIO)driver.GetDeviceIOCollection(SubHostId.Gpi).Outputs.First())
                .DeviceParameters.Single(p => p.Name.EndsWith(".State"));

            box.ReportBulkStatus(Box.Owner(DomainId.Gpo, 1, Desk.Owner), Box.Channel(ParameterId.GpoState, 1, false));
            Assert.True(Until(() => !state.IsReadOnly));
            Assert.True(state.RequestSetValue(true));
            Assert.True(Until(() => box.SetsOf(ParameterId.GpoState, 1).Contains(true)));
        }
    }
}
