/*
 * Forwards byte buffers over UDP to one fixed destination address and port. The constructor
 * creates and connects the client once. SendData starts an asynchronous send, and ForwardCallback
 * completes it. Close detaches the client, so later sends and pending callbacks find it null and
 * do nothing. Send-path errors are logged only when the shared throttler allows, so a failing link
 * does not flood the trace.
 */
using System;
using System.Net;
using System.Net.Sockets;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace MeterDataManager
{
    class DatabaseContextPaneEditor
    {
        private static readonly SeverityTraceSource Sts = new SeverityTraceSource("UdpDataForwarder");
        /// <summary>
        /// Shared by all instances; it gates only the error logging from SendData and
        /// ForwardCallback, not the sends themselves.
        /// </summary>
        private static readonly HotThrottler HotThrottler = new HotThrottler(0.05, 1000, 0.5);

        private UdpClient _client;

        public DatabaseContextPaneEditor(string dest, int port)
        {
            // Parsing happens outside the try, so a malformed dest throws out of the constructor,
            // while socket failures below are only logged and can leave _client unconnected or
            // null.
            IPEndPoint ep = new IPEndPoint(IPAddress.Parse(dest), port);
            try
            {
                _client = new UdpClient();
                _client.Client.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReuseAddress, true);
                _client.Connect(ep);
            }
            catch(Exception ex)
            {
                Sts.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "UdpDataForwarder exception: {0}", ex);
            }
        }

        public void SendData(byte[] data)
        {
            try
            {
                // Read into a local once so a concurrent Close nulling the field cannot change it
                // between the check and the send; data given to an unconnected or null client is
                // silently dropped.
                UdpClient client = _client;
                if (client != null && client.Client.Connected)
                {
                    client.BeginSend(data, data.Length, ForwardCallback, this);
                }
            }
            catch (Exception e)
            {
                if (!HotThrottler.ShouldThrottle())
                {
                    Sts.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SendData: exception {0}", e);
                }
            }
        }

        public void Close()
        {
            try
            {
                if (_client != null)
                {
                    // The field is cleared before closing so SendData and ForwardCallback racing
                    // with Close see null rather than a closed client.
                    UdpClient client = _client;
                    _client = null;
                    client.Close();
                }
            }
            catch (Exception e)
            {
                Sts.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Close: Exception {0}", e);
            }
        }

        public void PrintStatus()
        {
            // Needs _client non-null, so it is usable only before Close.
            Console.WriteLine("{0}: connected={1}", _client.Client.RemoteEndPoint, _client.Client.Connected);
        }

        private void ForwardCallback(IAsyncResult ar)
        {
            try
            {
                // The owning instance arrives as the async state; a null client here means Close
                // already ran, and EndSend is skipped.
                UdpClient client = ((DatabaseContextPaneEditor)ar.AsyncState)._client;
                if (client != null)
                {
                    client.EndSend(ar);
                }
            }
            catch (Exception e)
            {
                SocketException se = e as SocketException;
                if (!HotThrottler.ShouldThrottle())
                {
                    if (se != null)
                    {
                        Sts.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ForwardCallback error: SocketException {0}: {1}", se.ErrorCode, e.Message);
                    }
                    else
                    {
                        Sts.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ForwardCallback error: {0}", e.Message);
                    }
                }
            }
        }
    }
}
