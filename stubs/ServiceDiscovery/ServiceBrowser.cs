// Stand-in for the DNS service discovery library that DraneNo's ServiceDiscoveryManager browses
// with: a browse sends one multicast DNS question (PTR) per service type for each interface it is
// given and traces the answers that come back before the timeout. The questions leave through the
// address of setting ServiceDiscovery.InterfaceAddress (default 127.0.0.1, this machine); settings
// ServiceDiscovery.MulticastAddress and ServiceDiscovery.Port (default 224.0.0.251, 5353) say
// where they go.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ServiceDiscovery
{
    public class ServiceBrowser
    {
        private static TraceSource traceSource = new TraceSource("ServiceDiscovery");

        public static void SetTraceSource(TraceSource source)
        {
            traceSource = source ?? traceSource;
        }

        /// <summary>
        /// Asks for the instances of each service type once for each interface given, through the
        /// configured interface address, and waits up to the timeout for answers.
        /// </summary>
        public void Browse(int[] interfaceIndices, string[] serviceTypes, int timeoutMilliseconds)
        {
            var destination = new IPEndPoint(
                IPAddress.Parse(ConfigurationManager.AppSettings["ServiceDiscovery.MulticastAddress"] ?? "224.0.0.251"),
                int.Parse(ConfigurationManager.AppSettings["ServiceDiscovery.Port"] ?? "5353"));
            var interfaceAddress = IPAddress.Parse(
                ConfigurationManager.AppSettings["ServiceDiscovery.InterfaceAddress"] ?? "127.0.0.1");
            var sockets = new List<Socket>();
            try
            {
                foreach (int index in interfaceIndices ?? new int[0])
                {
                    var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    sockets.Add(socket);
                    socket.Bind(new IPEndPoint(interfaceAddress, 0));
                    socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface,
                        interfaceAddress.GetAddressBytes());
                    foreach (string serviceType in serviceTypes)
                    {
                        socket.SendTo(BuildQuestion(serviceType), destination);
                    }
                }
                var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
                var buffer = new byte[9000];
                while (sockets.Count > 0)
                {
                    int remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0) break;
                    var readable = new List<Socket>(sockets);
                    Socket.Select(readable, null, null, remaining * 1000);
                    foreach (Socket socket in readable)
                    {
                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int length = socket.ReceiveFrom(buffer, ref from);
                        if (length >= 12)
                        {
                            traceSource.TraceEvent(TraceEventType.Verbose, 0, "{0} answered with {1} records",
                                from, (buffer[6] << 8) | buffer[7]);
                        }
                    }
                }
            }
            catch (SocketException exception)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Service browse failed: {0}", exception.Message);
            }
            finally
            {
                sockets.ForEach(socket => socket.Close());
            }
        }

        /// <summary>A DNS query with one PTR question for "serviceType.local".</summary>
        private static byte[] BuildQuestion(string serviceType)
        {
            var packet = new List<byte> { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0 };
            foreach (string label in (serviceType.TrimEnd('.') + ".local").Split('.'))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(label);
                packet.Add((byte)bytes.Length);
                packet.AddRange(bytes);
            }
            packet.AddRange(new byte[] { 0, 0, 12, 0, 1 });
            return packet.ToArray();
        }
    }
}
