using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.SystemCapabilities;
using PRIRORA.BroadcastOfflineConfig;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.OfflineConfig;
using PRIRORA.OfflineConfig.Network;
using PRIRORA.OfflineConfig.Network.Data;
using PRIRORA.OfflineConfig.Network.Serializers;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace BroadcastOfflineConfig.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>Where the console's physical model function stands: the setting the surface element reads.</summary>
    internal sealed class PhysicalModelFunction : AssignerFunction
    {
        public PhysicalModelFunction() : base("ConsolePhysicalModel", AssignerRegularity.Global, 0, 0, DisplayAs.Text) { }

        protected override void Input(ValueEventArgs e) { }
    }

    internal sealed class CountingStep : IPostSnapshotLoadConfigurationStep
    {
        public int Runs;

        public void Configure(NetManager netManager) => Runs++;
    }

    [OfflineConfigElement("Plain")]
    internal sealed class PlainElement : ConfigElement<string>
    {
        public PlainElement() : base(new MementoSerializer(new Xml())) { }

        protected override void LoadSnapshot(string snapshot) { }

        protected override string TakeSnapshot() => null;
    }

    internal sealed class UnattributedElement : ConfigElement<string>
    {
        public UnattributedElement() : base(new MementoSerializer(new Xml())) { }

        protected override void LoadSnapshot(string snapshot) { }

        protected override string TakeSnapshot() => null;
    }

    /// <summary>
    /// The offline config elements as the programs make them: the audio server's through its bootstrap composition,
    /// the surface's one by hand, in a data folder of their own (clear of the files other test assemblies keep under
    /// TempestBroadcast) and with the console's physical model function in the assigner.
    /// </summary>
    internal static class Elements
    {
        public static readonly IOfflineConfigServiceCallback[] Server;
        public static readonly IOfflineConfigServiceCallback IoDatabase, TempestEngine, Surface;
        public static readonly PhysicalModelFunction PhysicalModelSetting;

        static Elements()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            SystemFilePaths.SetProductFileStructure(SystemFilePaths.ProductFileStructure.Exercises);
            Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            File.Delete(Path.Combine(SystemFilePaths.ConfigFileDir, "DanteHc.config"));
            GC.KeepAlive(TestAssigner.Instance);
            PhysicalModelSetting = new PhysicalModelFunction();
            new PhysicalModelSettingViewer();

            var composition = new CompositionContainer(new AssemblyCatalog(typeof(ConfigElement<>).Assembly));
            var initialiser = (InitComponentImporter<IOfflineConfigServiceCallback>)composition.GetExportedValue<IServerBootstrapComponent>();
            Server = initialiser.Components.ToArray();
            IoDatabase = Server.Single(element => element.GetName() == "I/O Database");
            TempestEngine = Server.Single(element => element.GetName() == "Tempest Engine Config");
            Surface = new SurfaceConfigElement();
        }
    }

    public class OfflineConfigElementTests
    {
        [Fact]
        public void The_server_bootstrap_brings_in_its_io_database_and_engine_elements_each_named_with_its_file_extension()
        {
            Assert.Equal(new[] { ("I/O Database", "iodb"), ("Tempest Engine Config", "tengcfg") },
                Elements.Server.Select(element => (element.GetName(), element.GetFileExtension())).OrderBy(pair => pair.Item1));
            Assert.Equal(("Surface Config", "tilecfg"), (Elements.Surface.GetName(), Elements.Surface.GetFileExtension()));
        }

        /// <summary>
        /// Mono's duplex TCP channel does not carry the service's request-reply calls back to the elements (the
        /// reply is mixed with the clients' keep-alives), so the service's exports and imports are not run here.
        /// </summary>
        [Fact]
        public void Each_element_subscribes_to_the_servers_offline_config_service_under_its_data_type()
        {
            GC.KeepAlive(Elements.Server);
            var service = new OfflineConfigService();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47771, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var host = new SingletonManagedService<IOfflineConfigService>(service, new Binding[] { DefaultBindings.MakeLargeMessageTcpBinding() }))
            using (var server = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                host.OpenService();
                server.StartDiscovering(NetworkComponentType.AudioServer);
                server.MakeDiscoverable();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.BroadcastControlSurface);

                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (service.GetSubscribedClientTypes().Count < 3 && DateTime.UtcNow < deadline) { Thread.Sleep(100); }
                Assert.Equal("AudioDatabase TempestEngine ControlSurface", string.Join(" ", service.GetSubscribedClientTypes().OrderBy(type => type)));
            }
        }

        [Fact]
        public void The_io_database_element_exports_the_networks_hosts_and_loading_them_back_runs_the_post_snapshot_steps()
        {
            var host = new Host("Stagebox", new DeviceID("sb-1"), new Classification("Stagebox"));
            NetManager.Instance.Domains.Register(host);
            var step = new CountingStep();
            NetManager.Instance.RegisterPostSnapshotLoadConfigurationStep(step);

            Memento memento = Elements.IoDatabase.Export();
            var exported = new MementoSerializer(new DataContracts()).Deserialize<Snapshot>(memento);
            Assert.Contains(exported.Hosts, entry => entry.Name == "Stagebox" && entry.HostID == host.HostID);

            Assert.True(Elements.IoDatabase.Import(memento));
            Assert.Equal(1, step.Runs);
            NetManager.Instance.Snapshotter.GetCurrentSnapshot(out ulong version);
            Assert.Equal(version, NetManager.Instance.Snapshotter.SnapshotId);
        }

        [Fact]
        public void The_engine_element_exports_the_system_model_and_dante_hc_devices_and_importing_them_sets_both_again()
        {
            var systemModel = Singleton<SystemModel>.Instance;
            var danteHc = HcDevicesConfigurationProvider.GlobalConfiguration;
            systemModel.SetModel(Model.L2);
            danteHc.OverwriteWith(new Dictionary<int, DeviceConfiguration>
            {
                [1] = new DeviceConfiguration(1, "hc-1", Location.Local, new DualDomainChannelsConfiguration(4), new DualDomainChannelsConfiguration(4)),
            });
            Memento memento = Elements.TempestEngine.Export();

            systemModel.SetModel(Model.T2);
            danteHc.OverwriteWith(new Dictionary<int, DeviceConfiguration>());
            Assert.True(Elements.TempestEngine.Import(memento));
            Assert.Equal(Model.L2, systemModel.CurrentModel);
            Assert.Equal("hc-1", danteHc.GetConfigurationAtBlacklightPortNumber(1).DeviceName);

            // Saved without a model or a Dante HC configuration, a snapshot loads and keeps the current ones.
            var neither = new Memento(Encoding.UTF8.GetBytes(
                "<TempestEngineSnapshot xmlns=\"http://schemas.datacontract.org/2004/07/PRIRORA.BroadcastOfflineConfig\" " +
                "xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><DanteHcConfiguration i:nil=\"true\"/>" +
                "<SystemModel>Unspecified</SystemModel></TempestEngineSnapshot>"));
            Assert.True(Elements.TempestEngine.Import(neither));
            Assert.Equal(Model.L2, systemModel.CurrentModel);
            Assert.Single(danteHc.DevicesByPortNumber);
        }

        [Fact]
        public void The_surface_element_writes_a_tempest_surfaces_layout_as_onyx_which_it_exports_once_loaded_and_refuses_one_without_tiles()
        {
            Elements.PhysicalModelSetting.SendToDisplays(new EnumValueEventArgs<PhysicalModel>(PhysicalModel.Tempest));
            var xml = new MementoSerializer(new Xml());
            var tiles = new[] { new TileConfig(TileType.Fader500, "2014", 1, 4, AssignerRegularity.Channel, 0, "Fader Tile 1") };
            var screens = new[] { new ScreenConfig(ScreenType.Main, 0, 4) };

            Assert.True(Elements.Surface.Import(xml.Serialize(new ConsoleHardwareConfig(tiles, screens, null))));
            string file = Path.Combine(SystemFilePaths.ConfigFileDir, "HardwareConfiguration_Onyx.xml");
            Assert.Equal(new[] { file }, Directory.GetFiles(SystemFilePaths.ConfigFileDir, "HardwareConfiguration_*.xml"));
            ConsoleHardwareConfigStore.LoadHardwareConfigFile();
            var exported = xml.Deserialize<ConsoleHardwareConfig>(Elements.Surface.Export());
            Assert.Equal("Fader Tile 1", exported.Tiles.Single().Name);

            File.Delete(file);
            Assert.False(Elements.Surface.Import(xml.Serialize(new ConsoleHardwareConfig(new TileConfig[0], screens, null))));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void An_io_database_snapshot_without_hosts_loads_nothing_and_its_import_fails()
        {
            var noHosts = new Memento(Encoding.UTF8.GetBytes(
                "<Snapshot xmlns=\"http://schemas.datacontract.org/2004/07/PRIRORA.IONet\" " +
                "xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><Hosts i:nil=\"true\"/></Snapshot>"));
            Assert.False(Elements.IoDatabase.Import(noHosts));
        }

        [Fact]
        public void No_memento_or_one_that_cannot_be_read_is_refused_by_every_element_and_loads_nothing()
        {
            var step = new CountingStep();
            NetManager.Instance.RegisterPostSnapshotLoadConfigurationStep(step);
            var garbage = new Memento(Encoding.UTF8.GetBytes("not a snapshot"));
            foreach (var element in new[] { Elements.IoDatabase, Elements.TempestEngine, Elements.Surface })
            {
                Assert.False(element.Import(null));
                Assert.False(element.Import(garbage));
            }
            Assert.Equal(0, step.Runs);
        }

        [Fact]
        public void An_element_without_an_extension_files_as_cfg_one_with_no_snapshot_exports_nothing_and_one_without_the_attribute_cannot_be_made()
        {
            IOfflineConfigServiceCallback plain = new PlainElement();
            Assert.Equal(("Plain", "cfg"), (plain.GetName(), plain.GetFileExtension()));
            Assert.Null(plain.Export());
            Assert.Throws<InvalidOperationException>(() => new UnattributedElement());
        }
    }
}
