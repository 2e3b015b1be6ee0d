/*
 * Receives UDP meter datagrams for one meter source on a dedicated background thread and hands
 * each to the forwarder tagged with that source. Another thread supplies the sender address
 * through SetSender, which parses it, flags a reconnect and wakes the receive loop. The loop then
 * drops any current client and, while no client exists, repeatedly calls Connect, which binds the
 * source's fixed local endpoint and connects to the sender, waiting up to four seconds between
 * failed tries. Receive timeouts are ignored, while other errors force a fresh connection on the
 * next pass.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.MeterDataManager;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace MeterDataManager
{
    internal class MenuItemServicePaneEditor
    {
        private static readonly SeverityTraceSource Sts =
            new SeverityTraceSource("MeterDataDspListener", SourceLevels.Information);

        /// <summary>
        /// Maps each source to the local port it listens on across all interfaces; a source missing
        /// here never gets a client and logs an error on every attempt.
        /// </summary>
        private static readonly Dictionary<ForwardedMeterSource, IPEndPoint> _endpoints =
            new Dictionary<ForwardedMeterSource, IPEndPoint>
            {
                { ForwardedMeterSource.DspPrimary, new IPEndPoint(IPAddress.Any, 15850) },
                { ForwardedMeterSource.DspSecondary, new IPEndPoint(IPAddress.Any, 15851) },
                { ForwardedMeterSource.DawControl, new IPEndPoint(IPAddress.Any, 15863) }
            };

        private readonly ForwardedMeterSource _source;
        private readonly MeterDataForwarder _forwarder;
        private UdpClient _client;
        private readonly AutoResetEvent _wakeEvent = new AutoResetEvent(false);
        /// <summary>
        /// 65536 bytes, used as the socket receive buffer size, enough for the largest UDP payload.
        /// </summary>
        private const int _maxDgramBufSizeInBytes = 64 * 1024;
        private string _sender;
        private IPAddress _senderIp;
        /// <summary>
        /// Set by SetSender and by the receive loop's error handler; read and cleared only on the
        /// receive thread, which disconnects before reconnecting.
        /// </summary>
        private bool _reconnectNeeded;
 public MenuItemServicePaneEditor(ForwardedMeterSource source, MeterDataForwarder forwarder)
        {
            _source = source;
            _forwarder = forwarder;
            // The receive thread starts immediately, but it cannot connect until SetSender
            // supplies a parseable address.
            Thread thread = new Thread(Receive)
            {
                IsBackground = true,
                Name = "Meter Data " + source.ToString() + " DSP Listener Receive Thread"
            };
            thread.Start();
            ThreadManager.Add(thread);
        }
        public string Sender
        {
            get { return _sender; }
        }

        // Sets source of the meter data (gleaned from the heartbeat).
        public void SetSender(string sender)
        {
            // An unchanged sender, including a repeated null, is ignored, so repeated heartbeats
            // do not cause reconnects.
            if (!string.Equals(sender, _sender))
            {
                Sts.TraceEvent(TraceEventType.Information, 0, "{0} Meter data source set to \"{1}\".", _source, sender);
                _sender = sender;
                if (string.IsNullOrEmpty(_sender))
                {
                    _senderIp = null;
                }
                else
                {
                    try
                    {
                        _senderIp = IPAddress.Parse(_sender);
                    }
                    catch (FormatException)
                    {
                        Sts.TraceEvent(TraceEventType.Error, 0, "Invalid sender IP address string \"{0}\".", _sender);
                        _senderIp = null;
                    }
                }
                // A reconnect is requested even when parsing failed, so the old client is dropped
                // and the loop idles until a valid address arrives.
                _reconnectNeeded = true;
                _wakeEvent.Set();
            }
        }
  // Creates a network client to receive meter data.
        private void Connect(int tag)
        {
            if (_senderIp != null)
            {
                // The attempt number keys the backoff throttler, so only some attempts are logged;
                // a successful connection is logged regardless.
                bool notThrottled = !ExpBackoffThrottler.ShouldThrottle(tag);
                if (notThrottled)
                {
                    Sts.TraceEvent(TraceEventType.Information, 0, "Attempt {0} to enable {1} receive of meter data from {2}.", tag, _source, _senderIp);
                }

                try
                {
                    IPEndPoint endpoint;
                    if (_endpoints.TryGetValue(_source, out endpoint))
                    {
                        UdpClient client = new UdpClient(endpoint);
                        // The client is bound to the source's local port and connected to the
                        // sender address with port 0; the 1-second timeout keeps Receive returning
                        // so the loop can notice shutdown and reconnect requests.
                        client.Connect(_senderIp, 0);
                        client.Client.ReceiveTimeout = 1000;
                        client.Client.ReceiveBufferSize = _maxDgramBufSizeInBytes;
                        _client = client;
                        Sts.TraceEvent(TraceEventType.Information, 0, "{0} ({1}) configured to receive meter data from {2} (on attempt {3}).", _source, endpoint, _senderIp, tag);
                    }
                    else
                    {
                        Sts.TraceEvent(TraceEventType.Error, 0, "Failed to find IPEndPoint for {0}.", _source);
                    }
                }
                catch (SocketException e)
                {
                    if (notThrottled)
                    {
                        Sts.TraceEvent(TraceEventType.Error, 0, "Failed to create and connect UDP client: {0}", e.Message);
                    }
                }
            }
        }
  // Terminates a network connection receiving meter data.
        private void Disconnect()
        {
            try
            {
                if (_client != null)
                {
                    Sts.TraceEvent(TraceEventType.Information, 0, "Stopping receive of {0} meter data.", _source);
                    _client.Close();
                }
            }
            catch(Exception e)
            {
                Sts.TraceEvent(TraceEventType.Error, 0, "Failed to Close UdpClient {0}.", e);
            }
            _client = null;
        }
        // Thread entry point that receives meter data via UDP.
        private void Receive()
        {
            ThreadManager.Add();
            int connectionAttemptTag = 0;

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    // Reconnect, if needed.
                    if (_reconnectNeeded)
                    {
                        // Cleared before Disconnect so a SetSender arriving during the reconnect
                        // sets it again and is not lost; the attempt counter restarts, making the
                        // next try attempt 1.
                        _reconnectNeeded = false;
                        Disconnect();
                        connectionAttemptTag = 0;
                    }

                    // Receive and process datagram if possible.
                    if (_client != null)
                    {
                        IPEndPoint senderIpEndpoint = null; // None, but required for call to Receive().
                        // Blocks for at most the 1-second ReceiveTimeout set in Connect.
                        byte[] data = _client.Receive(ref senderIpEndpoint);
                        _forwarder.ProcessIncomingMeterData(_source, data);
                    }
                    else
                    {
                        // Otherwise, attempt to reconnect, take a beat, and try again.
                        ++connectionAttemptTag;
                        Connect(connectionAttemptTag);
                        if (_client == null)
                        {
                            // Waits four seconds, or less if SetSender signals a new address.
                            _wakeEvent.WaitOne(4000);
                        }
                        else
                        {
                            Sts.TraceEvent(TraceEventType.Information, 0, "Listening for {0} meter data from {1}.", _source, _sender);
                        }
                    }

                }
                //
                // Careful here, as there are exceptions that will be thrown on a normal system
                // shutdown if we don't filter them out.
                //
                catch (Exception e)
                {
                    SocketException se = e as SocketException;
                    // Winsock code 10060 is a timeout, raised each second the sender is quiet; it
                    // is expected and keeps the current client. Any other failure is logged and
                    // forces a reconnect on the next pass.
                    if (se == null || se.ErrorCode != 10060)
                    {
                        Sts.TraceEvent(TraceEventType.Error, 0, "Exception when receiving/transmitting: {0}", e);
                        _reconnectNeeded = true;
                    }
                }
            }
        }
    }
}
