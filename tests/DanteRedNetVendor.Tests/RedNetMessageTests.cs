using System;
using System.Linq;
using System.Reflection;
using DanteFacade.ConMon;
using PRIRORA.DanteRedNetVendor.Implementation;
using PRIRORA.DanteRedNetVendor.Implementation.Messaging;
using Xunit;

namespace DanteRedNetVendor.Tests
{
    public class EncodingTests
    {
        static byte[] Payload(TxMessage m) => m.Payload.Data;

        [Fact]
        public void StatusRequest_IsABareBigEndianHeaderWithNoDestination()
        {
            var m = MessageComposer.Instance.ComposeStatusRequest("test");

            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0 }, Payload(m));
            Assert.Equal("5265646e65740000", m.VendorId.ToString());
            Assert.Equal(string.Empty, m.DestinationDeviceName);
        }

        [Fact]
        public void ChannelCommand_IsAnMp8rCommandAddressedToTheDevice()
        {
            var m = MessageComposer.Instance.ComposeChannelCommand(Constants.Command.SetChannelPhantom, 3, 1, "test", "MP8R-1");

            Assert.Equal(new byte[] { 0, 0, 0, 32, 0, 0, 0, 6, 0, 0, 0, 8, 0, 0, 0, 0, 12, 0, 3, 1, 0, 0, 0, 0 }, Payload(m));
            Assert.Equal("MP8R-1", m.DestinationDeviceName);
        }

        [Fact]
        public void DeviceCommand_SendsItsValueBigEndian_AndAnActionSendsZeroData()
        {
            var command = MessageComposer.Instance.ComposeDeviceCommand(Constants.Command.SetTrimHeadroom, 300, "test", "MP8R-1");
            var action = MessageComposer.Instance.ComposeDeviceAction(Constants.Command.ClearOvers, "test", "MP8R-1");

            Assert.Equal(new byte[] { 5, 0, 1, 0x2C, 0, 0, 0, 0 }, Payload(command).Skip(16));
            Assert.Equal(new byte[] { 4, 0, 0, 0, 0, 0, 0, 0 }, Payload(action).Skip(16));
        }
    }

    public class DecodingTests
    {
        static readonly byte[] SourceId = { 1, 2, 3, 4, 5, 6, 7, 8 };

        static byte[] BigEndian(params uint[] values) => values.SelectMany(v => BitConverter.GetBytes(v).Reverse()).ToArray();

        static byte[] BigEndian16(params ushort[] values) => values.SelectMany(v => BitConverter.GetBytes(v).Reverse()).ToArray();

        /// <summary>A received message as the ConMon client builds it from the native head (vendor id, source id, type, body size) and body.</summary>
        static unsafe RxMessage Received(byte[] body)
        {
            var head = new byte[] { 82, 101, 100, 110, 101, 116, 0, 0 }.Concat(SourceId).Concat(BitConverter.GetBytes((ushort)0)).Concat(BitConverter.GetBytes((ushort)body.Length)).ToArray();
            var ctor = typeof(RxMessage).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single();
            fixed (byte* h = head)
            fixed (byte* b = body)
            {
                return (RxMessage)ctor.Invoke(new object[] { new IntPtr(h), new IntPtr(b) });
            }
        }

        static MessageEventArgs Handle(byte[] body, ChannelType? monitoringChannel = null)
        {
            MessageEventArgs received = null;
            EventHandler<MessageEventArgs> handler = (s, e) => received = e;
            MessageHandler.Instance.ReceivedMessage += handler;
            try
            {
                var message = Received(body);
                if (monitoringChannel == null)
                    Invoke("HandleControlMessage", message);
                else
                    Invoke("HandleMonitoringMessage", message, monitoringChannel.Value, ChannelDirection.TX);
            }
            finally
            {
                MessageHandler.Instance.ReceivedMessage -= handler;
            }
            return received;
        }

        static void Invoke(string name, params object[] args)
        {
            try
            {
                typeof(MessageHandler).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MessageHandler.Instance, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static byte[] UnitChangeBody()
        {
            var blocks = Enumerable.Range(0, 8).SelectMany(i => BigEndian16((ushort)(i == 1 ? -3 : i), (ushort)(1000 + i))
                .Concat(new byte[] { 10, (byte)(i == 7 ? 1 : 0), 12, 13, 14, 0xFE, 16 }).Concat(new byte[5]));
            return blocks.Concat(BigEndian(5)).Concat(BigEndian16(0, 0, 0, 0, 0, 0, 0, 0x0102))
                .Concat(new byte[] { 21, 22, 23, 24, 25, 26, 27, 28 }).Concat(new byte[4]).ToArray();
        }

        [Fact]
        public void UnitChange_DecodesEightSixteenByteChannelBlocksAndTheUnitState()
        {
            var args = Assert.IsType<UnitChangeMessageEventArgs>(Handle(BigEndian(160, 3, 8, 42).Concat(UnitChangeBody()).ToArray()));

            Assert.Equal(Constants.Type.UnitChange, args.Header.Type);
            Assert.Equal(Constants.Unit.Mp8R, args.Header.Unit);
            Assert.Equal(42u, args.Header.Sequence);
            Assert.Equal("0102030405060708", args.DeviceId.ToString());
            Assert.Equal(ChannelType.Control, args.ChannelType);
            Assert.Equal(ChannelDirection.RX, args.Direction);
            var body = args.Body;
            Assert.Equal(8, body.NumberOfChannels);
            Assert.Equal(-3, body.ChannelBlocks[1].Gain);
            Assert.Equal(1007, body.ChannelBlocks[7].HwGain);
            Assert.Equal(1, body.ChannelBlocks[7].Phantom);
            Assert.Equal(-2, body.ChannelBlocks[7].GainTrim);
            Assert.Equal(16, body.ChannelBlocks[7].EnableTrim);
            Assert.Equal(5u, body.SelectedChannel);
            Assert.Equal(0x0102, body.ChannelDiffs[7]);
            Assert.Equal(21, body.TestLeds);
            Assert.Equal(28, body.FpLocked);
        }

        [Fact]
        public void CommandReply_GivesCommandArgs()
        {
            var args = Assert.IsType<CommandMessageEventArgs>(Handle(BigEndian(32, 6, 8, 1).Concat(new byte[] { 9, 1, 0x01, 0x2C, 1, 7, 0, 0 }).ToArray()));

            Assert.Equal(32u, args.Header.Size);
        }

        [Fact]
        public void OtherTypes_GiveOnlyTheHeader_OnTheMonitoringChannelTheyCameOn()
        {
            var args = Handle(BigEndian(0, 7, 8, 2), ChannelType.Status);

            Assert.Equal(typeof(MessageEventArgs), args.GetType());
            Assert.Equal(Constants.Type.Unknown, args.Header.Type);
            Assert.Equal(ChannelType.Status, args.ChannelType);
            Assert.Equal(ChannelDirection.TX, args.Direction);
        }

        [Fact]
        public void TruncatedUnitChange_Throws()
        {
            Assert.ThrowsAny<Exception>(() => Handle(BigEndian(160, 3, 8, 1).Concat(new byte[20]).ToArray()));
        }
    }
}
