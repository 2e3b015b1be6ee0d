using System.Linq;
using DanteApi;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;
using static GenericDanteDevice.Tests.Server;

namespace GenericDanteDevice.Tests
{
    public class GenericDanteDeviceTests
    {
        private static DanteDeviceDriver Hosted(string name) =>
            DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>().FirstOrDefault(d => d.Name == name && d.IsIntegrated);

        // A Dante device of a maker no driver knows, found on the network, gets 089's generic
        // driver: hosted, browsed, with the 512 inputs and outputs its specification declares.
        [Fact]
        public void FoundDeviceOfAnUnknownMakerGetsTheGenericDriver()
        {
            Assert.NotNull(Environment.Value);
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("OTHERCO").CopyTo(manufacturer, 0);
            DanteNetwork.Add(new SimDevice { Name = "amp-rack", DefaultName = "AMP", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x42 },
                ManufacturerId = manufacturer, ModelId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 9 } });

            DanteDeviceDriver driver = null;
            Assert.True(Until(() => (driver = Hosted("amp-rack")) != null && driver.HasBeenBrowsed && driver.DeviceIOCollections.Any()));
            Assert.Same(typeof(PRIRORA.GenericDanteDevice.DriverComposer).Assembly, driver.GetType().Assembly);
            Assert.Equal("Generic", driver.Classification.Name);
            DeviceIOCollection audio = driver.DeviceIOCollections.Single();
            Assert.Equal(512, audio.Inputs.Count());
            Assert.Equal(512, audio.Outputs.Count());
        }

        // A generic device built offline from settings that carry the device's capabilities takes
        // its channel counts from them rather than from its specification.
        [Fact]
        public void OfflineGenericDeviceTakesItsChannelCountsFromTheSettingsCapabilities()
        {
            Assert.NotNull(Environment.Value);
            var settings = new DanteDeviceSettings { Name = "stage-left", Classification = new Classification("Generic", isInput: false),
                Capabilities = new Capabilities(false, 8, 2) };

            DanteDeviceDriver driver = OfflineDeviceDriversBuilder.Instance.BuildDeviceDriverFromSettings(settings);

            Assert.NotNull(driver);
            DeviceIOCollection audio = driver.DeviceIOCollections.Single();
            Assert.Equal(8, audio.Inputs.Count());
            Assert.Equal(2, audio.Outputs.Count());
        }
    }
}
