using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DanteApi;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using Xunit;
using static VelneVio.Driver.Tests.Server;

namespace VelneVio.Driver.Tests
{
    public class VelneVioDriverTests
    {
        private const byte Ani22 = 0x14, Ani4In = 0x08, Ani4Out = 0x10;

        /// <summary>An ANI interface on the stand-in Dante network, found there by the console's browse.</summary>
        private static DanteDeviceDriver Found(string name, byte id, byte model)
        {
            var manufacturer = System.Text.Encoding.ASCII.GetBytes("Renvelia");
            DanteNetwork.Add(new SimDevice { Name = name, DefaultName = name, DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x52, id }, ManufacturerId = manufacturer, ModelId = new byte[] { 0, 0, 0, 0, 0, 0, 0, model } });
            Assert.NotNull(Server.Environment.Value);
            DanteDeviceDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                .FirstOrDefault(d => d.Name == name && d.DeviceIODriversReady && d.IsOnline)) != null));
            return driver;
        }

        private static DeviceParameter Parameter(DanteDeviceDriver driver, bool input, int number, string id)
        {
            var io = driver.GetDeviceIOCollection(SubHostId.Audio);
            return ((DanteDeviceIO)(input ? io.Inputs : io.Outputs).ElementAt(number - 1)).DeviceParameters.Single(p => p.Name.EndsWith("." + id));
        }

        private static DeviceParameter Address(DanteDeviceDriver driver) => driver.Parameters.Single(p => p.Name.EndsWith(".ConnectionAddress"));

        // An ANI22 found on the network gets the ANI22 driver, two in and two out; with no licence
        // granted, a mic gain set through it is refused and the driver never opens its control
        // connection, though its address points at a listening box.
        [Fact]
        public void FoundAni22GetsItsDriver_AndAGainSetThroughItIsRefusedBehindTheLicence()
        {
            var box = new TcpListener(IPAddress.Loopback, 0);
            box.Start();
            try
            {
                var driver = Found("ani22-a", 1, Ani22);
                Assert.Equal("ANI22", driver.Classification.Name);
                Assert.Equal(new[] { 2, 2 }, new[] { driver.GetDeviceIOCollection(SubHostId.Audio).Inputs.Count(), driver.GetDeviceIOCollection(SubHostId.Audio).Outputs.Count() });

                typeof(PRIRORA.RenveliaDanteDevice.DeviceDriver).GetProperty("ConnectionPort", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(driver, ((IPEndPoint)box.LocalEndpoint).Port);
                Assert.True(Address(driver).RequestSetValue("127.0.0.1"));

                Assert.False(LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.Microphone));
                Assert.False(Parameter(driver, true, 1, "MicGain").RequestSetValue(20f));
                Assert.False(box.AcceptTcpClientAsync().Wait(1500));
            }
            finally
            {
                box.Stop();
            }
        }

        // Each ANI model id gets its own driver: the ANI4IN four inputs and no outputs, the ANI4OUT
        // the reverse.
        [Fact]
        public void TheAni4ModelsGetTheirOwnDrivers()
        {
            var ani4In = Found("ani4in-a", 2, Ani4In);
            var ani4Out = Found("ani4out-a", 3, Ani4Out);

            Assert.Equal("ANI4IN", ani4In.Classification.Name);
            Assert.Equal(new[] { 4, 0 }, new[] { ani4In.GetDeviceIOCollection(SubHostId.Audio).Inputs.Count(), ani4In.GetDeviceIOCollection(SubHostId.Audio).Outputs.Count() });
            Assert.Equal("ANI4OUT", ani4Out.Classification.Name);
            Assert.Equal(new[] { 0, 4 }, new[] { ani4Out.GetDeviceIOCollection(SubHostId.Audio).Inputs.Count(), ani4Out.GetDeviceIOCollection(SubHostId.Audio).Outputs.Count() });
        }

        // The box's reports name a channel by number from 1: a gain reported for channel 2 lands on
        // input 2 only, and phantom power reads "on" as on.
        [Fact]
        public void AReportFromTheBoxReachesTheChannelItNumbers()
        {
            var driver = Found("ani22-b", 4, Ani22);

            // As the control connection hands the driver what it received.
            typeof(SerialDanteDeviceDriver).GetMethod("HandleDataReceived", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(driver, new object[] { "< REP 2 AUDIO_GAIN 30 >< REP 1 PHANTOM_PWR_ENABLE on >" });

            Assert.Equal(30f, Parameter(driver, true, 2, "MicGain").Value);
            Assert.NotEqual(30f, Parameter(driver, true, 1, "MicGain").Value);
            Assert.Equal(true, Parameter(driver, true, 1, "PhantomPower").Value);
        }

        // The driver's config data is its control address: none while the address is blank; once
        // set, saved with the port and restored onto another box's driver.
        [Fact]
        public void TheControlAddressIsSavedAsConfigData_AndRestored()
        {
            var driver = Found("ani22-c", 5, Ani22);
            var other = Found("ani4in-b", 6, Ani4In);
            Assert.False(driver.HasConfigData);

            Assert.True(Address(driver).RequestSetValue("127.0.0.1"));
            var memento = (SerialDanteDeviceConfigurationMemento)driver.BuildConfigData();
            Assert.True(driver.HasConfigData);
            Assert.Equal(new object[] { "127.0.0.1", 2202 }, new object[] { memento.ConnectionAddress, memento.ConnectionPort });

            other.LoadConfigData(memento);
            Assert.Equal("127.0.0.1", Address(other).Value);
        }

        // A channel's label is read-only, its name is not.
        [Fact]
        public void AChannelsLabelIsReadOnly_ItsNameIsNot()
        {
            var driver = Found("ani4out-b", 7, Ani4Out);

            Assert.False(Parameter(driver, false, 1, "Label").RequestSetValue("Foldback"));
            Assert.True(Parameter(driver, false, 1, "Name").RequestSetValue("Foldback"));
        }
    }
}
