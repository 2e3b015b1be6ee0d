using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;
using Xunit;

namespace ValdaRio.Tests
{
    /// <summary>A device link in memory: what is sent is recorded, and what is delivered waits to be read.</summary>
    internal sealed class MemoryDevice : PriroraDeviceCommunication
    {
        private readonly Queue<byte> _rx = new Queue<byte>();
        public readonly List<byte[]> Sent = new List<byte[]>();
        private bool _open;
        /// <summary>The most bytes one read hands back, as a driver that delivers a message in parts.</summary>
        public uint ReadLimit = uint.MaxValue;

        public MemoryDevice(string identifier, string description) { Identifier = identifier; Description = description; }

        public override string Identifier { get; }
        public override string Description { get; }
        public override bool IsOpen => _open;
        public override bool OpenDevice() => _open = true;
        public override bool CloseDevice() { _open = false; return true; }
        public override bool SetBaudRate(uint baudRate) => true;
        public override bool GetNumRxBytes(out uint numRxBytes) { lock (_rx) numRxBytes = (uint)_rx.Count; return true; }
        public override bool GetNumTxBytes(out uint numTxBytes) { numTxBytes = 0; return true; }

        public override bool SendBuffer(byte[] buffer, uint numBytes, ref uint numBytesSent)
        {
            Sent.Add(buffer.Take((int)numBytes).ToArray());
            numBytesSent = numBytes;
            return true;
        }

        public override bool ReadByteArray(byte[] readBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            lock (_rx)
            {
                numBytesRead = 0;
                while (numBytesRead < numBytesToRead && numBytesRead < ReadLimit && _rx.Count > 0) readBuffer[numBytesRead++] = _rx.Dequeue();
            }
            return true;
        }

        public void Deliver(params byte[] bytes) { lock (_rx) foreach (var b in bytes) _rx.Enqueue(b); }

        public override string GetDebugString(string preamble) => preamble + Identifier;
        public override void ClearIOQueue() { }
        public override bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics) => true;
        public override bool SetFlowControl(FlowControl defaultDeviceFlowControl) => true;
        public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs) => true;
        public override bool SetLatencyTimer(byte defaultLatencyMs) => true;
        public override bool RegisterReceivedEvent(AutoResetEvent receivedDataEvent) => true;
        public override bool Purge() => true;

        /// <summary>A frame as the tiles send it: start code, code, length, payload, then the sum of code, length and payload.</summary>
        public static byte[] Frame(byte code, params byte[] payload)
        {
            var crc = (byte)(code + payload.Length + payload.Sum(b => b));
            return new byte[] { 0xFF, code, (byte)payload.Length }.Concat(payload).Concat(new[] { crc }).ToArray();
        }
    }

    internal sealed class MemoryDetector : IDetectsDevices
    {
        public volatile List<PriroraDeviceCommunication> Devices = new List<PriroraDeviceCommunication>();
        public string DetectionType => "Memory";
        public bool LibraryIsPresent() => true;
        public bool GetLibraryVersion(out string libraryVersion) { libraryVersion = "1"; return true; }
        public bool DetectDevices(out List<PriroraDeviceCommunication> devices) { devices = Devices.ToList(); return true; }
    }

    public class ValdaRioTests
    {
        [Fact]
        public void A_reply_is_matched_by_its_code_past_noise_and_other_messages_and_a_bad_checksum_is_a_read_error()
        {
            var device = new MemoryDevice("A1", "Tile");
            var protocol = new PriroraDeviceProtocol(device);
            Assert.True(protocol.Open());
            device.Deliver(new byte[] { 0x00, 0x12 });
            device.Deliver(MemoryDevice.Frame(MessageCodes.USB_GET_IS_TILE, 1));
            device.Deliver(MemoryDevice.Frame(MessageCodes.USB_GET_TILE_ID, 0x34, 0x12));

            var reply = protocol.SendMessageWaitForReply(MessageCodes.USB_GET_TILE_ID);

            Assert.Equal(MessageCodes.USB_GET_TILE_ID, device.Sent.Single()[1]);
            Assert.Equal(MessageCodes.USB_GET_TILE_ID, reply.Code);
            Assert.Equal(new byte[] { 0x34, 0x12 }, reply.PayloadBuffer.Take(reply.PayloadLength));
            RxMessage.Return(reply);

            var bad = MemoryDevice.Frame(MessageCodes.USB_GET_TILE_ID, 7);
            bad[bad.Length - 1]++;
            device.Deliver(bad);
            Assert.Equal(PriroraDeviceProtocol.ReceiveStatus.ReadError, protocol.Receive(1000, out var none));
            Assert.Null(none);
        }

        [Fact]
        public void A_message_read_in_parts_leaves_the_next_message_whole()
        {
            var device = new MemoryDevice("A2", "Tile") { ReadLimit = 2 };
            var protocol = new PriroraDeviceProtocol(device);
            Assert.True(protocol.Open());
            device.Deliver(MemoryDevice.Frame(MessageCodes.USB_GET_TILE_ID, 0x34, 0x12));
            device.Deliver(MemoryDevice.Frame(MessageCodes.USB_GET_IS_TILE, 1, 0));

            Assert.Equal(PriroraDeviceProtocol.ReceiveStatus.Successful, protocol.Receive(1000, out var first));
            Assert.Equal(MessageCodes.USB_GET_TILE_ID, first.Code);
            RxMessage.Return(first);
            Assert.Equal(PriroraDeviceProtocol.ReceiveStatus.Successful, protocol.Receive(1000, out var second));
            Assert.Equal(MessageCodes.USB_GET_IS_TILE, second.Code);
            RxMessage.Return(second);
        }

        [Fact]
        public void Polling_reports_each_present_device_to_its_listeners_and_closes_one_that_vanished()
        {
            var detector = new MemoryDetector();
            var tile = new MemoryDevice("B1", "Tile");
            var card = new MemoryDevice("B2", "SyncCard");
            detector.Devices = new List<PriroraDeviceCommunication> { tile, card };
            var all = new List<string>();
            var syncCards = new List<string>();
            PriroraDeviceDetector.RegisterForAllDeviceInfo(d => { lock (all) all.Add(d.Identifier); });
            PriroraDeviceDetector.RegisterForDeviceInfo("SyncCard", d => { lock (syncCards) syncCards.Add(d.Identifier); });
            PriroraDeviceDetector.RegisterDeviceDetector(detector);
            PriroraDeviceDetector.StartDetection();
            card.OpenDevice();

            PriroraDeviceDetector.PromptRedetection();
            for (int i = 0; i < 300 && !syncCards.Any(); i++) Thread.Sleep(10);
            detector.Devices = new List<PriroraDeviceCommunication> { tile };
            PriroraDeviceDetector.PromptRedetection();
            for (int i = 0; i < 300 && card.IsOpen; i++) Thread.Sleep(10);

            lock (all) Assert.Contains("B1", all);
            lock (syncCards) Assert.Equal("B2", syncCards.Distinct().Single());
            Assert.False(card.IsOpen);
            Assert.Same(tile, PriroraDeviceDetector.DetectSpecificDevice("B1"));
        }
    }
}
