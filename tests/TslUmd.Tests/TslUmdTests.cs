using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.IONet.Labelling;
using Xunit;

namespace PRIRORA.TslUmd.Tests
{
    /// <summary>
    /// TSL UMD packets built as the mock server builds them, read by the message handler into the
    /// Tsl labelling system; the handler's screen id and DLE setting are shared, so the tests run
    /// one after another.
    /// </summary>
    public class TslUmdTests
    {
        private static byte[] Packet(ushort screenId, ushort displayIndex, bool usingUtf16, string text)
        {
            var displayControl = MessageWriter.BuildDisplayControlFlags(TallyState.Red, TallyState.Off, TallyState.Green, 3, false);
            var displayMessages = MessageWriter.BuildDisplayMessages(new List<byte[]>
            {
                MessageWriter.BuildDisplayMessage(displayIndex, displayControl, usingUtf16, text),
            });
            return MessageWriter.BuildUmdDataPacket(MessageWriter.BuildVersion(), MessageWriter.BuildFlags(usingUtf16, false),
                MessageWriter.BuildScreen(screenId), displayMessages);
        }

        private static string LabelText(ushort index) =>
            LabellingManager.Instance.TryGetLabel(LabellingSystemId.Tsl, index, out var label) ? label.Name : null;

        // A packet for this screen or for every screen labels its display index; one for another
        // screen, or framed with DLE STX when none is expected (and the reverse), is dropped.
        [Fact]
        public void LabelsTheDisplaysOfPacketsForThisScreenInTheExpectedFraming()
        {
            TslUmdMessageHandler.SetScreenId(7);
            TslUmdMessageHandler.MessageHandler(Packet(7, 10, false, "CAM 1"));
            TslUmdMessageHandler.MessageHandler(Packet(0xFFFF, 11, true, "Kamera \u00e9"));
            TslUmdMessageHandler.MessageHandler(Packet(8, 12, false, "other screen"));
            TslUmdMessageHandler.MessageHandler(new byte[] { 0xFE, 0x02 }.Concat(Packet(7, 13, false, "framed")).ToArray());

            TslUmdMessageHandler.SetExpectingToReceiveDle(true);
            TslUmdMessageHandler.MessageHandler(Packet(7, 14, false, "unframed"));
            TslUmdMessageHandler.MessageHandler(new byte[] { 0xFE, 0x02 }.Concat(Packet(7, 15, false, "VT 2")).ToArray());
            TslUmdMessageHandler.SetExpectingToReceiveDle(false);
            TslUmdMessageHandler.SetScreenId(0);

            Assert.Equal("CAM 1", LabelText(10));
            Assert.Equal("Kamera \u00e9", LabelText(11));
            Assert.Null(LabelText(12));
            Assert.Null(LabelText(13));
            Assert.Null(LabelText(14));
            Assert.Equal("VT 2", LabelText(15));
        }

        // Over TCP each packet follows DLE STX, and a 254 in it is sent twice; the client hands
        // the packet to the handler, which labels the display.
        [Fact]
        public void ReadsDleStxFramedPacketsFromATcpStream()
        {
            var client = new TslUmdTcpClient(null, "test");
            client.SetReceivedPacketHandler(TslUmdMessageHandler.MessageHandler);
            var stream = new List<byte>();
            foreach (var packet in new[] { Packet(0, 254, false, "MIC 1"), Packet(0, 1, false, "next") })
            {
                stream.AddRange(new byte[] { 0xFE, 0x02 });
                stream.AddRange(packet.SelectMany(b => b == 0xFE ? new byte[] { 0xFE, 0xFE } : new[] { b }));
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var sender = new TcpClient())
                {
                    sender.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using (var receiver = listener.AcceptTcpClient())
                    {
                        receiver.ReceiveTimeout = 10000;
                        sender.GetStream().Write(stream.ToArray(), 0, stream.Count);
                        sender.Client.Shutdown(SocketShutdown.Send);
                        client.TranslateTcpPacketsToUmdMessages(receiver);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }

            Assert.Equal("MIC 1", LabelText(254));
        }

        // A packet labels its display once its PBC count of bytes has arrived, while the sender
        // keeps the connection open and sends nothing more.
        [Fact]
        public void LabelsAPacketOnceItHasFullyArrivedOnAnOpenConnection()
        {
            var client = new TslUmdTcpClient(null, "test");
            client.SetReceivedPacketHandler(TslUmdMessageHandler.MessageHandler);
            var stream = new byte[] { 0xFE, 0x02 }
                .Concat(Packet(0, 40, false, "PGM").SelectMany(b => b == 0xFE ? new byte[] { 0xFE, 0xFE } : new[] { b })).ToArray();

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var sender = new TcpClient())
                {
                    sender.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using (var receiver = listener.AcceptTcpClient())
                    {
                        var reader = new Thread(() => client.TranslateTcpPacketsToUmdMessages(receiver));
                        reader.Start();
                        sender.GetStream().Write(stream, 0, stream.Length);
                        var deadline = DateTime.UtcNow.AddSeconds(10);
                        while (LabelText(40) == null && DateTime.UtcNow < deadline)
                        {
                            Thread.Sleep(20);
                        }
                        var label = LabelText(40);

                        sender.Client.Shutdown(SocketShutdown.Send);
                        reader.Join(10000);
                        Assert.Equal("PGM", label);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
