/*
 * Receives TSL UMD messages over TCP as a server. A background thread listens on the local IP
 * address and port, accepts one connection at a time, cuts the byte stream into messages framed by
 * DLE STX and a two-byte PBC count, and hands each message to the registered handler. The address
 * comes from the optional network info provider and the port from SetPort. Both are shared with
 * the thread under m_newLocalIpAddressLock, and a change to either closes the current connection
 * and stops the listener so the loop rebinds. Construct the client, set the handler, then call
 * Init.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TslUmd
{
    public class TslUmdTcpClient
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(TslUmdTcpClient), SourceLevels.Information);

        private readonly string m_tcpClientName;
        /// <summary>
        /// Consulted before each SocketException from the receive loop is traced, and reset after
        /// every accepted connection.
        /// </summary>
        private readonly MaxCountThrottler m_socketExceptionTraceThrottler = new MaxCountThrottler(1);

        /// <summary>
        /// Null means there is no port to listen on, and the receive thread then idles.
        /// </summary>
        private int? m_port;
        /// <summary>
        /// The accepted connection, published under m_tcpClientLock so SetPort and
        /// SetLocalIpAddress can take it and close it from their own thread, which ends the read
        /// loop.
        /// </summary>
        private TcpClient m_tcpClient;
        /// <summary>
        /// The running listener, published under m_newLocalIpAddressLock so that a change of
        /// address or port can stop it and break a blocked accept.
        /// </summary>
        private TcpListener m_tcpListener;
        private PacketReceivedHandlerDelegate m_umdMessageReceivedHandler;

        private readonly IHostNetworkInfoProvider m_clientNetworkInfoProvider;

        private readonly object m_tcpClientLock = new object();
        private readonly object m_newLocalIpAddressLock = new object();

        /// <summary>
        /// Null while no usable address is known, which leaves the thread idle; it is IPAddress.Any
        /// when the client is built without a provider.
        /// </summary>
        private IPAddress m_localIpAddress;
        /// <summary>
        /// Raised on every change of address or port and cleared by the thread when it takes its
        /// snapshot; the thread checks it to drop a listener or connection built from old values.
        /// </summary>
        private bool m_applyNewLocalIpAddress;

        /// <summary>
        /// With a provider, the client subscribes to address changes and then reads the first
        /// address. Without one, it listens on all interfaces and only waits for a port.
        /// </summary>
        public TslUmdTcpClient(IHostNetworkInfoProvider ipNetworkInfoProvider, string tcpClientName)
        {
            m_tcpClientName = tcpClientName;
            if (ipNetworkInfoProvider != null)
            {
                m_clientNetworkInfoProvider = ipNetworkInfoProvider;
                m_clientNetworkInfoProvider.IpAddressChanged += ClientAdapterConfigOnIpAddressChanged;
                SetLocalIpAddress();
            }
            else
            {
                m_localIpAddress = IPAddress.Any;
            }
        }

        /// <summary>
        /// Each call starts another receive thread; messages that arrive before a handler is set
        /// are dropped by OnUmdMessageReceived.
        /// </summary>
        public void Init()
        {
            CreateThread();
        }

        /// <summary>
        /// The handler may be set only once and must not be null; it is invoked on the receive
        /// thread.
        /// </summary>
        public void SetReceivedPacketHandler(PacketReceivedHandlerDelegate packetReceivedHandler)
        {
            PriroraAssert.Assert(m_umdMessageReceivedHandler == null);
            PriroraAssert.Assert(packetReceivedHandler != null);

            m_umdMessageReceivedHandler = packetReceivedHandler;
        }

        /// <summary>
        /// Otherwise the port is cleared and any open connection is closed so its read loop ends.
        /// Then, under the lock, the new port is stored, the change flag is raised and the listener
        /// is stopped, so a blocked accept throws and the thread rebinds. Example: moving from
        /// 16005 to 16010 drops a connected sender, which must reconnect on 16010.
        /// </summary>
        public void SetPort(int? port) // null indicates no port to receive umd messages on
        {
            if (port == m_port) return;
            m_port = null;

            try
            {
                TcpClient tcpClient;
                lock (m_tcpClientLock)
                {
                    // The reference is taken and cleared inside the lock, but Close runs after the
                    // lock is released.
                    tcpClient = m_tcpClient;
                    m_tcpClient = null;
                }
                tcpClient?.Close();
            }
            catch (SocketException e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, m_tcpClientName + @" SetListenerPort: SocketException {0}: {1}", e.ErrorCode, e.Message);
            }

            lock (m_newLocalIpAddressLock)
            {
                m_port = port;
                m_applyNewLocalIpAddress = true;
                m_tcpListener?.Stop();
            }
        }

        private void CreateThread()
        {
            Thread thread =
                new Thread(ClientSetupAndReceiveThread)
                {
                    IsBackground = true,
                    Name = m_tcpClientName + @" Rx"
                };

            ThreadManager.Add(thread);

            thread.Start();
        }

        private void ClientAdapterConfigOnIpAddressChanged(object sender, IpAddressChangeEventArgs e)
        {
            SetLocalIpAddress();
        }

        /// <summary>
        /// Runs at construction and on each address change, and first closes the current
        /// connection. An empty value, the any address or the loopback address counts as no address
        /// and leaves the thread idle; anything else is parsed. Only a value that has gone through
        /// this check is stored with the change flag and the listener stopped. A string that fails
        /// to parse is traced and leaves the address null.
        /// </summary>
        private void SetLocalIpAddress()
        {
            PriroraAssert.Assert(m_clientNetworkInfoProvider != null);

            // Ensure that the listener will not attempt to use its socket before re-creating it.
            m_localIpAddress = null;
            try
            {
                TcpClient tcpClient;
                lock (m_tcpClientLock)
                {
                    tcpClient = m_tcpClient;
                    m_tcpClient = null;
                }
                tcpClient?.Close();
            }
            catch (SocketException e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, m_tcpClientName + @" SetLocalIpAddress: SocketException {0}: {1}", e.ErrorCode, e.Message);
            }

            var ipAddressString = string.Empty;
            try
            {
                ipAddressString = m_clientNetworkInfoProvider.IpAddress;
                IPAddress ipAddress;
                if (string.IsNullOrEmpty(ipAddressString) || ipAddressString == @"0.0.0.0" ||
                    ipAddressString == @"127.0.0.1")
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, @"SetLocalIpAddress: no valid local IP address found for client ""{0}""", m_tcpClientName);
                    ipAddress = null;
                }
                else
                {
                    ipAddress = IPAddress.Parse(ipAddressString);
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, @"{0} setting client local IP address to {1}", m_tcpClientName, ipAddress != null ? ipAddressString : @"null (""" + ipAddressString + @""")");

                lock (m_newLocalIpAddressLock)
                {
                    m_localIpAddress = ipAddress;
                    m_applyNewLocalIpAddress = true;
                    m_tcpListener?.Stop();
                }
            }
            catch (FormatException)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, @"{0} given invalid IP address {1}", m_tcpClientName, ipAddressString);
            }
        }

        /// <summary>
        /// Runs until shutdown begins. Each pass snapshots address and port under the lock and
        /// clears the change flag. With both present, it listens, serves one connection to its end,
        /// then tears everything down and starts over, so only one sender is served at a time. With
        /// either one missing, it waits 2 seconds; after an exception, it waits 1 second.
        /// </summary>
        private void ClientSetupAndReceiveThread()
        {
            ThreadManager.Add();
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    IPAddress localIpAddress;
                    int? port;
                    lock (m_newLocalIpAddressLock)
                    {
                        m_applyNewLocalIpAddress = false;
                        localIpAddress = m_localIpAddress;
                        port = m_port;
                    }

                    if (localIpAddress != null && port != null)
                    {
                        TcpListener tcpListener = null;
                        TcpClient tcpClient = null;

                        try
                        {
                            tcpListener = new TcpListener(localIpAddress, port.Value);
                            tcpListener.Start();
                            lock (m_newLocalIpAddressLock)
                            {
                                // A change that arrived between the snapshot and Start makes this
                                // listener stale; continue still runs the finally block, which
                                // stops it.
                                if (m_applyNewLocalIpAddress) continue;
                                m_tcpListener = tcpListener;
                            }

                            // Blocks until a client connects. A change of address or port while
                            // waiting stops the listener, so accept throws and the loop starts again.
                            try
                            {
                                tcpClient = tcpListener.AcceptTcpClient();
                            }
                            catch (SocketException) when (m_applyNewLocalIpAddress)
                            {
                                continue;
                            }
                            m_socketExceptionTraceThrottler.ResetState();

                            lock (m_tcpClientLock)
                            {
                                m_tcpClient = tcpClient;
                            }

                            // Blocks on this thread until the sender closes, the connection is
                            // closed from another thread, or a change is flagged.
                            TranslateTcpPacketsToUmdMessages(tcpClient);
                        }
                        finally
                        {
                            lock (m_tcpClientLock)
                            {
                                m_tcpClient = null;
                            }
                            tcpClient?.Close();
                            tcpListener?.Stop();
                        }
                    }
                    else
                    {
                        Thread.Sleep(2000);
                    }
                }
                catch (Exception e)
                {
                    // SocketExceptions go through the throttler because a failing bind repeats on
                    // every pass; other exceptions are always traced in full.
                    if (e is SocketException socketException)
                    {
                        if (!m_socketExceptionTraceThrottler.ShouldThrottle())
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, m_tcpClientName + @" ClientSetupAndReceiveThread: SocketException {0}: {1}", socketException.ErrorCode, e.Message);
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, m_tcpClientName + @" ClientSetupAndReceiveThread: Exception: {0}", e);
                    }

                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Parses the byte stream of one connection. A 254 byte (DLE) followed by a 2 (STX) starts
        /// a header whose next two bytes give the PBC length, least significant byte first. A
        /// buffer of PBC plus 2 bytes is then created, starting with those two length bytes, and is
        /// passed on once full. Parsing state lives outside the read loop, so one message may span
        /// several reads of up to 256 bytes.
        /// </summary>
        public void TranslateTcpPacketsToUmdMessages(TcpClient tcpClient)
        {
            NetworkStream stream = null;
            try
            {
                var bytes = new byte[256];
                var foundDle = false;
                var foundStx = false;
                var foundPbcField = false;
                var messageSizeBytes = new byte[2];
                // A message is passed on once its PBC count of bytes has arrived; a shorter one
                // waits for the next DLE STX header or the end of the connection.
                byte[] messageBytes = null;
                ushort messageByteCount = 0;
                stream = tcpClient.GetStream();
                int numberOfBytesRead;
                // Reading stops when the sender closes, when Read returns 0, or when a change is
                // flagged; an exception from Read after the connection is closed elsewhere goes to
                // the catch below.
                while ((numberOfBytesRead = stream.Read(bytes, 0, bytes.Length)) != 0 && !m_applyNewLocalIpAddress)
                {
                    for (var indexOfMessageBeingProcessed = 0; indexOfMessageBeingProcessed < numberOfBytesRead; indexOfMessageBeingProcessed++)
                    {
                        if (!foundDle && bytes[indexOfMessageBeingProcessed] == 254)
                        {
                            foundDle = true;
                            continue;
                        }

                        if (foundDle && !foundStx && bytes[indexOfMessageBeingProcessed] == 2)
                        {
                            foundStx = true;
                            continue;
                        }
                        // A second 254 right after a DLE clears the flag and falls through, so the
                        // doubled pair is stored as one 254 data byte.
                        if (foundDle && bytes[indexOfMessageBeingProcessed] == 254)
                        {
                            foundDle = false;
                        }

                        if (foundDle && foundStx)
                        {
                            // found a DLE STX
                            if (!foundPbcField)
                            {
                                messageSizeBytes[0] = bytes[indexOfMessageBeingProcessed]; // PBC - LSB
                                foundPbcField = true;
                                continue;
                            }

                            messageSizeBytes[1] = bytes[indexOfMessageBeingProcessed]; // PBC - MSB

                            // A header that arrives before the previous message has filled flushes
                            // that shorter message to the handler as it stands.
                            if (messageBytes != null && messageBytes.Length > 0)
                            {
                                OnUmdMessageReceived(messageBytes);
                            }

                            // BitConverter uses host byte order, which matches LSB first on a
                            // little-endian host. Example: PBC bytes 10 and 0 give 10, so a
                            // 12-byte buffer is made, and 10 further bytes complete it.
                            var messageSizeOfUmdMessageBytes = BitConverter.ToUInt16(messageSizeBytes, 0);
                            messageBytes = new byte[2 + messageSizeOfUmdMessageBytes];
                            messageBytes[0] = messageSizeBytes[0];
                            messageBytes[1] = messageSizeBytes[1];
                            messageByteCount = 2;

                            foundDle = false;
                            foundStx = false;
                            foundPbcField = false;
                            continue;
                        }

                        if (messageBytes == null)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $@"Array for umd message not created, must be receiving garbage.");
                            continue;
                        }

                        // Happens after a header with PBC 0, because the 2-byte buffer is already
                        // full; following data bytes are dropped until the next header or the end
                        // of the read loop flushes it.
                        if (messageByteCount == messageBytes.Length)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $@"We've read more bytes than we created for a new umd message, so ignoring this one.");
                            continue;
                        }

                        messageBytes[messageByteCount] = bytes[indexOfMessageBeingProcessed];
                        messageByteCount++;
                        if (messageByteCount == messageBytes.Length)
                        {
                            OnUmdMessageReceived(messageBytes);
                            messageBytes = null;
                        }
                    }

                    // Only when verbose tracing is on, this logs the bytes of this read as
                    // space-separated decimal values.
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        var stringBuilder = new StringBuilder();
                        for (var dataIndex = 0; dataIndex < numberOfBytesRead; dataIndex++)
                        {
                            stringBuilder.Append(bytes[dataIndex]);
                            if (dataIndex != numberOfBytesRead - 1)
                            {
                                stringBuilder.Append(@" ");
                            }
                        }
                        s_trace.TraceEvent(TraceEventType.Verbose, 0,
                            $@"Bytes read: {stringBuilder}");
                    }
                }

                // This flush also runs when reading stops for a change of address or port, not
                // only when the sender closes.
                if (messageBytes != null && messageBytes.Length > 0)
                {
                    OnUmdMessageReceived(messageBytes);
                }

                s_trace.TraceEvent(TraceEventType.Warning, 0, $@"{m_tcpClientName} client closed connection.");
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, m_tcpClientName + @" ClientSetupAndReceiveThread: Exception processing message: {0}", e);
            }
            finally
            {
                stream?.Close();
            }
        }

        /// <summary>
        /// Runs on the receive thread; with no handler set, the message is dropped.
        /// </summary>
        protected void OnUmdMessageReceived(byte[] msg)
        {
            m_umdMessageReceivedHandler?.Invoke(msg);
        }

        public delegate void PacketReceivedHandlerDelegate(byte[] receivedBytes);
    }
}
