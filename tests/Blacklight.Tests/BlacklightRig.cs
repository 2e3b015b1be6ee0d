using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Memory;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight.Tests
{
    /// <summary>A DSP card input and output as the engine (013) gives them.</summary>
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

    public sealed class DspCard : IHasIndexedIO
    {
        public CoreInput[] GetIndexedInputs(int startIndex, int count) =>
            Enumerable.Range(startIndex, count).Select(uId => (CoreInput)new CardInput(uId)).ToArray();

        public CoreOutput[] GetIndexedOutputs(int startIndex, int count) =>
            Enumerable.Range(startIndex, count).Select(uId => (CoreOutput)new CardOutput(uId)).ToArray();
    }

    public sealed class ConnectorMemories : IHasMemoryControllers
    {
        private sealed class ConnectorMemory : MemoryController
        {
            public ConnectorMemory(int index) : base(index, 2) { }
            protected override void SendValidatedData(int daisyChainIndex, int address, ushort[] data) { }
        }

        public int NumberOfControllers => 64;
        public MemoryController GetIOMemoryController(int index) => new ConnectorMemory(index);
    }

    /// <summary>The Blacklight card's clock, which its MADI connectors follow too.</summary>
    public sealed class Clock : SampleRateStatus
    {
        public Clock(SampleRate rate) { SampleRate = rate; }
        public void Set(SampleRate rate) => SampleRate = rate;
    }

    public sealed class Environment : IBlacklightEnvironment
    {
        public Clock Clock { get; } = new Clock(SampleRate.Rate48KHZ);
        SampleRateStatus IBlacklightEnvironment.SampleRateStatus => Clock;
    }

    /// <summary>The audio engine's reports of the Blacklight hardware (013).</summary>
    public sealed class Hardware : IAnnouncesBlacklightHardwareStatusChanges
    {
        public event EventHandler<BlacklightDeviceStatusEventArgs> BlacklightDeviceStatusChanged;

        public void Report(int portIndex, uint lowerVer, HcDeviceType hcType = HcDeviceType.None, RedundancyRank rank = RedundancyRank.Main)
        {
            var status = new BlacklightDeviceStatus { DspCoreRedundancyRank = rank, BlacklightPortIndex = portIndex };
            status.ForceDeviceType(lowerVer, 0, hcType);
            BlacklightDeviceStatusChanged?.Invoke(this, new BlacklightDeviceStatusEventArgs(status));
        }
    }

    /// <summary>The configured device type of each port, as the setup menu gives it.</summary>
    public sealed class Configuration : ISpecifiesConfiguredDeviceTypes
    {
        public event EventHandler DeviceTypesByPortNumberChanged;
        public Dictionary<uint, BlacklightDeviceType> DeviceTypeByPortNumber { get; } = new Dictionary<uint, BlacklightDeviceType>();

        public void Set(uint portNumber, BlacklightDeviceType type)
        {
            DeviceTypeByPortNumber[portNumber] = type;
            DeviceTypesByPortNumberChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class ServerEnvironment : IEnvironment
    {
        public ServerEnvironment()
        {
            Services.Register(NetManager.Instance);
            Services.Register(DspIoRegistry.Instance);
        }

        public Container Services { get; } = new Container();
    }

    /// <summary>
    /// The Blacklight card of a redundant DSP core: four ports of eight MADI connectors each, their drivers
    /// built as the Blacklight controller (017) builds them, and the updates handler started on the
    /// hardware's reports. Port drivers register process-wide, so they are built once.
    /// </summary>
    public sealed class BlacklightFixture
    {
        public BlacklightFixture()
        {
            var container = new CompositionContainer(new AssemblyCatalog(typeof(BlacklightPortDriversManager).Assembly));
            container.ComposeExportedValue<IBlacklightEnvironment>(Environment);
            container.ComposeExportedValue<ISpecifiesConfiguredDeviceTypes>(Configuration);
            Manager = container.GetExportedValue<BlacklightPortDriversManager>();
            ConnectionFactory = container.GetExportedValue<LocalHostBlacklightConnectionFactory>();

            var connectors = MadiConnector.CreateRange(Enumerable.Range(0, 32), Enumerable.Range(0, 32), Enumerable.Range(0, 32),
                Environment.Clock, new ConnectorMemories(), new DspCard());
            Manager.CreateAllBlacklightPortDrivers(Enumerable.Range(0, 4).ToDictionary(port => port,
                port => new BlacklightPortNetDomains(connectors.Skip(port * 8).Take(8).Select((connector, i) => new MadiPortNetDomains(connector, i)))));

            // The MADI ports of each main core port join the IO net, one sub host for each Blacklight port, before the
            // configured device types are applied.
            var host = new Host("Console", new DeviceID("blacklight-console"), new Classification("Console"));
            NetManager.Instance.Domains.Register(host);
            for (var port = 0; port < 4; port++)
            {
                var subHost = new SubHost(host, (ushort)(3 + port), "Blacklight port " + (port + 1));
                NetManager.Instance.Domains.Register(subHost);
                foreach (var madiPort in Main(port).MadiOnBlacklight.PrimaryMadiPortDrivers.Cast<MainDspCorePrimaryMadiPortDriver>())
                {
                    madiPort.IntegrateIntoEnvironment(new ServerEnvironment(), subHost);
                }
            }
            container.GetExportedValue<ConfiguredDeviceTypesApplier>().ApplyConfiguredDeviceTypesToPorts(Manager.AllPrimaryBlacklightPortDrivers);

            BlacklightDeviceDetectionAnnouncer.Instance.SetHardwareStatusChangeAnnouncer(Hardware);
            Updates = new BlacklightPortUpdatesHandler(Manager, BlacklightDeviceDetectionAnnouncer.Instance);
            Updates.SignalLockUpdateHandler.StatusCount = 16;
            Updates.StartHandlingUpdates();
        }

        public Environment Environment { get; } = new Environment();
        public Hardware Hardware { get; } = new Hardware();
        public Configuration Configuration { get; } = new Configuration();
        public BlacklightPortDriversManager Manager { get; }
        public LocalHostBlacklightConnectionFactory ConnectionFactory { get; }
        public BlacklightPortUpdatesHandler Updates { get; }

        public PrimaryBlacklightPortDriver Main(int port) =>
            Manager.AllPrimaryBlacklightPortDrivers.Single(p => p.IndexInRange == port && p.DspCoreRedundancyRank == RedundancyRank.Main);

        public BlacklightPortDriver Backup(int port) =>
            Manager.AllBlacklightPortDrivers.Single(p => p is SecondaryBlacklightPortDriver && p.IndexInRange == port && p.DspCoreRedundancyRank == RedundancyRank.Main);

        public static bool IsPublished(Domain domain) => NetManager.Instance.Domains.GetDomain(domain.Address) == domain;
    }
}
