using System.Linq;
using System.Reflection;
using DanteApi;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.IODevice.Parameter;
using Xunit;

namespace RenveliaWirelessStagebox.Driver.Tests
{
    /// <summary>
    /// A wireless receiver on the stand-in Dante network, found there by its manufacturer and model ids as the
    /// console finds it; and the text it sends its driver over its control connection.
    /// </summary>
    internal static class Receiver
    {
        public const byte AD4D = 11, AD4Q = 12, ULXD4D = 2;

        public static void Add(string name, byte id, byte model)
        {
            var manufacturer = System.Text.Encoding.ASCII.GetBytes("Renvelia");
            DanteNetwork.Add(new SimDevice
            {
                Name = name, DefaultName = "Renvelia-" + id, ManufacturerId = manufacturer,
                DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x54, id }, ModelId = new byte[] { 0, 0, 0, 0, 0, 0, 0, model },
            });
        }

        /// <summary>
        /// Text from the receiver, handed to its driver as the control connection hands what it reads (that
        /// connection is never made here: no licence grants it).
        /// </summary>
        public static void Sends(DanteDeviceDriver driver, string text) =>
            typeof(SerialDanteDeviceDriver).GetMethod("HandleDataReceived", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(driver, new object[] { text });

        public static DanteDeviceDriver Online(string name)
        {
            Assert.NotNull(Server.Environment.Value);
            DanteDeviceDriver driver = null;
            Assert.True(Server.Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                .FirstOrDefault(d => d.Name == name && d.DeviceIODriversReady && d.IsOnline)) != null));
            return driver;
        }

        public static DeviceParameter InputParameter(DanteDeviceDriver driver, int input, string id) =>
            ((DanteDeviceIO)driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.ElementAt(input - 1))
                .DeviceParameters.Single(p => p.Name.EndsWith("." + id));
    }
}
