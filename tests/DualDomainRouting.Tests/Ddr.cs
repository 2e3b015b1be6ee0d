using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using PRIRORA.AssignerLib;
using PRIRORA.Blacklight;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.AutoAdjustment;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DspIO;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Device;
using Xunit;
using DraneNoEnvironment = PRIRORA.DraneNo.DraneNoEnvironment;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DualDomainRouting.Tests
{
    // The audio server's Dante device layer (as in tests/DraneNo.IODevice.Tests' Dante.cs).
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }
        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
    {
        public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
        public event EventHandler SpecificationBecameReady { add { } remove { } }
        public bool SpecificationIsReady => false;
        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;
    }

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

    [Export(typeof(IEnvironment))]
    public sealed class ServerEnvironment : IEnvironment
    {
        public ServerEnvironment() { Services.Register(NetManager.Instance); }
        public Container Services { get; } = new Container();
    }

    internal sealed class BridgeClassification : PriroraDeviceClassification
    {
        public static readonly Id64 Model = new Id64(new byte[] { 0, 0, 0, 0, 0, 0, 0x64, 0x64 });
        public static readonly BridgeClassification Instance = new BridgeClassification();
        private BridgeClassification() : base("Test bridge") { }
        public override IEnumerable<Id64> ModelIds { get { yield return Model; } }
    }

    [DeviceClassification("Test bridge", false)]
    public sealed class BridgeDriver : PriroraDanteDeviceDriver
    {
        private static readonly PRIRORA.Severity.SeverityTraceSource trace = new PRIRORA.Severity.SeverityTraceSource("BridgeDriver");
        public BridgeDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }
        public override PRIRORA.Severity.SeverityTraceSource Trace => trace;
        public override PRIRORA.Severity.SeverityTraceSource InfoTrace => trace;
    }

    internal sealed class BridgeDriverFactory : DeviceDriverFactory
    {
        public override DanteDeviceClassification DeviceClassification => BridgeClassification.Instance;
        public override Type DeviceType => typeof(BridgeDriver);
        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new BridgeDriver(host, indexOnHost);
    }

    internal sealed class LocalHostProvider : IProvidesLocalHost
    {
        public Host LocalHost { get; set; }
    }

    public sealed class DeskClock : SampleRateStatus
    {
        public void Set(SampleRate rate) => SampleRate = rate;
    }

    /// <summary>The console's environment: its host and its TDM clock.</summary>
    [Export(typeof(ISpecifiesLocalHostEnvironment))]
    public sealed class DeskEnvironment : ISpecifiesLocalHostEnvironment
    {
        public HostID LocalHostId => NetManager.Instance.LocalId;
        public SampleRateStatus SampleRateStatus => Ddr.Clock;
    }

    /// <summary>No terminal slot assignments are announced here (181 announces them in the server).</summary>
    [Export(typeof(IAnnouncesDeviceTerminalSlotAssignmentChanges))]
    public sealed class NoSlotAssignments : IAnnouncesDeviceTerminalSlotAssignmentChanges
    {
        public event EventHandler<RegistrationEventArgs<Address>> DeviceTerminalSlotAssignmentsChanged { add { } remove { } }
    }

    /// <summary>A bridge whose Dante bandwidth is one channel each way (its streaming node is not registered).</summary>
    public sealed class OneChannelBridge : DeviceResourcesUsageReporter
    {
        public OneChannelBridge(DeviceDualDomainRoutesReporter routes, DanteRoutesReinitialiser reinitialiser) : base(routes, reinitialiser) { }
        public override uint MaximumBandwidth => 1;
    }

    [Export(typeof(IProvidesResourcesUsageReportersForAggregation))]
    public sealed class BridgeUsage : IProvidesResourcesUsageReportersForAggregation, IProvidesHostId
    {
        [ImportingConstructor]
        private BridgeUsage(DanteRoutesReinitialiser reinitialiser)
        {
            Reporters = new IReportsDualDomainDeviceResourcesUsage[] { new OneChannelBridge(new DeviceDualDomainRoutesReporter(this), reinitialiser) };
        }

        public IEnumerable<IReportsDualDomainDeviceResourcesUsage> Reporters { get; }
        public HostID HostId => Ddr.Stage.HostID;
        public event EventHandler HostIdChanged { add { } remove { } }
    }

    internal static class Ddr
    {
        public static readonly DeskClock Clock = new DeskClock();

        /// <summary>The console: the local host.</summary>
        public static readonly Host Desk = new Host("Desk", new DeviceID("desk-1"), new Classification("Console"));

        /// <summary>A Dante device out on the network, beyond the bridge.</summary>
        public static readonly Host Stage = new Host("Stage", new DeviceID("stage-1"), new Classification("Dante device"));

        static Ddr()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new TraceSource("PcCryptography")));
            GC.KeepAlive(TestAssigner.Instance);
            NetManager.Instance.Domains.Register(Desk);
            NetManager.Instance.LocalId = Desk.HostID;
            NetManager.Instance.Domains.Register(Stage);
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new LocalHostProvider { LocalHost = Desk });
            Clock.Set(SampleRate.Rate48KHZ);
            Desk.AudioSampleRate = Stage.AudioSampleRate = SampleRate.Rate48KHZ;
            PRIRORA.DraneNo.Construction.CoreComponentsInitialiser.Init(new PRIRORA.DraneNo.Construction.CoreComponentsInitialiserFactories(
                () => new NoAdapterConfiguration(), () => new AllIpEnabledNetworkAdapterMonitor()));
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(
                () => new ServerEnvironmentConfiguration(), () => new DevicesBehaviourSpecification(), () => null));
        }

        /// <summary>The Dante devices, browsing the stand-in Dante network.</summary>
        public static readonly Lazy<DraneNoEnvironment> Dante = new Lazy<DraneNoEnvironment>(() =>
        {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new BridgeDriverFactory());
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(DraneNoEnvironment).Assembly),
                new AssemblyCatalog(typeof(DanteDevicesHost).Assembly),
                new TypeCatalog(typeof(ServerEnvironment))));
            container.GetExportedValues<IServerBootstrapComponent>().ToArray();
            var environment = container.GetExportedValue<DraneNoEnvironment>();
            PRIRORA.DanteDotNet.DanteAPI.StartBrowsing();
            return environment;
        });

        /// <summary>
        /// The console's router with the dual-domain routing parts, composed by MEF as the server
        /// does, and the Blacklight TDM link and DSP streamer the TDM connections are built over.
        /// </summary>
        public static readonly Lazy<CompositionContainer> Routing = new Lazy<CompositionContainer>(() =>
        {
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(Router).Assembly),
                new AssemblyCatalog(typeof(TdmConnectionsAutoBuilder).Assembly),
                new TypeCatalog(typeof(DspAudioSignalStreamer), typeof(LocalHostBlacklightConnectionFactory), typeof(DanteRoutesReinitialiser),
                    typeof(NoSlotAssignments), typeof(BridgeUsage), typeof(DeskEnvironment))));
            container.GetExportedValue<Router>();
            container.GetExportedValues<IServerBootstrapComponent>().ToArray();
            return container;
        });

        /// <summary>Puts a bridge on the stand-in Dante network.</summary>
        public static void AddBridge(string name, byte id)
        {
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            DanteApi.DanteNetwork.Add(new DanteApi.SimDevice { Name = name, DefaultName = name.ToUpperInvariant(), DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, id },
                ManufacturerId = manufacturer, ModelId = BridgeClassification.Model.Bytes });
        }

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
