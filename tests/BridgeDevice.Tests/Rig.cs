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
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DualDomainRouting;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Device;
using Xunit;
using DraneNoEnvironment = PRIRORA.DraneNo.DraneNoEnvironment;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.BridgeDevice.Tests
{
    // The audio server's Dante device layer over the stand-in Dante network (as in tests/DualDomainRouting.Tests' Ddr.cs).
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
        public static readonly Id64 Model = new Id64(new byte[] { 0, 0, 0, 0, 0, 0, 0x18, 0x18 });
        public static readonly BridgeClassification Instance = new BridgeClassification();
        private BridgeClassification() : base("Test bridge") { }
        public override IEnumerable<Id64> ModelIds { get { yield return Model; } }
    }

    /// <summary>A bridge device with two power supplies.</summary>
    [DeviceClassification("Test bridge", false)]
    [DeviceSpecification(PsuCount = 2)]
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

    internal sealed class Channels : ISpecifiesDualDomainChannelsConfiguration
    {
        public ushort ChannelCount => 2;
        public ushort StartingChannelOffset => 0;
    }

    internal sealed class DeviceConfiguration : ISpecifiesDualDomainDevice
    {
        public DeviceConfiguration(string name, int port) { DeviceName = name; TdmPortNumber = port; }
        public string DeviceName { get; }
        public int TdmPortNumber { get; }
        public ISpecifiesDualDomainChannelsConfiguration DualDomainChannelsInputConfiguration { get; } = new Channels();
        public ISpecifiesDualDomainChannelsConfiguration DualDomainChannelsOutputConfiguration { get; } = new Channels();
    }

    internal sealed class Configurations : IProvidesDualDomainDevices
    {
        public readonly List<DeviceConfiguration> Devices = new List<DeviceConfiguration>();
        public ISpecifiesDualDomainDevice GetConfigurationAtTdmPortNumber(int tdmPortNumber) => Devices.FirstOrDefault(d => d.TdmPortNumber == tdmPortNumber);
        public ISpecifiesDualDomainDevice GetConfigurationOfDevice(string deviceName) => Devices.FirstOrDefault(d => d.DeviceName == deviceName);
        public event EventHandler ConfigurationChanged { add { } remove { } }
    }

    internal sealed class BridgeChecker : IChecksDetectedDevices
    {
        public bool CheckDevice(DanteDeviceDriver danteDevice) => danteDevice is BridgeDriver;
    }

    internal sealed class BridgeDetector : ConfiguredDeviceDetector
    {
        public BridgeDetector(IProvidesDualDomainDevices devices) : base(devices, DanteDevicesHost.Instance, new BridgeChecker()) { }
    }

    // A bridge's own monitors, as a bridge part (045's Dante HC one) makes them.
    internal sealed class IpAddressesMonitor : DeviceIpAddressesMonitor<DeviceConfiguration>
    {
        public IpAddressesMonitor(ConfiguredDeviceDetector detector) : base(detector, "BridgeIpAddress") { }
    }

    internal sealed class PsuStatusesMonitor : DevicePsuStatusesMonitor<DeviceConfiguration>
    {
        public PsuStatusesMonitor(ConfiguredDeviceDetector detector) : base(detector, "BridgePsuStatus") { }
    }

    /// <summary>The bridge devices' configuration, their detector and monitors, over the stand-in Dante network.</summary>
    internal static class Rig
    {
        public static readonly Configurations Configurations = new Configurations();
        public static readonly BridgeDetector Detector;
        public static readonly CompositionContainer Container;
        private static readonly List<DanteDeviceDriver> Detected = new List<DanteDeviceDriver>();

        static Rig()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new TraceSource("PcCryptography")));
            GC.KeepAlive(TestAssigner.Instance);
            var desk = new PRIRORA.IONet.Domains.Host("Desk", new DeviceID("desk-1"), new PRIRORA.NetworkTypes.IODevice.Classification("Console"));
            NetManager.Instance.Domains.Register(desk);
            NetManager.Instance.LocalId = desk.HostID;
            PRIRORA.DraneNo.Construction.CoreComponentsInitialiser.Init(new PRIRORA.DraneNo.Construction.CoreComponentsInitialiserFactories(
                () => new NoAdapterConfiguration(), () => new AllIpEnabledNetworkAdapterMonitor()));
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(
                () => new ServerEnvironmentConfiguration(), () => new DevicesBehaviourSpecification(), () => null));
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new BridgeDriverFactory());
            var container = Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(DraneNoEnvironment).Assembly),
                new AssemblyCatalog(typeof(DanteDevicesHost).Assembly),
                new TypeCatalog(typeof(ServerEnvironment))));
            container.GetExportedValues<IServerBootstrapComponent>().ToArray();
            container.GetExportedValue<DraneNoEnvironment>();
            PRIRORA.DanteDotNet.DanteAPI.StartBrowsing();
            Detector = new BridgeDetector(Configurations);
            GC.KeepAlive(new IpAddressesMonitor(Detector));
            GC.KeepAlive(new PsuStatusesMonitor(Detector));
            // Subscribed after the monitors, so a device named here has been handled by them.
            Detector.DetectedConfiguredDevice += (s, e) => { lock (Detected) Detected.Add(e.DanteDevice); };
        }

        /// <summary>Puts a bridge on the stand-in Dante network and waits until the monitors have handled its detection.</summary>
        public static DanteDeviceDriver AddBridge(string name, byte id)
        {
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            DanteApi.DanteNetwork.Add(new DanteApi.SimDevice { Name = name, DefaultName = name.ToUpperInvariant(), DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x18, id },
                ManufacturerId = manufacturer, ModelId = BridgeClassification.Model.Bytes });
            DanteDeviceDriver device = null;
            Assert.True(Until(() => { lock (Detected) return (device = Detected.FirstOrDefault(d => d.Name == name)) != null; }));
            return device;
        }

        /// <summary>The bridge function of this name at a TDM port (regular), as the assigner holds it.</summary>
        public static T Function<T>(string name, int port) where T : class =>
            ((IAssignerInternals)PRIRORA.AssignerLib.Assigner.TheAssigner).FindFunctionLocally(new FunctionId(name, AssignerRegularity.BlacklightPort, port, 0)) as T;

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
