using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.BulkIO;
using PRIRORA.CmdInterp;
using PRIRORA.ConsoleIO;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Memory;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Madi;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.PatchRouting.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>A DSP card input as the engine (013) gives it.</summary>
    public sealed class CardInput : CoreInput
    {
        public CardInput(int uId) : base(uId) { }
        public override int OutputSlot => IsConnected ? ConnectedSlotIndex : DefaultOutputSlot;
        public override int DefaultOutputSlot => 0;
    }

    public sealed class CardOutput : CoreOutput
    {
        public CardOutput(int uId) : base(uId) { }
        public override int InputRoute { get; protected set; } = -1;
        public override bool ResetInputRoute() { InputRoute = 0; return true; }
    }

    /// <summary>The DSP card whose IO the MADI connectors carry.</summary>
    public sealed class DspCard : IHasIndexedIO
    {
        public CoreInput[] GetIndexedInputs(int startIndex, int count) =>
            Enumerable.Range(startIndex, count).Select(uId => (CoreInput)new CardInput(uId)).ToArray();

        public CoreOutput[] GetIndexedOutputs(int startIndex, int count) =>
            Enumerable.Range(startIndex, count).Select(uId => (CoreOutput)new CardOutput(uId)).ToArray();
    }

    /// <summary>The control memory of a MADI connector's units: what is written comes back as a change.</summary>
    public sealed class ConnectorMemory : MemoryController
    {
        public ConnectorMemory(int index) : base(index, 2) { }

        protected override void SendValidatedData(int daisyChainIndex, int address, ushort[] data) =>
            UpdateMemory(daisyChainIndex, address, data.Length, data.Select(word => (uint)word).ToArray());
    }

    public sealed class ConnectorMemories : IHasMemoryControllers
    {
        public int NumberOfControllers => 64;
        public MemoryController GetIOMemoryController(int index) => new ConnectorMemory(index);
    }

    public sealed class MadiClock : SampleRateStatus
    {
        public MadiClock(SampleRate rate) { SampleRate = rate; }
    }

    /// <summary>The environment the audio server gives its devices: its IO net and DSP IO.</summary>
    public sealed class ServerEnvironment : IEnvironment
    {
        public ServerEnvironment()
        {
            Services.Register(NetManager.Instance);
            Services.Register(DspIoRegistry.Instance);
        }

        public PRIRORA.UtilsLib.Container Services { get; } = new PRIRORA.UtilsLib.Container();
    }

    public sealed class Client : IRoutingClient
    {
        public HostID ClientId => NetManager.Instance.LocalId;
        public void HandleRouteMade(Route route) { }
        public void HandleRouteInitialised(Route route) { }
        public void HandleRouteUnmade(Route route) { }
        public void HandleRouteAdjusted(Route route) { }
        public void HandleMakeRouteFailed(Route failedRoute, Result failureResult) { }
    }

    /// <summary>
    /// The audio server as it sets up patch routing: the console's input channels (sub host 3, one
    /// "Input A" leg per channel slot), a MADI card whose first port hosts a generic MADI device,
    /// the router, and the patch routing telnet commands.
    /// </summary>
    public sealed class PatchFixture
    {
        public PatchFixture()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.SystemFilePaths.SetProductFileStructure(PRIRORA.TalbeVik.SystemFilePaths.ProductFileStructure.TempestBroadcast);
            var assigner = TestAssigner.Instance;
            new SystemCapabilitiesViewer();
            new PathNumMapViewer();

            var net = NetManager.Instance;
            Host = new Host("Desk", new DeviceID("patchrouting-desk"), new Classification("Console")) { AudioSampleRate = SampleRate.Rate48KHZ };
            net.Domains.Register(Host);
            net.LocalId = Host.HostID;
            var channels = new SubHost(Host, 3, "Channel");
            net.Domains.Register(channels);
            Channels = Enumerable.Range(1, 2).Select(number =>
            {
                var slot = new Slot(channels, (ushort)number, "Ch " + number, Arrangement.Router);
                var io = new Io(slot, 1, IoStyle.Input, "Input A", Signals.Audio, 1);
                var leg = new Component(io, 1, "1", Signals.Audio, 1);
                net.Domains.Register(slot, io, leg);
                var output = new CardOutput(1000 + number);
                RoutableDspCardOutput.Allocate(new[] { output });
                DspIoRegistry.Instance.Dests.Register(RoutableDspCardOutput.Get(output), io);
                return leg;
            }).ToArray();
            var madi = new SubHost(Host, (ushort)SubHostID.Video0, "MADI");
            net.Domains.Register(madi);

            var environment = Environment = new ServerEnvironment();
            Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(Router).Assembly),
                new AssemblyCatalog(typeof(DeviceManager).Assembly),
                new AssemblyCatalog(typeof(MadiBufferCardDriver).Assembly),
                new AssemblyCatalog(typeof(DspAudioSignalStreamer).Assembly)));
            Container.ComposeExportedValue<IEnvironment>(environment);
            Router = Container.GetExportedValue<Router>();
            Router.RouteStreamer.RegisterStreamingNode(Container.GetExportedValue<DynamicStreamingNode.Factory>().BuildNode(Host));
            SignalTypeStreamerRegistry.Instance.AssociateStreamerWithHost(Host.HostID, Container.GetExportedValue<DspAudioSignalStreamer>());
            RoutingClientRegistry.Register(Host.HostID, new Client());
            environment.Services.Register(Router);
            environment.Services.Register(Container.GetExportedValue<StaticStreamingNode.Factory>());
            environment.Services.Register(Container.GetExportedValue<ILooksUpLocalHostTdmTerminals>());
            Container.GetExportedValue<DeviceManager>();
            Container.GetExportedValues<IServerBootstrapComponent>().ToArray();

            var connectors = MadiConnector.CreateRange(new[] { 40 }, new[] { 40 }, new[] { 40 },
                new MadiClock(SampleRate.Rate48KHZ), new ConnectorMemories(), new DspCard());
            var card = new MadiBufferCardDriver(0, connectors) { Name = "MADI 1" };
            Port = card.PrimaryMadiPortDrivers.OfType<MainDspCorePrimaryMadiPortDriver>().Single();
            Port.IntegrateIntoEnvironment(environment, madi);
            MadiPortRangeDriversRegistry.Instance.RegisterMadiPortRangeDrivers(new[] { card }, madi);
            MadiPortRangeDriversRegistry.Instance.CloseRegistration();
            Port.DevicesHost.AcceptsAttachments = true;
            Assert.True(DeviceManager.Instance.ForceDevice(typeof(GenericMadiAudioDeviceDriver), Port.GlobalIndex));

            PRIRORA.PatchRouting.Diagnostics.Init.Build();
        }

        public ServerEnvironment Environment { get; }
        public Host Host { get; }
        public Component[] Channels { get; }
        public MainDspCorePrimaryMadiPortDriver Port { get; }
        public CompositionContainer Container { get; }
        public Router Router { get; }

        /// <summary>A line typed at the program's telnet prompt.</summary>
        public static string Type(string line)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(line + "\n"));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }
    }

    [CollectionDefinition("Patch")]
    public sealed class PatchCollection : ICollectionFixture<PatchFixture> { }
}
