using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Device;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DraneNo.IODevice.Gpio.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>The program hands DraneNo its network adapters; here there are none to set up.</summary>
    internal sealed class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
    {
        public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
        public event EventHandler SpecificationBecameReady { add { } remove { } }
        public bool SpecificationIsReady => false;
        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;
    }

    /// <summary>The audio server's settings of its Dante devices: a heavyweight controller, metering off.</summary>
    internal sealed class ServerEnvironmentConfiguration : ISpecifiesEnvironmentConfiguration
    {
        public bool MeteringIsEnabled => false;
        public bool HeavyweightController => true;
        public bool BrowseForSdps => true;
    }

    internal sealed class DevicesBehaviourSpecification : ISpecifiesDevicesBehaviour
    {
        public bool AllowsOfflineChanges => true;
    }

    /// <summary>The environment the audio server gives its device drivers: its I/O network.</summary>
    [Export(typeof(IEnvironment))]
    public sealed class ServerEnvironment : IEnvironment
    {
        public ServerEnvironment() { Services.Register(NetManager.Instance); }

        public Container Services { get; } = new Container();
    }

    /// <summary>One GPI line of a Dante device, as a device part declares it: its state is a switch.</summary>
    public sealed class GpiLine : DanteDeviceIO
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("GpiLine");

        public GpiLine(Slot slot, int number, IoStyle style) : base(new GpiChannelDomainsBuilder(slot, number, style)) { }

        public SwitchDeviceParameter State { get; private set; }

        protected override string ParameterNamePrefix => "GpioBox.Gpio.";

        public override SeverityTraceSource Trace => trace;

        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            State = new SwitchDeviceParameter(this.BuildDeviceParameterContext("State"));
            AttachParameters(new DeviceParameter[] { State });
            base.BuildParameters(localOwnershipParameter);
        }
    }

    /// <summary>
    /// Builds a device's GPI lines as the device collection asks: its inputs (sources on the
    /// network, style Output) and its outputs (destinations, style Input).
    /// </summary>
    public sealed class GpiLinesBuilder : DeviceIOBuilder
    {
        private readonly int inputs, outputs;

        public GpiLinesBuilder(int inputs, int outputs) { this.inputs = inputs; this.outputs = outputs; }

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile profile) =>
            Enumerable.Range(1, profile.IoStyle == IoStyle.Output ? inputs : outputs)
                .Select(n => new GpiLine(profile.Slot, n, profile.IoStyle)).ToArray<DeviceIO>();
    }

    /// <summary>A Prirora GPIO box model with one GPI input and one GPO output.</summary>
    internal sealed class GpioBoxClassification : PriroraDeviceClassification
    {
        public static readonly Id64 Model = new Id64(new byte[] { 0, 0, 0, 0, 0, 0, 0x09, 0x10 });

        public static readonly GpioBoxClassification Instance = new GpioBoxClassification();

        private GpioBoxClassification() : base("Test GPIO box") { }

        public override IEnumerable<Id64> ModelIds { get { yield return Model; } }
    }

    [PRIRORA.NetworkTypes.IODevice.DeviceClassification("GPIO box", false)]
    [DeviceSpecification(gpiInputCount: 1, gpiOutputCount: 1)]
    public sealed class GpioBoxDriver : PriroraDanteDeviceDriver
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("GpioBoxDriver");

        public GpioBoxDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }

        public override SeverityTraceSource Trace => trace;
        public override SeverityTraceSource InfoTrace => trace;

        protected override DeviceIOBuilder GetGpiChannelsBuilder() => new GpiLinesBuilder(1, 1);
    }

    internal sealed class GpioBoxDriverFactory : DeviceDriverFactory
    {
        public override DanteDeviceClassification DeviceClassification => GpioBoxClassification.Instance;
        public override Type DeviceType => typeof(GpioBoxDriver);
        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new GpioBoxDriver(host, indexOnHost);
    }

    /// <summary>
    /// The audio server's Dante device layer, set up once as the server does at start-up: DraneNo,
    /// its Dante devices, routing engine, Dante routing, GPI routing and the Dante devices' GPIO
    /// composed by MEF, browsing the stand-in Dante network.
    /// </summary>
    internal static class Dante
    {
        static Dante()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new TraceSource("PcCryptography")));
            GC.KeepAlive(TestAssigner.Instance);
            var server = new Host("Audio server", new DeviceID("audio-server"), new PRIRORA.NetworkTypes.IODevice.Classification("Console"));
            NetManager.Instance.Domains.Register(server);
            NetManager.Instance.LocalId = server.HostID;
            Server = server;
            PRIRORA.DraneNo.Construction.CoreComponentsInitialiser.Init(new PRIRORA.DraneNo.Construction.CoreComponentsInitialiserFactories(
                () => new NoAdapterConfiguration(), () => new AllIpEnabledNetworkAdapterMonitor()));
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(
                () => new ServerEnvironmentConfiguration(), () => new DevicesBehaviourSpecification(), () => null));
        }

        public static readonly Host Server;

        public static readonly Lazy<CompositionContainer> Container = new Lazy<CompositionContainer>(() =>
        {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new GpioBoxDriverFactory());
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(DraneNoEnvironment).Assembly),
                new AssemblyCatalog(typeof(DanteDevicesHost).Assembly),
                new AssemblyCatalog(typeof(Router).Assembly),
                new AssemblyCatalog(typeof(PRIRORA.DanteRouting.DanteAudioSignalStreamer).Assembly),
                new AssemblyCatalog(typeof(PRIRORA.DraneNo.IODevice.Routing.Tracing).Assembly),
                new AssemblyCatalog(typeof(GpiSignalStreamer).Assembly),
                new AssemblyCatalog(typeof(GpioPortDriver).Assembly),
                new TypeCatalog(typeof(ServerEnvironment))));
            container.GetExportedValue<Router>();
            container.GetExportedValues<IServerBootstrapComponent>().ToArray();
            container.GetExportedValue<DraneNoEnvironment>();
            DanteAPI.StartBrowsing();
            return container;
        });

        /// <summary>Waits up to five seconds for the condition.</summary>
        public static bool Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
