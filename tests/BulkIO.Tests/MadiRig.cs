using System.Collections.Generic;
using System.Linq;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Memory;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.BulkIO.Tests
{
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

    /// <summary>The DSP card whose IO the MADI connectors carry: IO number n is the card's nth input and output.</summary>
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

    /// <summary>The MADI cards' clock.</summary>
    public sealed class MadiClock : SampleRateStatus
    {
        public MadiClock(SampleRate rate) { SampleRate = rate; }
        public void Set(SampleRate rate) => SampleRate = rate;
    }

    /// <summary>A card of MADI ports, built as the MADI buffer card (111) builds its ports.</summary>
    public sealed class MadiCard : MadiPortRangeDriver
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("BulkIO.Tests.MadiCard");

        public MadiCard(int index, IEnumerable<MadiConnector> connectors)
            : base(index, connectors.Select((connector, position) =>
                new MainDspCorePrimaryMadiPortDriver(new MadiPortNetDomains(connector, position), null) { IndexOnHost = position }))
        {
        }

        public override string ShortClassification => "MADI";
        public override SeverityTraceSource Trace => trace;

        public MainDspCorePrimaryMadiPortDriver Port(int index) => (MainDspCorePrimaryMadiPortDriver)GetPrimaryMadiPort((uint)index);
    }

    /// <summary>The audio server's environment: its IO net and DSP IO registry.</summary>
    public sealed class ServerEnvironment : IEnvironment
    {
        public ServerEnvironment(bool withDspIo = true)
        {
            Services.Register(NetManager.Instance);
            if (withDspIo) { Services.Register(DspIoRegistry.Instance); }
        }

        public Container Services { get; } = new Container();
    }

    /// <summary>The console's host in the IO net with the sub host the MADI ports join.</summary>
    public sealed class MadiFixture
    {
        public MadiFixture()
        {
            var host = new Host("Console", new DeviceID("bulkio-console"), new Classification("Console"));
            NetManager.Instance.Domains.Register(host);
            SubHost = new SubHost(host, 7, "MADI");
            NetManager.Instance.Domains.Register(SubHost);
        }

        public SubHost SubHost { get; }

        public static DomainsManager Domains => NetManager.Instance.Domains;

        /// <summary>MADI connectors with the given indices (each process uses an index once), their status indices the same.</summary>
        public static MadiConnector[] Connectors(MadiClock clock, params int[] indices) =>
            MadiConnector.CreateRange(indices, indices, indices, clock, new ConnectorMemories(), new DspCard());

        public static bool IsPublished(Domain domain) => Domains.GetDomain(domain.Address) == domain;
    }
}
