using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.WelveZo.Device;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DraneNo.IODevice.Tests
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

    /// <summary>A Prirora stage box model, as its driver part would declare it.</summary>
    internal sealed class StageBoxClassification : PriroraDeviceClassification
    {
        public static readonly Id64 Model = new Id64(new byte[] { 0, 0, 0, 0, 0, 0, 0x16, 0x12 });

        public static readonly StageBoxClassification Instance = new StageBoxClassification();

        private StageBoxClassification() : base("Test stage box") { }

        public override IEnumerable<Id64> ModelIds { get { yield return Model; } }
    }

    [DeviceSpecification(PsuCount = 1)]
    public sealed class StageBoxDriver : PriroraDanteDeviceDriver
    {
        private static readonly PRIRORA.Severity.SeverityTraceSource trace = new PRIRORA.Severity.SeverityTraceSource("StageBoxDriver");

        public StageBoxDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }

        public override PRIRORA.Severity.SeverityTraceSource Trace => trace;
        public override PRIRORA.Severity.SeverityTraceSource InfoTrace => trace;
    }

    internal sealed class StageBoxDriverFactory : DeviceDriverFactory
    {
        public override DanteDeviceClassification DeviceClassification => StageBoxClassification.Instance;
        public override Type DeviceType => typeof(StageBoxDriver);
        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new StageBoxDriver(host, indexOnHost);
    }

    internal static class Dante
    {
        static Dante()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new TraceSource("PcCryptography")));
            GC.KeepAlive(TestAssigner.Instance);
            // The server's own host on the I/O network, from which it reaches its devices.
            var server = new PRIRORA.IONet.Domains.Host("Audio server", new DeviceID("audio-server"), new PRIRORA.NetworkTypes.IODevice.Classification("Console"));
            NetManager.Instance.Domains.Register(server);
            NetManager.Instance.LocalId = server.HostID;
            // As the audio server does at start-up.
            PRIRORA.DraneNo.Construction.CoreComponentsInitialiser.Init(new PRIRORA.DraneNo.Construction.CoreComponentsInitialiserFactories(
                () => new NoAdapterConfiguration(), () => new AllIpEnabledNetworkAdapterMonitor()));
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(
                () => new ServerEnvironmentConfiguration(), () => new DevicesBehaviourSpecification(), () => null));
        }

        /// <summary>
        /// The audio server's composition, done once: DraneNo and its Dante device layer with the
        /// server's environment, the stage box driver registered as its driver part registers it.
        /// </summary>
        public static readonly Lazy<DraneNoEnvironment> Environment = new Lazy<DraneNoEnvironment>(() =>
        {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new StageBoxDriverFactory());
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(DraneNoEnvironment).Assembly),
                new AssemblyCatalog(typeof(DanteDevicesHost).Assembly),
                new TypeCatalog(typeof(ServerEnvironment))));
            container.GetExportedValues<IServerBootstrapComponent>().ToArray();
            return container.GetExportedValue<DraneNoEnvironment>();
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
