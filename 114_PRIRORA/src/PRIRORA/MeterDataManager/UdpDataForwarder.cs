/*
 * Sends byte buffers as UDP datagrams to one fixed address and port, without waiting for
 * completion. The constructor connects a UdpClient to that endpoint, so each send needs no
 * address. SendData starts an asynchronous send and ForwardCallback completes it. Errors from both
 * are traced through a throttler shared by all instances. Close sets the client field to null
 * before closing, so later sends and pending callbacks see null and skip their work.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterDataManager
{
    class UdpMeterDataSender
    {
        static private readonly SeverityTraceSource s_trace = new SeverityTraceSource("UdpDataForwarder");

        /// <summary>
        /// Static, so error traces from all senders together are thinned by one throttler.
        /// </summary>
        private static readonly HotThrottler s_eventSourceCreationThrottler = new HotThrottler(.05, 1000, 0.5);

        private UdpClient m_udpclient;

        public UdpMeterDataSender(string Destination, int port)
        {
            // Parsed outside the try block, so a malformed address string throws out of the
            // constructor instead of being logged.
            IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(Destination), port);
            try
            {
                m_udpclient = new UdpClient();
                // Lets the local socket share an address with other sockets.
                m_udpclient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Connecting a UDP socket only fixes its default destination. If this throws, the
                // client stays set but unconnected, and SendData then skips it.
                m_udpclient.Connect(endpoint);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "UdpDataForwarder exception: {0}", ex);
            }
        }
        public void SendData(byte[] buflocal)
        {
            try
            {
                // Local copy, so a concurrent Close setting the field to null between the check
                // and the send cannot cause a null dereference.
                UdpClient udpclient = m_udpclient;
                if (udpclient != null && udpclient.Client.Connected)
                {
                    // The sender itself is passed as state, and ForwardCallback reads the current
                    // client from it when the send completes.
                    udpclient.BeginSend(buflocal, buflocal.Length, ForwardCallback, this);
                }
            }
            catch (Exception ex)
            {
                if (!s_eventSourceCreationThrottler.ShouldThrottle())
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SendData: exception {0}", ex);
                }
            }
        }
        public void Close()
        {
            try
            {
                if (m_udpclient != null)
                {
                    UdpClient udpclient = m_udpclient;
                    // Cleared before closing, so any send or callback that runs afterwards finds
                    // null and does nothing.
                    m_udpclient = null;
                    udpclient.Close();
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Close: Exception {0}", ex);
            }
        }
        public void ShowConnection()
        {
            Console.WriteLine("{0}: connected={1}", m_udpclient.Client.RemoteEndPoint, m_udpclient.Client.Connected);
        }
        private void ForwardCallback(IAsyncResult ar)
        {
            try
            {
                UdpMeterDataSender dataForwarder = (UdpMeterDataSender)ar.AsyncState;
                // Re-read at completion time. Null means Close has already run, so EndSend is
                // skipped.
                UdpClient udpclient = dataForwarder.m_udpclient;
                if (udpclient != null)
                {
                    int num = udpclient.EndSend(ar);
                }
            }
            catch (Exception ex)
            {
                // Socket errors are logged with their error code, and any other exception is
                // logged with its message only.
                SocketException ex2 = ex as SocketException;
                if (!s_eventSourceCreationThrottler.ShouldThrottle())
                {
                    if (ex2 != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "ForwardCallback error: SocketException {0}: {1}", ex2.ErrorCode, ex.Message);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "ForwardCallback error: {0}", ex.Message);
                    }
                }
            }
        }
        public void Dump(string indent)
        {
            Console.WriteLine(indent + "UDP Client:");
            // Dump, unlike ShowConnection, reports a closed or never-created client instead of
            // touching it.
            if (m_udpclient == null)
            {
                Console.WriteLine(indent + "  UDP Client is NULL!");
                return;
            }
            Console.WriteLine(indent + String.Format("  RemoteEndPoint: {0}", m_udpclient.Client.RemoteEndPoint));
            Console.WriteLine(indent + String.Format("  Connected: {0}", m_udpclient.Client.Connected));
        }
    }
}
