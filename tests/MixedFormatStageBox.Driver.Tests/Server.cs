using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using DanteApi;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.MixedFormatStageBox.Annotations;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MixedFormatStageBox.Driver.Tests
{
    /// <summary>
    /// Two mixed-format box models as their driver parts (001, 070, 071, 082) declare them: one with
    /// analogue inputs (mic on 1 and 2, line gain on the rest), owned GPOs and AES outputs, one with AES
    /// inputs and outputs and GPOs without ownership.
    /// </summary>
    [DeviceClassification("MFSB", false)]
    [PRIRORA.MixedFormatStageBox.Driver.DeviceSpecification(4, 0, new ushort[] { 1, 2 }, true, 2, 2, true, 0, 2, ImplementsPriroraConMonProtocol = true)]
    [DeviceContracts]
    public sealed class BoxDriver : DeviceDriver
    {
        public static readonly byte[] Model = { 0, 0, 0, 0, 0, 0xab, 0x17, 0x90 };
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MixedFormatStageBox.Driver.Tests.BoxDriver");

        public BoxDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }

        public override SeverityTraceSource Trace => trace;
        public override SeverityTraceSource InfoTrace => trace;

        internal sealed class Factory : DriverFactory<BoxDriver>
        {
            public Factory() : base(new Classification("MFSB", Model)) { }
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new BoxDriver(host, indexOnHost);
        }
    }

    [DeviceClassification("MFSB AES", false)]
    [PRIRORA.MixedFormatStageBox.Driver.DeviceSpecification(0, 0, null, false, 0, 2, false, 4, 2, ImplementsPriroraConMonProtocol = true)]
    [DeviceContracts]
    public sealed class AesBoxDriver : DeviceDriver
    {
        public static readonly byte[] Model = { 0, 0, 0, 0, 0, 0xab, 0x17, 0x91 };
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MixedFormatStageBox.Driver.Tests.AesBoxDriver");

        public AesBoxDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }

        public override SeverityTraceSource Trace => trace;
        public override SeverityTraceSource InfoTrace => trace;

        internal sealed class Factory : DriverFactory<AesBoxDriver>
        {
            public Factory() : base(new Classification("MFSB AES", Model)) { }
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new AesBoxDriver(host, indexOnHost);
        }
    }

    internal sealed class Classification : PriroraDeviceClassification
    {
        private readonly Id64 model;

        public Classification(string name, byte[] model) : base(name) { this.model = new Id64(model); }

        public override IEnumerable<Id64> ModelIds { get { yield return model; } }
    }

    /// <summary>The console's configured ownership: this desk owns under a shared name.</summary>
    internal sealed class Desk : IProvidesConfiguredOwnership
    {
        public static readonly Owner Owner = new Owner(new OwnerId(ConfiguredOwnershipProvider.SharedDanteInstanceId), new OwnerName("DESK-1"));
        public static readonly Owner OtherDesk = new Owner(new OwnerId(7), new OwnerName("DESK-2"));

        public bool IsSharedOwnershipSupported => true;
        public string OwnershipName => "DESK-1";
        public bool IsOwnershipShared => true;
        public bool IsActiveOwner => true;
        public event EventHandler OwnershipNameChanged { add { } remove { } }
        public event EventHandler IsOwnershipSharedChanged { add { } remove { } }
        public event EventHandler IsActiveOwnerChanged { add { } remove { } }
    }

    /// <summary>
    /// A mixed-format box on the stand-in Dante network. What the console sends it, it keeps (the stand-in's
    /// ControlMessages), read back here by the vendor decoder; what it reports, it composes as the box does
    /// and hands to the vendor handler as the ConMon client does.
    /// </summary>
    internal sealed class Box
    {
        public static readonly CommsContract Agreed = CommsContract.BuildWithHighestSupportedProtocolVersion(PRIRORA.MixedFormatStageBox.ContractVersions.InitialVersion);

        /// <summary>The vendor id of the console's messages to its boxes (others are Audinate's own).</summary>
        private static readonly byte[] Vendor = { 83, 83, 76, 0, 0, 0, 0, 0 };

        public readonly SimDevice Device;
        private readonly byte id;

        public Box(string name, byte id, byte[] model)
        {
            this.id = id;
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            Device = new SimDevice { Name = name, DefaultName = "MFSB-" + id, DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x12, id }, ManufacturerId = manufacturer, ModelId = model };
            DanteNetwork.Add(Device);
        }

        public static ParameterStateCollection Channel(ParameterId parameter, uint channel, object state) =>
            new ParameterStateCollection(parameter, new[] { new ParameterChannelData(channel, state) });

        public static ParameterStateCollection Owner(DomainId domain, uint channel, Owner owner) =>
            new ParameterStateCollection(ParameterId.Owner, new[] { new OwnershipDomainData(new Domain(domain, channel, 0), owner) });

        /// <summary>The box's bulk status: the states given, then the bulk status marker.</summary>
        public void ReportBulkStatus(params ParameterStateCollection[] states)
        {
            OperationContainer.Instance.TryGetOperation(typeof(UpdateParameterOperation), out var operation);
            var all = states.Concat(new[] { new ParameterStateCollection(ParameterId.BulkStatus, new ParameterData[0]) }).ToArray();
            var body = MessageComposer.Instance.ComposeMessagePayloads(operation, new Arguments(Result.Update, all) { CommsContract = Agreed }, true).Single().Data;
            Receive(body, id);
        }

        /// <summary>The states the console has asked the box to set, decoded, oldest first.</summary>
        public ParameterStateCollection[] SetsTaken()
        {
            SimControlMessage[] taken;
            lock (Device.ControlMessages) taken = Device.ControlMessages.ToArray();
            return taken.Where(m => m.VendorId.Take(3).SequenceEqual(Vendor.Take(3))).Select(m => Decode(m.Body)).Where(a => a.Result == Result.Set).SelectMany(a => a.ParameterStates).ToArray();
        }

        public object[] SetsOf(ParameterId parameter, uint channel) =>
            SetsTaken().Where(s => s.ParameterId == parameter).SelectMany(s => s.States).OfType<ParameterChannelData>()
                .Where(d => d.Channel == channel).Select(d => d.State).ToArray();

        /// <summary>The domains whose owner the console has asked the box to set.</summary>
        public Domain[] OwnersSet() =>
            SetsTaken().Where(s => s.ParameterId == ParameterId.Owner).SelectMany(s => s.States).OfType<OwnershipDomainData>().Select(d => d.Domain).ToArray();

        /// <summary>A control message from a box, as the ConMon client hands it to the vendor handler.</summary>
        private static unsafe void Receive(byte[] body, byte idByte)
        {
            var head = Vendor.Concat(new byte[] { 0, 0, 0, 0, 0, 0, 0x12, idByte })
                .Concat(BitConverter.GetBytes((ushort)0)).Concat(BitConverter.GetBytes((ushort)body.Length)).ToArray();
            fixed (byte* h = head)
            fixed (byte* b = body)
            {
                var message = typeof(RxMessage).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[] { new IntPtr(h), new IntPtr(b) });
                typeof(MessageHandler).GetMethod("HandleControlMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MessageHandler.Instance, new[] { message });
            }
        }

        /// <summary>A message the box took, read back by the vendor handler (from an id no device has, so no device takes it).</summary>
        private static Arguments Decode(byte[] body)
        {
            Instruction decoded = null;
            EventHandler<InstructionEventArgs> take = (s, e) => decoded = e.Instruction;
            MessageHandler.Instance.ReceivedInstruction += take;
            try { Receive(body, 0); }
            finally { MessageHandler.Instance.ReceivedInstruction -= take; }
            return decoded.OperationArguments;
        }
    }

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

    /// <summary>The audio server's start-up of its Dante device layer, with the mixed-format driver composed as the server composes it.</summary>
    internal static class Server
    {
        static Server()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new TraceSource("PcCryptography")));
            GC.KeepAlive(TestAssigner.Instance);
            ConfiguredOwnershipProvider.Instance.RegisterProvider(new Desk());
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
            // As the server composes the mixed-format driver, then each model's driver part its own.
            DriverComposer.ComposeDriver();
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(new BoxDriver.Factory(), new AesBoxDriver.Factory());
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
            typeof(DevicesHost).GetProperty("NetworkStatus").SetValue(DanteDevicesHost.Instance, NetworkStatus.Online);
            return environment;
        });

        /// <summary>The driver of the named box, once its IO is built and it is online.</summary>
        public static DeviceDriver Online(string name)
        {
            Assert.NotNull(Environment.Value);
            DeviceDriver driver = null;
            Assert.True(Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DeviceDriver>()
                .FirstOrDefault(d => d.Name == name && d.DeviceIODriversReady && d.IsOnline)) != null),
                string.Join(" | ", DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>().Select(d => d.Name + " " + d.GetType().Name + " " + d.DeviceIODriversReady + " " + d.IsOnline + " " + d.IsIntegrated)));
            return driver;
        }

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
