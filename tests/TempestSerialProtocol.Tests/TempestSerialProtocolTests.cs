using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SerialFramework;
using Xunit;

// The message pools and their outstanding counts are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.TempestSerialProtocol.Tests
{
    // Loops sent frames back to the receive side; a read with too few bytes waiting fails as a timeout would.
    public class LoopbackDriver : CommsDriver
    {
        public readonly Queue<byte> Wire = new Queue<byte>();
        public override bool IsRunning => true;
        public override bool Open(string deviceId) => true;
        public override bool Close() => true;
        public override bool Flush() => true;
        public override bool SendMessage(SerialFramework.TxMessage txMessage)
        {
            foreach (byte b in txMessage.Buffer.Take(txMessage.Length))
                Wire.Enqueue(b);
            return true;
        }
        protected override bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutSeconds = 0)
        {
            if (Wire.Count < numBytesToRead)
                return false;
            for (int i = 0; i < numBytesToRead; i++)
                dataBuffer[i] = Wire.Dequeue();
            return true;
        }
    }

    public class ProtocolTests
    {
        private readonly LoopbackDriver driver = new LoopbackDriver();
        private readonly Connection connection;

        public ProtocolTests() { connection = new Connection("TILE1", driver); }

        private void Put(params byte[] bytes) { foreach (byte b in bytes) driver.Wire.Enqueue(b); }

        [Fact]
        public void SentMessage_IsFramedWithStartCodeLengthAndChecksum_AndReceivedBack()
        {
            TxMessage tx = TxMessage.Allocate(0x10);
            tx.AddByte(0x80);
            tx.AddByte(0x90);
            tx.End();
            Assert.True(connection.Send(tx));
            TxMessage.Return(tx);

            Assert.Equal(new byte[] { 0xFF, 0x10, 0x02, 0x80, 0x90, 0x22 }, driver.Wire.ToArray());

            RxMessage rx = connection.Receive(1);
            Assert.Equal(0x10, rx.Code);
            Assert.Equal(2, rx.PayloadLength);
            Assert.Equal(0x80, rx.GetByte());
            Assert.Equal(0x90, rx.GetByte());
            RxMessage.Return(rx);
        }

        [Fact]
        public void Receive_DropsBytesBeforeTheStartCode()
        {
            Put(0x01, 0x22, 0xFF, 0x05, 0x01, 0x07, 0x0D);

            RxMessage rx = connection.Receive(1);
            Assert.Equal(0x05, rx.Code);
            Assert.Equal(0x07, rx.GetByte());
            RxMessage.Return(rx);
        }

        [Fact]
        public void Receive_TakesTheLargestPayload()
        {
            Put(0xFF, 0x10, 0xFF);
            Put(Enumerable.Repeat((byte)1, 255).ToArray());
            Put(0x0E); // 0x10 + 0xFF + 255 = 0x20E

            RxMessage rx = connection.Receive(1);
            Assert.NotNull(rx);
            Assert.Equal(255, rx.PayloadLength);
            RxMessage.Return(rx);
        }

        [Theory]
        [InlineData(new byte[] { 0xFF, 0x05, 0x01, 0x07, 0x0E })] // checksum off by one
        [InlineData(new byte[] { 0xFF, 0x05, 0x02, 0x07 })]       // payload cut short
        [InlineData(new byte[] { 0x01, 0x02 })]                   // no start code before the timeout
        public void Receive_BadOrShortFrame_GivesNull(byte[] wire)
        {
            Put(wire);
            Assert.Null(connection.Receive(1));
        }

        [Fact]
        public void AllocateRaw_SendsTheBytesAsGiven()
        {
            TxMessage tx = TxMessage.AllocateRaw(new byte[] { 0x42, 0x43 });
            connection.Send(tx);
            TxMessage.Return(tx);

            Assert.Equal(new byte[] { 0x42, 0x43 }, driver.Wire.ToArray());
        }

        [Fact]
        public void AllocateCountCommand_ShowsMessagesOutstanding()
        {
            TxMessage tx = TxMessage.Allocate(1);
            var cmd = (Cmd)Interp.Instance.FindOrAddLevel("TxMessage").FindCmd("AllocateCount");
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { cmd.Call(); }
            finally { Console.SetOut(console); TxMessage.Return(tx); }

            Assert.StartsWith("1 TxMessages currently allocated.", output.ToString());
        }
    }
}
