using System.Linq;
using DanteApi;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using Xunit;
using static PRIRORA.DraneNo.IODevice.Tests.Dante;

namespace PRIRORA.DraneNo.IODevice.Tests
{
    public class DanteDeviceTests
    {
        // A Prirora stage box found on the Dante network gets a driver of its model's type, hosted
        // by the Dante devices host, browsed, and integrated: its host published on the I/O network
        // in the "Network IO" group.
        [Fact]
        public void BrowsedDeviceIsBuiltWithItsDriverAndHost()
        {
            DraneNoEnvironment environment = Environment.Value;
            environment.StartBrowsing();
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            DanteNetwork.Add(new SimDevice { Name = "stagebox-1", DefaultName = "SB1", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x71 },
                ManufacturerId = manufacturer, ModelId = StageBoxClassification.Model.Bytes });

            StageBoxDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<StageBoxDriver>()
                .FirstOrDefault(d => d.Name == "stagebox-1" && d.IsIntegrated && d.NetHost.GroupingID.Name != null)) != null));
            Assert.True(driver.HasBeenBrowsed);
            Host host = driver.NetHost;
            Assert.Same(host, NetManager.Instance.Domains.GetDomain(host.Address));
            Assert.Equal("Network IO", host.GroupingID.Name);
        }

        // A stage box's power supply, once built, gives its status parameter by id.
        [Fact]
        public void APowerSupplyGivesItsStatusParameterById()
        {
            Environment.Value.StartBrowsing();
            DanteNetwork.Add(new SimDevice { Name = "stagebox-2", DefaultName = "SB2", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x72 },
                ManufacturerId = System.Text.Encoding.ASCII.GetBytes("PRIRORA\0"), ModelId = StageBoxClassification.Model.Bytes });

            StageBoxDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<StageBoxDriver>()
                .FirstOrDefault(d => d.Name == "stagebox-2" && d.DeviceIODriversReady)) != null));
            PsuDriver psu = driver.GetDeviceIOCollection(SubHostId.Psu).Inputs.OfType<PsuDriver>().Single();
            Assert.NotNull(psu.GetDeviceParameter<Control.SwitchDeviceParameter>(PRIRORA.DraneNo.PriroraVendor.PsuParameterId.Status));
        }
    }
}
