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
using PRIRORA.RoutingEngine.Streaming;
using Xunit;

namespace PRIRORA.Madi.Tests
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

    /// <summary>The DSP card whose IO the MADI connectors carry.</summary>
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
    }

    /// <summary>
    /// The console as the audio server sets it up: its host is the local host of the IO net, and
    /// MEF composes the MADI parts with the DSP IO and routing engine parts.
    /// </summary>
    public sealed class MadiFixture
    {
        public MadiFixture()
        {
            Host = new Host("Console", new DeviceID("madi-console"), new Classification("Console"));
            NetManager.Instance.Domains.Register(Host);
            NetManager.Instance.LocalId = Host.HostID;
            Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(MadiBufferCardDriver).Assembly),
                new AssemblyCatalog(typeof(DspAudioSignalStreamer).Assembly),
                new AssemblyCatalog(typeof(SignalTypeStreamerRegistry).Assembly)));
            // The DSP signal router routes over the router, which comes first.
            Container.GetExportedValue<PRIRORA.RoutingEngine.Router>();
        }

        public Host Host { get; }

        public CompositionContainer Container { get; }

        /// <summary>MADI connectors with the given indices (each process uses an index once).</summary>
        public static MadiConnector[] Connectors(params int[] indices) =>
            MadiConnector.CreateRange(indices, indices, indices, new MadiClock(SampleRate.Rate48KHZ), new ConnectorMemories(), new DspCard());
    }

    [CollectionDefinition("Madi")]
    public sealed class MadiCollection : ICollectionFixture<MadiFixture> { }
}
