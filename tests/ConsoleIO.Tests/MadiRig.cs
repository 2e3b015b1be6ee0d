using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Memory;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.ConsoleIO.Tests
{
    // The DSP card, connector memory and clock that MADI connectors are built over (as in
    // tests/BulkIO.Tests' MadiRig).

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

    public sealed class MadiClock : SampleRateStatus
    {
        public MadiClock(SampleRate rate) { SampleRate = rate; }
    }
}
