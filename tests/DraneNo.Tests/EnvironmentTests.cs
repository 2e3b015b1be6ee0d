using System.IO;
using System.Linq;
using DanteApi;
using DanteFacade.ConMon;
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using Xunit;
using static PRIRORA.DraneNo.Tests.Dante;

namespace PRIRORA.DraneNo.Tests
{
    public class EnvironmentTests
    {
        // Once the network interfaces are configured (here: none), the bootstrap component starts
        // the environment: its ConMon client with its channels and metering, and its browser
        // events, which carry the devices found to the environment.
        [Fact]
        public void BootstrapStartsTheEnvironmentAndFoundDevicesReachIt()
        {
            Setup();
            Bootstrapped started = Bootstrap.Value;

            Assert.Equal(1, started.Components);
            Assert.Equal(1, started.Metering.Starts);
            Assert.Equal((40u, true, false), (started.RequestLimit, started.MeteringChannel, started.SerialChannel));
            Assert.True(Until(() => DanteAPI.ConMonClient.State == ClientState.Connected));

            started.Environment.StartBrowsing();
            DanteNetwork.Add(new SimDevice { Name = "drane-1", DefaultName = "D1", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x51 } });
            Assert.True(Until(() => started.Environment.Added.Contains("drane-1")));
        }

        // Stopping ConMon stops the metering server and keeps it, so a later start, as on a
        // network restart, configures its channel on and starts metering again.
        [Fact]
        public void StoppedConMonRestartsMeteringOnRestart()
        {
            Setup();
            var metering = new TestMetering();
            var environment = new TestEnvironment(metering);
            environment.StartConMon();
            environment.StopConMon();

            Assert.Equal(1, metering.Stops);
            Assert.True(environment.MeteringIsEnabled);
            environment.StartConMon();
            Assert.True(DanteAPI.ConMonClientConfig.IsChannelEnabled(ChannelType.Metering));
            Assert.Equal(2, metering.Starts);
        }

        // The domain manager's address typed at the prompt reaches the Dante domain handler, which
        // starts disabled (no manager discovered), on the domains port.
        [Fact]
        public void DomainManagerAddressReachesTheDomainHandler()
        {
            Setup();
            _ = Bootstrap.Value;
            TextReader oldIn = System.Console.In;
            System.Console.SetIn(new StringReader("DanteDomains SetDdmNameOrIpAddress ddm.local\n"));
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { System.Console.SetIn(oldIn); }

            var address = new GetAddressRequest();
            Assert.True(Until(() =>
            {
                DanteAPI.DomainHandler.RequestGetAddress(address);
                return address.HostnameOrIpAddress == "ddm.local";
            }));
            Assert.Equal(8443, address.Port);
        }
    }
}
