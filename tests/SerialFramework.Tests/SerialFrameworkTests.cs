using System;
using System.IO;
using PRIRORA.UtilsLib.MemoryPool;
using Xunit;

namespace PRIRORA.SerialFramework.Tests
{
    // Frames laid out as the protocols over this framework build them: start code, code, length, payload.
    public class FrameTx : TxMessage
    {
        public FrameTx() : this(false) { }
        public FrameTx(bool crcSkipStartCode) : base(8, crcSkipStartCode) { }
    }

    public class FrameRx : RxMessage
    {
        public FrameRx() : base(3, 8, 1, 2) { }
    }

    public class TxMessageTests
    {
        private static FrameTx Frame(bool crcSkipStartCode)
        {
            var tx = new FrameTx(crcSkipStartCode);
            tx.AddByte(0x02);
            tx.AddByte(0x10);
            tx.AddByte(0);
            tx.AddUShort(0xFFFF);
            tx.End();
            return tx;
        }

        [Theory]
        [InlineData(false, 0x12)] // 02+10+02+ff+ff = 0x212, wraps to 0x12
        [InlineData(true, 0x10)]  // start code left out
        public void End_WritesPayloadLengthAndAdditiveChecksum(bool crcSkipStartCode, byte crc)
        {
            FrameTx tx = Frame(crcSkipStartCode);

            Assert.Equal(6, tx.Length);
            Assert.Equal(new byte[] { 0x02, 0x10, 0x02, 0xFF, 0xFF, crc }, new ArraySegment<byte>(tx.Buffer, 0, 6));
            Assert.Equal("02 10 02 | ff ff | 12 ", Frame(false).ToString());
        }

        [Fact]
        public void ReturnedToPool_ComesBackRewound()
        {
            var pool = new MemoryPool<FrameTx>(true);
            FrameTx tx = pool.Get();
            tx.AddInt(7);
            pool.Free(tx);

            FrameTx again = pool.Get();
            Assert.Same(tx, again);
            Assert.Equal(0, again.Length);
            again.AddByte(0x02);
            Assert.Equal(1, again.Length);
        }

        [Fact]
        public void WritingPastTheBuffer_Throws()
        {
            var tx = new FrameTx();
            tx.AddInt(1);
            tx.AddInt(2);
            Assert.Throws<NotSupportedException>(() => tx.AddByte(3));
        }
    }

    public class RxMessageTests
    {
        private static FrameRx Received(params byte[] payload)
        {
            var rx = new FrameRx();
            new byte[] { 0x02, 0x21, (byte)(payload.Length - 1) }.CopyTo(rx.HeaderBuffer, 0);
            payload.CopyTo(rx.PayloadBuffer, 0);
            return rx;
        }

        [Fact]
        public void Getters_ReadHeaderFieldsAndPayloadInOrder()
        {
            FrameRx rx = Received(0x34, 0x12, 0x12, 0x34, (byte)'o', (byte)'k', 0, 0x99);

            Assert.Equal(0x02, rx.StartCode);
            Assert.Equal(0x21, rx.Code);
            Assert.Equal(7, rx.PayloadLength);
            Assert.Equal(0x1234, rx.GetUShort());
            Assert.Equal(0x1234, rx.GetUShortBigEndian());
            Assert.Equal("ok", rx.GetString());
            Assert.Equal(0x99, rx.GetByte());

            rx.Reset();
            Assert.Equal(0x34, rx.GetByte());
            Assert.Equal("02 21 07 | 34 12 12 34 6f 6b 00 | 99 ", rx.ToString());
        }

        [Fact]
        public void ReadingPastThePayload_Throws()
        {
            FrameRx rx = Received(1, 1, 1, 1, 1, 1, 1, 1);
            Assert.Throws<EndOfStreamException>(() => rx.GetString());
        }
    }
}
