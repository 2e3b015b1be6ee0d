using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ValdaRio;

namespace SyncCardTests
{
    /// <summary>
    /// The sync card's USB link in memory: frames the program sends are recorded and answered as the card answers
    /// them; frames the card sends on its own are delivered by the test.
    /// </summary>
    internal sealed class FakeCard : PriroraDeviceCommunication
    {
        private readonly Queue<byte> _rx = new Queue<byte>();
        private readonly List<byte[]> _sent = new List<byte[]>();
        private bool _open;

        /// <summary>The program mode the card reports (2 = main program, 0 = core).</summary>
        public byte Mode = 2;
        public bool EntersMainProgram = true;
        public bool AcceptsDownload = true;

        public FakeCard(string identifier) { Identifier = identifier; }

        public override string Identifier { get; }
        public override string Description => "FT245R USB FIFO";
        public override bool IsOpen => _open;
        public override bool OpenDevice() => _open = true;
        public override bool CloseDevice() { _open = false; return true; }
        public override bool SetBaudRate(uint baudRate) => true;
        public override bool GetNumRxBytes(out uint numRxBytes) { lock (_rx) numRxBytes = (uint)_rx.Count; return true; }
        public override bool GetNumTxBytes(out uint numTxBytes) { numTxBytes = 0; return true; }

        public override bool ReadByteArray(byte[] readBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            lock (_rx)
            {
                numBytesRead = 0;
                while (numBytesRead < numBytesToRead && _rx.Count > 0) readBuffer[numBytesRead++] = _rx.Dequeue();
            }
            return true;
        }

        public override bool SendBuffer(byte[] buffer, uint numBytes, ref uint numBytesSent)
        {
            var frame = buffer.Take((int)numBytes).ToArray();
            lock (_sent) _sent.Add(frame);
            numBytesSent = numBytes;
            Answer(frame[1]);
            return true;
        }

        private void Answer(byte code)
        {
            switch (code)
            {
                case 0x71: if (EntersMainProgram) Mode = 2; break;                       // enable main program
                case 0x70: case 0x74: Deliver(Frame(0xF0, 0x00, 0x15, 0x20, 0x24, Mode)); break; // core status
                case 0x20: Deliver(Frame(0x80, 0x00, 0x16, 0x20, 0x24, Mode)); break;             // main status
                case 0x22: Deliver(Frame(0x82, 0, 0, 0, 0)); break;                               // GPI inputs
                case 0x00: case 0x06: Deliver(Frame(0xFF, 0x00)); break;                          // command / EEPROM ack
                case 0x72: Deliver(Frame(0xFF, (byte)(AcceptsDownload ? 0x01 : 0x00))); break;    // download mode accepted or refused
                case 0x73: Deliver(Frame(0xFF, 0x01)); break;                                     // download accepted
            }
        }

        public void Deliver(params byte[] bytes) { lock (_rx) foreach (var b in bytes) _rx.Enqueue(b); }

        /// <summary>The codes of the frames sent, in order.</summary>
        public byte[] SentCodes() { lock (_sent) return _sent.Select(f => f[1]).ToArray(); }

        /// <summary>The payloads of the frames sent with this code, in order.</summary>
        public List<byte[]> Sent(byte code)
        {
            lock (_sent) return _sent.Where(f => f[1] == code).Select(f => f.Skip(3).Take(f[2]).ToArray()).ToList();
        }

        public void ClearSent() { lock (_sent) _sent.Clear(); }

        /// <summary>A frame as the card sends it: STX, code, payload length, payload, then the sum of all these.</summary>
        public static byte[] Frame(byte code, params byte[] payload)
        {
            var head = new byte[] { 0x02, code, (byte)payload.Length }.Concat(payload).ToArray();
            return head.Concat(new[] { (byte)head.Sum(b => b) }).ToArray();
        }

        public override string GetDebugString(string preamble) => preamble + Identifier;
        public override void ClearIOQueue() { }
        public override bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics) => true;
        public override bool SetFlowControl(FlowControl defaultDeviceFlowControl) => true;
        public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs) => true;
        public override bool SetLatencyTimer(byte defaultLatencyMs) => true;
        public override bool RegisterReceivedEvent(AutoResetEvent receivedDataEvent) => true;
        public override bool Purge() => true;

        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++) Thread.Sleep(10);
        }
    }

    /// <summary>The one assigner the process holds; the card's firmware functions register with it.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }
}
