using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using DanteFacade;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.WelveZo.Device.Diagnostics.Tests
{
    /// <summary>
    /// The device commands typed at the server's console under DANTE PRIRORA, over devices that the program's
    /// gateway builds on its (unconnected) ConMon client.
    /// </summary>
    public class CommandTests
    {
        static readonly CmdLevel Root;
        static readonly PriroraConMonMessagingGateway Gateway = new PriroraConMonMessagingGateway();
        static readonly Version DeviceContract = new Version(1, 0);
        static byte nextId;

        static CommandTests()
        {
            Root = Interp.Instance.CurrentLevel;
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(ICommand).Assembly),
                new AssemblyCatalog(typeof(WelveZo.Diagnostics.Command).Assembly), new AssemblyCatalog(typeof(DevicesPrinter).Assembly));
            new CompositionContainer(catalog).GetExportedValues<IServerBootstrapComponent>();
        }

        static string Type(string line)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(line + "\n"));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            Interp.Instance.CurrentLevel = Root;
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        class Gain : PriroraConMonDeviceComponent
        {
            public Gain() : base(new ComponentId(ParameterId.MicGain, 1), new VersionedActionHistory(new ISpecifiesVersionedAction[0])) { }
            protected override bool HandleLastReceivedStateChanged(object state, bool fromBulkStatus) => true;
        }

        static PriroraConMonDevice Build()
        {
            var id = new byte[] { 0, 0, 0, 0, 0, 0, 0x53, ++nextId };
            var device = (PriroraConMonDevice)Gateway.BuildOnlineDevice(new DeviceId(id),
                new PriroraDeviceConstructionArguments("Mixer-" + nextId, DanteAPI.ConMonClient, new HashSet<Version> { DeviceContract }));
            var gain = new Gain();
            device.Compose(new Dictionary<ComponentId, PriroraConMonDeviceComponent> { { gain.Id, gain } });
            return device;
        }

        [Fact]
        public void Devices_ListsTheNamedDevices_OrTheirComponents()
        {
            var device = Build();
            var other = Build();

            string devices = Type("DANTE PRIRORA Devices " + device.Name.ToLower());
            Assert.Contains(device.Name, devices);
            Assert.DoesNotContain(other.Name, devices);
            Assert.Contains("sup'ted contracts", Type("DANTE PRIRORA Devices " + device.Name + " -v"));

            string components = Type("DANTE PRIRORA Devices " + device.Name + " -c gain");
            Assert.Contains("Components of " + device.Name + " (no context)", components);
            Assert.Contains("MicGain", components);

            Assert.Contains("Device \"" + device.Name + "\" has no components as specified.", Type("DANTE PRIRORA Devices " + device.Name + " -c phantom"));
        }

        [Fact]
        public void BufferTx_StartsAndStopsBuffering_OnlyForTheExactName()
        {
            var device = Build();

            Assert.Contains("Failed to resolve", Type("DANTE PRIRORA BUFFERTX " + device.Name.ToLower() + " true"));
            Assert.False(device.TxBuffer.IsBuffering);

            Assert.Contains("Successfully  set TX buffering state to True", Type("DANTE PRIRORA BUFFERTX " + device.Name + " true"));
            Assert.True(device.TxBuffer.IsBuffering);

            Type("DANTE PRIRORA BUFFERTX " + device.Name + " false");
            Assert.False(device.TxBuffer.IsBuffering);
        }

        [Fact]
        public void AutoValidateTimeout_IsSetAndThenShown()
        {
            Assert.Contains("Set Auto Validation Timeout to 1234 ms.", Type("DANTE PRIRORA AutoVALidateTimeout 1234"));
            Assert.Contains("Current Auto Validation Timeout: 1234 ms.", Type("DANTE PRIRORA AutoVALidateTimeout"));
        }
    }
}
