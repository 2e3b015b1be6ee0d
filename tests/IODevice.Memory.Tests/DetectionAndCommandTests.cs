using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice.Memory.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using Xunit;

namespace PRIRORA.IODevice.Memory.Tests
{
    public class DetectionAndCommandTests
    {
        private sealed class Board : DevicesHost, IHasMemoryControllers
        {
            public readonly TestController[] Controllers = { new TestController(), new TestController() };
            public Board() { AcceptsAttachments = true; }
            public override int Id => 1;
            public override string BuildDeviceName(DeviceDriverBase deviceDriver) => "Card";
            public int NumberOfControllers => Controllers.Length;
            public MemoryController GetIOMemoryController(int index) => Controllers[index];
        }

        private sealed class Card : DeviceDriverBase, IHandlesAsyncMemoryChanges
        {
            private static readonly SeverityTraceSource trace = new SeverityTraceSource("IODevice.Memory.Tests.Card");
            public MemoryWindow Received;
            public Card(IHostsDevices host) : base(host) { }
            public override SeverityTraceSource Trace => trace;
            public override SeverityTraceSource InfoTrace => trace;
            public override DeviceSettings Settings => new DeviceSettings();
            public override CommunicationsProtocol CommunicationsProtocol => null;
            public override string DeviceId => "card-1";
            public bool HandleMemoryChanged(MemoryWindow memoryWindow) { Received = memoryWindow; return true; }
        }

        private sealed class CardFactory : ICreatesDeviceDrivers
        {
            public Dictionary<Classification, Type> SupportedClassifications { get; } = new Dictionary<Classification, Type>();
            public DeviceDriverBase CreateDeviceDriver(Type deviceType, IHostsDevices host, int indexOnHost) => new Card(host);
        }

        /// <summary>Detects a card by the header id stamped on the first word of its control block.</summary>
        private sealed class Detector : IDetectsDevices
        {
            private readonly ushort headerId;
            public Detector(ushort headerId, ICreatesDeviceDrivers factory) { this.headerId = headerId; DeviceFactory = factory; }
            public ICreatesDeviceDrivers DeviceFactory { get; }
            public bool TryDetectDevice(uint[] controlMemory, uint offsetIntoMemory, ref Type detectedDeviceType)
            {
                if (controlMemory[offsetIntoMemory].GetHeaderId() != headerId) return false;
                detectedDeviceType = typeof(Card);
                return true;
            }
        }

        // The first detector that knows the memory builds the device: it is attached as
        // auto-detected and handed the detected memory; detectors without a factory are skipped.
        [Fact]
        public void DetectedDeviceIsBuiltAttachedAndGivenItsMemory()
        {
            var board = new Board();
            var memory = new uint[MemoryController.MemorySize];
            memory[24] = TestController.Stamp(0)[0];
            var builder = new DetectedDeviceBuilder(board, memory) { MemoryOffset = 24 };
            var factory = new CardFactory();

            var device = builder.DetectAndBuildDevice(new IDetectsDevices[]
                { new Detector(TestController.HeaderId, null), new Detector(0x0099, factory), new Detector(TestController.HeaderId, factory) }, 0);

            var card = Assert.IsType<Card>(device);
            Assert.True(card.WasAutoDetected);
            Assert.Same(card, board.GetDeviceAtIndex(0));
            Assert.Equal(1000u, card.Received.Remaining);
            Assert.Equal(memory[24], card.Received.GetCurrent());
        }

        // MEMory Write and Read work on the connector's controller; the value keeps its low 16 bits.
        [Fact]
        public void MemoryCommandsWriteAndReadAConnector()
        {
            var board = new Board();
            var output = new StringWriter();
            Interp.Instance.AddCmd(new Commands(board).CmdLevel);
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader("MEMory Write 1 0 5 70000\nMEMory Read 1 0 5\n"));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }

            Assert.Empty(board.Controllers[0].Sent);
            Assert.Equal((5, (ushort)4464), (board.Controllers[1].Sent[0].Address, board.Controllers[1].Sent[0].Data[0]));
            Assert.Contains("@5  0012:1170", output.ToString());
        }
    }
}
