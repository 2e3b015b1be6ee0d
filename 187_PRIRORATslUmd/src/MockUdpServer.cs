/*
 * Development-only sender that builds a one-display TSL UMD packet with MessageWriter and
 * broadcasts it over UDP, from a client bound to port 16006 to port 16005. The static constructor
 * checks development mode and binds the socket on first use, before any send.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TslUmd
{
    internal static class MockUdpServer
    {
        /// <summary>
        /// Static field initialisers run before this body, so the client and ports already exist
        /// when the bind happens.
        /// </summary>
        static MockUdpServer()
        {
            PriroraAssert.Assert(ProcessUtil.IsInDevelopmentMode);

            // Bind to any IP and the specified port
            s_udpSenderClient.Client.Bind(new IPEndPoint(IPAddress.Any, s_mockServerSenderPort));
            s_trace.TraceEvent(TraceEventType.Information, 0, "Creating the necessary UDPClient on IpAddress: " + s_udpSenderClient.Client.LocalEndPoint.ToString() + " for the mock TSL UMD server.");
        }

        /// <summary>
        /// Sends with screen control off, all tallies off, brightness 0 and the control flag
        /// cleared. Returns the bytes sent by UdpClient.Send, or 0 when BuildUmdDataPacket returns
        /// null because the display data exceeds 2048 bytes.
        /// </summary>
        internal static int SendMessage(UInt16 screenId, UInt16 displayIndex, bool usingUtf16, string text)
        {
            var version = MessageWriter.BuildVersion();
            var flags = MessageWriter.BuildFlags(usingUtf16, false);
            var screen = MessageWriter.BuildScreen(screenId);

            var displayMsgs = new List<byte[]>();
            var displayControl = MessageWriter.BuildDisplayControlFlags(TallyState.Off, TallyState.Off, TallyState.Off, 0, false);
            var displayMsg = MessageWriter.BuildDisplayMessage(displayIndex, displayControl, usingUtf16, text);
            displayMsgs.Add(displayMsg);

            var displayMessages = MessageWriter.BuildDisplayMessages(displayMsgs);

            var msg = MessageWriter.BuildUmdDataPacket(version, flags, screen, displayMessages);

            if (msg != null)
            {
                return s_udpSenderClient.Send(msg, msg.Length, s_remoteEndPoint);
            }
            return 0;
        } 

        #region PRIVATE

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MockUmdServer", SourceLevels.Information);
        private static readonly int s_mockServerSenderPort= 16006;
        private static readonly int s_broadcastPort = 16005;
        private static readonly UdpClient s_udpSenderClient = new UdpClient(); // we need a separate client for sending packets so could not use the other udp instance.
        /// <summary>
        /// IPAddress.Broadcast is the limited broadcast address 255.255.255.255.
        /// </summary>
        private static readonly IPEndPoint s_remoteEndPoint = new IPEndPoint(IPAddress.Broadcast, s_broadcastPort);

        #endregion
    }
}
