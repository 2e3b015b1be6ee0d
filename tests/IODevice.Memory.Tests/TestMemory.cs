using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.IODevice.Memory;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.Memory.Tests
{
    /// <summary>A device's control memory: what is sent to it is stored and reported back, stamped with its header id.</summary>
    internal sealed class TestController : MemoryController
    {
        public const ushort HeaderId = 0x0012;
        public readonly List<(int Address, ushort[] Data)> Sent = new List<(int, ushort[])>();

        public TestController(int daisyChainCount = 1) : base(0, daisyChainCount) { }

        protected override void SendValidatedData(int daisyChainIndex, int address, ushort[] data)
        {
            Sent.Add((address, data));
            DeviceWrites(daisyChainIndex, address, data);
        }

        /// <summary>The device changes its own memory.</summary>
        public void DeviceWrites(int daisyChainIndex, int address, params ushort[] data)
            => UpdateMemory(daisyChainIndex, address, data.Length, Stamp(data));

        public ushort Word(int address) => GetMemory(0, address, 1)[0].GetWord();

        public static uint[] Stamp(params ushort[] words) => words.Select(w => (uint)w << 16 | HeaderId).ToArray();
    }

    /// <summary>A block of 32 words at offset 16 of a controller's memory.</summary>
    internal sealed class TestBlock : IMemoryContext, BlockOfMemory.IContext
    {
        public const uint Offset = 16;
        private readonly ReaderWriter readerWriter;

        public TestBlock(MemoryController controller, bool canWrite = true)
        {
            MemoryController = controller;
            CanWriteToMemory = canWrite;
            readerWriter = new ReaderWriter(this);
        }

        public SeverityTraceSource Trace { get; } = new SeverityTraceSource("IODevice.Memory.Tests");
        public Encoding TextEncoding => Encoding.Unicode;
        public uint BlockSize => 32;
        public uint BlockOffset => Offset;
        public MemoryController MemoryController { get; }
        public IDaisyChainable DaisyChainElement => null;
        public bool CanWriteToMemory { get; }
        public IReadsMemory MemoryReader => readerWriter;
        public IWritesMemory MemoryWriter => readerWriter;
        public ReaderWriter ReaderWriter => readerWriter;
    }
}
