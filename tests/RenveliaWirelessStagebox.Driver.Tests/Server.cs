using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenveliaWirelessStagebox.Driver.Tests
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

    /// <summary>The audio server's start-up of its Dante device layer, with the wireless receivers' drivers composed as the server composes them (TrimmedHub).</summary>
    internal static class Server
    {
        static Server()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new TraceSource("PcCryptography")));
            GC.KeepAlive(TestAssigner.Instance);
            var server = new PRIRORA.IONet.Domains.Host("Audio server", new DeviceID("audio-server"), new PRIRORA.NetworkTypes.IODevice.Classification("Console"));
            NetManager.Instance.Domains.Register(server);
            NetManager.Instance.LocalId = server.HostID;
            PRIRORA.DraneNo.Construction.CoreComponentsInitialiser.Init(new PRIRORA.DraneNo.Construction.CoreComponentsInitialiserFactories(
                () => new NoAdapterConfiguration(), () => new AllIpEnabledNetworkAdapterMonitor()));
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(
                () => new ServerEnvironmentConfiguration(), () => new DevicesBehaviourSpecification(), () => null));
        }

        public static readonly Lazy<DraneNoEnvironment> Environment = new Lazy<DraneNoEnvironment>(() =>
        {
            PRIRORA.RenveliaWirelessStagebox.Driver.DriverComposer.ComposeDriver();
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(DraneNoEnvironment).Assembly),
                new AssemblyCatalog(typeof(DanteDevicesHost).Assembly),
                new TypeCatalog(typeof(ServerEnvironment))));
            container.GetExportedValues<IServerBootstrapComponent>().ToArray();
            // No adapters are configured here, so the Dante browse is started as the bootstrap starts it once they are.
            DraneNoEnvironment environment = container.GetExportedValue<DraneNoEnvironment>();
            PRIRORA.DanteDotNet.DanteAPI.StartBrowsing();
            // Nothing in the Dante device layer sets its devices host online (178 leaves it Initializing);
            // the drivers' online state needs it, so it is set as that start would.
            typeof(PRIRORA.IODevice.DevicesHost).GetProperty("NetworkStatus").SetValue(DanteDevicesHost.Instance, PRIRORA.IONet.NetworkStatus.Online);
            return environment;
        });

        /// <summary>Waits up to ten seconds for the condition.</summary>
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
