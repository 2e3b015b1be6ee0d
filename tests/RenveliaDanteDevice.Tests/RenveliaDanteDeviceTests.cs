using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using Xunit;
using static RenveliaDanteDevice.Tests.Server;

namespace RenveliaDanteDevice.Tests
{
    public class RenveliaDanteDeviceTests
    {
        // With no licence granted, a licensed microphone is refused its control connection: its
        // driver is built, online, its address and port set, yet it never connects to the microphone.
        [Fact]
        public void OnlineMicrophoneIsRefusedItsControlConnectionWithoutTheMicrophoneLicence()
        {
            var microphone = new TcpListener(IPAddress.Loopback, 0);
            microphone.Start();
            try
            {
                MicDriver.ControlPort = ((IPEndPoint)microphone.LocalEndpoint).Port;
                Assert.NotNull(Environment.Value);
                var driver = (MicDriver)OfflineDeviceDriversBuilder.Instance.BuildDeviceDriverFromSettings(
                    new DeviceSettings { Name = "radio-mic-1", Classification = new Classification("Test microphone", isInput: false) });

                driver.ComeOnline();

                Assert.True(driver.IsOnline);
                Assert.False(LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.Microphone));
                Assert.False(driver.IsConnectionAllowed);
                Task<TcpClient> connection = microphone.AcceptTcpClientAsync();
                Assert.False(connection.Wait(2000));
            }
            finally
            {
                microphone.Stop();
            }
        }
    }
}
