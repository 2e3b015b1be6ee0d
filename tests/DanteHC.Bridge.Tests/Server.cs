using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.Blacklight;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.AutoAdjustment;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DspIO;
using PRIRORA.DualDomainRouting;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DanteHC.Bridge.Tests
{
    // The audio server's Dante device layer over the stand-in Dante network (as in tests/DanteHC.Driver.Tests'
    // and tests/DualDomainRouting.Tests' set-ups).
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

    /// <summary>The console's environment: its host and its TDM clock.</summary>
    [Export(typeof(ISpecifiesLocalHostEnvironment))]
    public sealed class DeskEnvironment : ISpecifiesLocalHostEnvironment
    {
        public static readonly SampleRateStatus Clock = new SampleRateStatus();
        public HostID LocalHostId => NetManager.Instance.LocalId;
        public SampleRateStatus SampleRateStatus => Clock;
    }

    [Export(typeof(IAnnouncesDeviceTerminalSlotAssignmentChanges))]
    public sealed class NoSlotAssignments : IAnnouncesDeviceTerminalSlotAssignmentChanges
    {
        public event EventHandler<RegistrationEventArgs<Address>> DeviceTerminalSlotAssignmentsChanged { add { } remove { } }
    }

    /// <summary>A control that records what its function shows.</summary>
    internal sealed class Control : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();

        public Control(FunctionId id) : base(id.Name + id.Regular)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
            TestAssigner.Instance.AssignById(this, id, AssignerFunctionLocation.Local);
        }

        public ValueEventArgs Shown => Displays[Displays.Count - 1];
    }

    /// <summary>
    /// The audio server with the Dante HC bridge composed as the server composes it, started over a
    /// DanteHc.config of an older version (unversioned, no outputs): "hc-name" on Blacklight port 1 and
    /// "hc-1" on port 2, both local, 4 dual-domain channels from offset 0.
    /// </summary>
    internal static class Server
    {
        public static readonly string ConfigFile;
        public static readonly CompositionContainer Composition;

        static Server()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetHardwarePlatform(HardwarePlatform.PC);
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            SystemFilePaths.SetProductFileStructure(SystemFilePaths.ProductFileStructure.TempestBroadcast);
            PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new TraceSource("PcCryptography")));
            Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            ConfigFile = System.IO.Path.Combine(SystemFilePaths.ConfigFileDir, "DanteHc.config");
            string Device(int port, string name) => "<DeviceConfiguration><BlacklightPortNumber>" + port + "</BlacklightPortNumber><DeviceName>" + name +
                "</DeviceName><DualDomainChannels><ChannelCount>4</ChannelCount><StartingChannelOffset>0</StartingChannelOffset></DualDomainChannels><Location>Local</Location></DeviceConfiguration>";
            File.WriteAllText(ConfigFile, "<GlobalConfiguration xmlns=\"http://schemas.datacontract.org/2004/07/PRIRORA.DanteHC.Bridge.Config\"><Devices>"
                + Device(1, "hc-name") + Device(2, "hc-1") + "</Devices></GlobalConfiguration>");

            GC.KeepAlive(TestAssigner.Instance);
            var desk = new PRIRORA.IONet.Domains.Host("Desk", new DeviceID("desk-1"), new PRIRORA.NetworkTypes.IODevice.Classification("Console"));
            NetManager.Instance.Domains.Register(desk);
            NetManager.Instance.LocalId = desk.HostID;
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new LocalHostProvider(desk));
            PRIRORA.DraneNo.Construction.CoreComponentsInitialiser.Init(new PRIRORA.DraneNo.Construction.CoreComponentsInitialiserFactories(
                () => new NoAdapterConfiguration(), () => new AllIpEnabledNetworkAdapterMonitor()));
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(
                () => new ServerEnvironmentConfiguration(), () => new DevicesBehaviourSpecification(), () => null));

            PRIRORA.DanteHC.Driver.DriverComposer.ComposeDriver();
            var dante = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(DraneNoEnvironment).Assembly),
                new AssemblyCatalog(typeof(DanteDevicesHost).Assembly),
                new AssemblyCatalog(typeof(PRIRORA.DanteHC.Driver.DriverComposer).Assembly),
                new TypeCatalog(typeof(ServerEnvironment))));
            dante.GetExportedValues<IServerBootstrapComponent>().ToArray();
            dante.GetExportedValue<DraneNoEnvironment>();
            PRIRORA.DanteDotNet.DanteAPI.StartBrowsing();

            Composition = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(HcDevicesConfigurationProvider).Assembly),
                new AssemblyCatalog(typeof(Router).Assembly),
                new AssemblyCatalog(typeof(TdmConnectionsAutoBuilder).Assembly),
                new AssemblyCatalog(typeof(PRIRORA.DraneNo.IODevice.Routing.Construction.StreamingNodeBuilder).Assembly),
                new TypeCatalog(typeof(DspAudioSignalStreamer), typeof(LocalHostBlacklightConnectionFactory), typeof(DanteRoutesReinitialiser),
                    typeof(NoSlotAssignments), typeof(DeskEnvironment))));
            Composition.GetExportedValue<Router>();
            Composition.GetExportedValues<IServerBootstrapComponent>().ToArray();
            // As 046's DanteHcBootstrapComponent imports them at server start.
            Composition.GetExportedValues<PRIRORA.DanteHC.Driver.IDanteHcInitComponent>().ToArray();
            Composition.GetExportedValues<PRIRORA.DraneNo.IODevice.Diagnostics.IDeviceCommand>().ToArray();
        }

        private sealed class LocalHostProvider : IProvidesLocalHost
        {
            public LocalHostProvider(PRIRORA.IONet.Domains.Host host) { LocalHost = host; }
            public PRIRORA.IONet.Domains.Host LocalHost { get; }
        }

        public static GlobalConfiguration Configuration => HcDevicesConfigurationProvider.GlobalConfiguration;

        /// <summary>Puts a Dante HC on the stand-in Dante network.</summary>
        public static void AddHc(string name, byte id)
        {
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            DanteApi.DanteNetwork.Add(new DanteApi.SimDevice { Name = name, DefaultName = "PRIRORA-SysT-DanteHC-" + id, DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x45, id },
                ManufacturerId = manufacturer, ModelId = new byte[] { 0, 0, 0, 0, 0x06, 0x2D, 0x15, 0x11 } });
        }

        public static FunctionId PortFunction(string name, int port) => new FunctionId(name, AssignerRegularity.BlacklightPort, port, 0);

        public static bool Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 10000) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
