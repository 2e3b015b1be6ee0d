using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace PRIRORA.AudioServer.SystemTime
{
    /// <summary>The time of an NTP server, asked for as a simple NTP client does (RFC 4330).</summary>
    internal static class SntpClient
    {
        private const int NtpPort = 123;
        private const int PacketLength = 48;
        private const int TransmitTimestampOffset = 40;
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The server's transmit time, in UTC. Throws when the server does not answer within the timeout or answers
        /// with less than an NTP packet.
        /// </summary>
        public static DateTime QueryUtc(string server, int timeoutMilliseconds)
        {
            var request = new byte[PacketLength];
            // Leap indicator 0, version 3, mode 3 (client).
            request[0] = 0x1B;
            using (var udp = new UdpClient())
            {
                udp.Client.ReceiveTimeout = timeoutMilliseconds;
                udp.Connect(server, NtpPort);
                udp.Send(request, request.Length);
                IPEndPoint remote = null;
                byte[] reply = udp.Receive(ref remote);
                if (reply.Length < PacketLength)
                {
                    throw new InvalidDataException("The NTP reply holds " + reply.Length + " bytes.");
                }
                ulong seconds = ReadBigEndian(reply, TransmitTimestampOffset);
                ulong fraction = ReadBigEndian(reply, TransmitTimestampOffset + 4);
                return NtpEpoch.AddMilliseconds(seconds * 1000 + fraction * 1000 / 0x100000000UL);
            }
        }

        private static ulong ReadBigEndian(byte[] buffer, int offset)
        {
            return (ulong)buffer[offset] << 24 | (ulong)buffer[offset + 1] << 16 | (ulong)buffer[offset + 2] << 8 | buffer[offset + 3];
        }
    }
}
