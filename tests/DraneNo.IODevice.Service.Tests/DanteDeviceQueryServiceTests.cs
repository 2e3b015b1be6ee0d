using System.Linq;
using PRIRORA.DraneNo.IODevice.Remote;
using Xunit;
using static DraneNo.IODevice.Service.Tests.Server;

namespace DraneNo.IODevice.Service.Tests
{
    public class DanteDeviceQueryServiceTests
    {
        // A client on 127.0.0.1 builds an offline stage box through the service over net.tcp, then
        // finds it among the server's devices and is answered its info and IO by its id.
        [Fact]
        public void DeviceBuiltThroughTheServiceIsListedAndAnsweredOverNetTcp()
        {
            IDanteDeviceQueryService service = Client.Value;
            Assert.Contains("Test stage box", service.GetSupportedClassificationNames());

            DanteDeviceInfo built = service.BuildDevice("stagebox-9", "Test stage box");

            Assert.Equal("stagebox-9", built.Name);
            Assert.Equal("Test stage box", built.ClassificationName);
            Assert.False(built.IsOnline);
            Assert.Contains(service.GetDevices(null, false), device => device.DeviceId == built.DeviceId && device.Name == "stagebox-9");
            Assert.Equal("stagebox-9", service.GetInfoForDevice(built.DeviceId).Name);
            DanteIoInfo audio = service.GetIoForDevice(built.DeviceId).Single();
            Assert.Equal(4, audio.InputCount);
            Assert.Equal(2, audio.OutputCount);
        }

        // A device is not built under a name a host already has, nor of an unsupported
        // classification; an unknown device is answered with nothing.
        [Fact]
        public void BuildIsRefusedForATakenNameOrUnknownClassificationAndUnknownDevicesGetNull()
        {
            IDanteDeviceQueryService service = Client.Value;
            Assert.NotNull(service.BuildDevice("stagebox-10", "Test stage box"));

            Assert.Null(service.BuildDevice("stagebox-10", "Test stage box"));
            Assert.Null(service.BuildDevice("stagebox-11", "Mixing desk"));
            Assert.Null(service.GetInfoForDevice("no-such-device"));
            Assert.Null(service.GetIoForDevice("no-such-device"));
        }
    }
}
