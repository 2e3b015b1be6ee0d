using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Implements the bulk of PRIRORA comms for UDP based messages.
    /// This class should be agnostic to the messages carried within the data packets.
    /// </summary>
    public class PriroraUdpClient : IDisposable
    {
        // Used to decouple Rx/Tx (could be separate threads) from the socket operations
        private readonly AutoResetEvent m_startSetupAndReceive = new AutoResetEvent(false);
        /// <summary>
        /// Wakes the Tx thread; being auto-reset, several SendData calls before it wakes collapse
        /// into one signal, which is why the Tx loop drains the whole queue per wake.
        /// </summary>
        private readonly AutoResetEvent m_dataToTransmit = new AutoResetEvent(false);

        // Used to restrict exceptions showing up in the service log (noisy comms failures are expected and frequent)
        private readonly MaxCountThrottler m_socketExceptionTraceThrottler = new MaxCountThrottler(1);

        // IP address (and port number) we join the multicast group on
        private readonly IPAddress m_multicastAddress = IPAddress.Parse("225.0.0.37");
        /// <summary>
        /// Null while no port is set; the Tx thread reads this field once per item and skips
        /// sending when it is null.
        /// </summary>
        private IPEndPoint m_multicastEndpoint;

        /// <summary>
        /// We can Rx and Tx for a single port number. Leave null whlst tear up, so we can be disabled (Rx & Tx both false)
        /// </summary>
        private int? m_port;

        /// <summary>
        /// For tracing
        /// </summary>
        private readonly String m_udpClientName;

        /// <summary>
        /// The client we use to transmit and receive
        /// </summary>
        private UdpClient m_udpClient;

        /// <summary>
        /// The point where we return messages as they are received
        /// </summary>
        private PacketReceivedHandlerDelegate m_udpPacketReceivedHandler;

        // Reference to the LAN adapter config so we can process IP address changes e.g. if user switches from Ethernet to WiFi
        // Is declared nullable to allow comms client to behave when no config available
        private readonly IHostNetworkInfoProvider m_clientNetworkInfoProvider;
        /// <summary>
        /// Null means no usable address; the Rx loop then sleeps and retries instead of binding.
        /// </summary>
        private IPAddress m_localIpAddress;
        /// <summary>
        /// Set under m_newLocalIpAddressLock when the address or port changes; the inner receive
        /// loop checks it to leave and rebind with the new values.
        /// </summary>
        private bool m_applyNewLocalIpAddress;

        /// Synchronisation lock for setting the new adapter
        private readonly Object m_newLocalIpAddressLock = new Object();
        private readonly Object m_udpClientLock = new Object();

        /// <summary>
        /// Counter used with Interlocked so the Rx and Tx threads are created only once, however
        /// often the enable flags are toggled.
        /// </summary>
        private int m_createdCommsThreads;
        private readonly Queue<TxItem> m_txQueue = new Queue<TxItem>();
        private readonly Object m_txQueueLock = new Object();
        private bool m_receiveEnabled;
        private bool m_sendEnabled;

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("PriroraUdpClient", SourceLevels.Information);

        /// <summary>
        /// Constructor that takes ownership of the LAN adapter configuration reference.
        /// </summary>
        /// <param name="port">The port number we Rx/Tx with</param>
        /// <param name="ipNetworkInfoProvider">ip address info to do the correct findings</param>
        /// <param name="udpClientName">Optional trace name for UDP client</param>
        public PriroraUdpClient(int? port, IHostNetworkInfoProvider ipNetworkInfoProvider, string udpClientName)
        {
            m_port = port;
            m_udpClientName = udpClientName;

            if (m_port.HasValue)
            {
                m_multicastEndpoint = new IPEndPoint(m_multicastAddress, m_port.Value);
            }

            if (ipNetworkInfoProvider != null)
            {
                m_clientNetworkInfoProvider = ipNetworkInfoProvider;
                // Subscribed before reading the address so a change raised after this point still
                // triggers a rebind.
                m_clientNetworkInfoProvider.IpAddressChanged += ClientAdapterConfigOnIpAddressChanged;

                // Looks up net network info and sets local IP address that we give to the UDP client
                SetLocalIpAddress();
            }
            else
            {
                // We're in test mode, without a LAN adapter config, so just use the any address
                m_localIpAddress = IPAddress.Any;
            }
        }

        /// <summary>
        /// Constructor for a client whose port is given later through SetPort.
        /// </summary>
        public PriroraUdpClient(IHostNetworkInfoProvider adapterConfig, string description)
            : this(null, adapterConfig, description)
        {
        }

        /// <summary>
        /// Setting either flag, true or false, signals the Rx thread so it can start binding or
        /// stop and release the socket.
        /// </summary>
        public bool ReceiveEnabled
        {
            get => m_receiveEnabled;
            set
            {
                m_receiveEnabled = value;

                if (m_receiveEnabled)
                {
                    EnsureThreadsCreated();
                }

                m_startSetupAndReceive.Set();
            }
        }

        public bool SendEnabled
        {
            get => m_sendEnabled;
            set
            {
                m_sendEnabled = value;

                if (m_sendEnabled)
                {
                    EnsureThreadsCreated();
                }

                m_startSetupAndReceive.Set();
            }
        }

        /// <summary>
        /// SetReceivedPacketHandler - delegate should handle with low latency
        /// it MUST NOT be synchronous method
        /// </summary>
        /// <param name="packetReceivedHandler"></param>
        public void SetReceivedPacketHandler(PacketReceivedHandlerDelegate packetReceivedHandler)
        {
            PriroraAssert.Assert(m_udpPacketReceivedHandler == null);
            PriroraAssert.Assert(packetReceivedHandler != null);

            m_udpPacketReceivedHandler = packetReceivedHandler;
        }

        /// <summary>
        /// Set the UDP port we receive messages on.
        /// </summary>
        /// <param name="port"></param>
        public void SetPort(int? port)
        {
            // Same port, including null to null, leaves the socket and pending state untouched.
            if (port == m_port)
            {
                return;
            }

            // Port is cleared first so a rebinding Rx thread reads null and does not bind to the
            // old port while the old client is being closed.
            m_port = null;
            UdpClient udpClient;

            // The client is swapped out under the lock and closed outside it; closing makes a
            // blocking Receive on the Rx thread throw, which ends the inner loop.
            lock (m_udpClientLock)
            {
                udpClient = m_udpClient;
                m_udpClient = null;
            }

            if (udpClient != null)
            {
                try
                {
                    udpClient.Close();
                }
                catch (SocketException e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        m_udpClientName + " SetListenerPort: SocketException {0}: {1}", e.ErrorCode, e.Message);
                }
            }

            lock (m_newLocalIpAddressLock)
            {
                // Stash the new port, the Rx thread will pick it up and accept it
                m_port = port;
                // Reuses the address-change flag so the Rx thread rebinds with the new port as
                // well.
                m_applyNewLocalIpAddress = true;
                // A null port disables sending too, since the Tx thread skips items when the
                // endpoint is null.
                m_multicastEndpoint = m_port.HasValue ? new IPEndPoint(m_multicastAddress, m_port.Value) : null;
            }
        }

        /// <summary>
        /// Create the threads that are required for Rx/Tx if they're not created
        /// </summary>
        private void EnsureThreadsCreated()
        {
            // The plain read avoids an interlocked operation once threads exist; the increment
            // makes sure only the first of racing callers creates them.
            if ((0 == m_createdCommsThreads) && (Interlocked.Increment(ref m_createdCommsThreads) == 1))
            {
                CreateThreads();
            }
        }

        /// <summary>
        /// Send the specified byte array.
        /// </summary>
        /// <param name="data">Data to send - must not be null</param>
        /// <param name="delayAfterSend">Optional delay after send, in milliseconds</param>
        public void SendData(byte[] data, int delayAfterSend = 0)
        {
            // Data is dropped silently while sending is disabled; it is never queued for later.
            if (SendEnabled)
            {
                lock (m_txQueueLock)
                {
                    // Make a TX item and put it into the queue to be processed by TX thread
                    m_txQueue.Enqueue(new TxItem(data, delayAfterSend));
                }

                // Signal the TX thread that there is data to send
                // The send is done on that background thread as a result of
                // setting the autoReset event which wakes up the thread
                m_dataToTransmit.Set();
            }
        }

        /// <summary>
        /// Both threads are background threads, so they do not keep the process alive at exit.
        /// </summary>
        private void CreateThreads()
        {
            // Thread to set up client, handle disable/enable, and Rx messages
            Thread setupClientAndRxThread = new Thread(ClientSetupAndReceiveThread)
            {
                IsBackground = true,
                Name = m_udpClientName + " Rx"
            };

            ThreadManager.Add(setupClientAndRxThread);
            setupClientAndRxThread.Start();

            // Create the Tx thread
            Thread transmitThread = new Thread(ClientTransmitThread)
            {
                IsBackground = true,
                Name = m_udpClientName + " Tx"
            };

            ThreadManager.Add(transmitThread);
            transmitThread.Start();
        }

        /// <summary>
        /// Called when network interface details change e.g. from Ethernet to WiFi
        /// We need to rebind any open UDP endpoints to the new address
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientAdapterConfigOnIpAddressChanged(object sender, IpAddressChangeEventArgs e)
        {
            SetLocalIpAddress();
        }

        /// <summary>
        /// Look up LAN adapter config and set the instance IP address we use when binding the UDP client
        /// </summary>
        private void SetLocalIpAddress()
        {
            // Only called when a provider was given; in test mode the address stays Any and never
            // changes.
            PriroraAssert.Assert(m_clientNetworkInfoProvider != null);

            // Invalidate local IP address until next Rx loop
            m_localIpAddress = null;

            UdpClient udpClient;

            lock (m_udpClientLock)
            {
                udpClient = m_udpClient;
                m_udpClient = null;
            }

            if (udpClient != null)
            {
                // Tell the UDP client to give up its binding to the old IP address
                try
                {
                    udpClient.Close();
                }
                catch (SocketException e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        m_udpClientName + " SetLocalIpAddress: SocketException {0}: {1}", e.ErrorCode, e.Message);
                }
            }

            // We'll reference this after dropping the lock
            String ipAddressString = String.Empty;

            try
            {
                ipAddressString = m_clientNetworkInfoProvider.IpAddress;

                IPAddress ipAddress;
                // Empty, any-address and loopback strings are treated as no address; the Rx thread
                // then waits instead of joining the group on them.
                if (String.IsNullOrEmpty(ipAddressString) ||
                    String.Equals(ipAddressString, "0.0.0.0", StringComparison.Ordinal) ||
                    String.Equals(ipAddressString, "127.0.0.1", StringComparison.Ordinal))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        "SetLocalIpAddress: no valid local IP address found for client \"{0}\"", m_udpClientName);

                    ipAddress = null;
                }
                else
                {
                    // Construct an IP address that we bind to
                    ipAddress = IPAddress.Parse(ipAddressString);
                }

                // A null address is logged with the raw string so an empty or placeholder value is
                // visible in the trace.
                s_trace.TraceEvent(TraceEventType.Information, 0,
                    "{0} setting client local IP address to {1}",
                    m_udpClientName, ipAddress != null ? ipAddressString : "null (\"" + ipAddressString + "\")");

                // Now take the lock and pass the data back to the receive thread, to handle correctly
                lock (m_newLocalIpAddressLock)
                {
                    // The address and flag are published together under the lock so the Rx thread
                    // never sees the flag without the matching address.
                    m_localIpAddress = ipAddress;
                    m_applyNewLocalIpAddress = true;
                }
            }
            catch (FormatException)
            {
                // On a parse failure the address stays null from above, so the Rx thread keeps
                // sleeping until a later change event.
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "{0} given invalid IP address {1}", m_udpClientName, ipAddressString);
            }
        }

        /// Thread procedure for client Rx path
        /// Keeps trying to set up a UDP client
        /// Handles exit and re-enable, where socket needs to be shut down
        /// Handles changes of port
        private void ClientSetupAndReceiveThread()
        {
            // Register this (transitory) thread, since the .NET thread pool issues exceptions when used from the destructor path
            ThreadManager.Add((string)null);

            // Outer loop sleeps until an enable flag changes; the inner loop keeps rebinding while
            // either direction is enabled.
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Wait until receive or send is enabled or disabled
                try
                {
                    m_startSetupAndReceive.WaitOne();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                // The socket is needed for sending too, so it is kept bound even when only sending
                // is enabled.
                while ((ReceiveEnabled || SendEnabled) && !LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    try
                    {
                        IPAddress localIpAddress;
                        int? port;

                        lock (m_newLocalIpAddressLock)
                        {
                            // We've acted on a new IP address now
                            m_applyNewLocalIpAddress = false;
                            localIpAddress = m_localIpAddress;
                            port = m_port;
                        }

                        if (localIpAddress != null && port.HasValue)
                        {
                            UdpClient worker = null;

                            try
                            {
                                // Initialise the UdpClient on the port and join the multicast group on the current interface
                                worker = new UdpClient(port.Value);
                                // Loopback is off so this client does not receive its own
                                // multicast sends.
                                worker.MulticastLoopback = false;
                                // Joins the group on the chosen interface; the socket itself is
                                // bound on all addresses to the port.
                                worker.JoinMulticastGroup(m_multicastAddress, localIpAddress);

                                // After a successful bind the next socket error is traced again,
                                // so a new outage shows up once in the log.
                                m_socketExceptionTraceThrottler.ResetState();

                                lock (m_udpClientLock)
                                {
                                    m_udpClient = worker;
                                }

                                IPEndPoint remoteEndPoint;

                                // The flag and enable state are only checked after Receive
                                // returns, so a change takes effect when a packet arrives or the
                                // socket is closed by another thread.
                                while (!m_applyNewLocalIpAddress && (ReceiveEnabled || SendEnabled))
                                {
                                    remoteEndPoint = null;

                                    byte[] msg = worker.Receive(ref remoteEndPoint);

                                    try
                                    {
                                        // Packets received while only sending is enabled are read
                                        // and discarded to keep the socket drained.
                                        if (ReceiveEnabled)
                                        {
                                            // Pass data up through strategy methods
                                            OnUdpPacketReceived(msg);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Handler exceptions are caught per packet so a bad packet
                                        // does not drop the binding.
                                        s_trace.TraceEvent(TraceEventType.Error, 0,
                                            m_udpClientName + " ClientSetupAndReceiveThread: Exception processing message: {0}",
                                            e);
                                    }
                                }
                            }
                            finally
                            {
                                // Cleared before closing so the Tx thread stops sending on a
                                // socket about to be closed.
                                lock (m_udpClientLock)
                                {
                                    // Tell the UDP client to give up its binding to the old IP address, in case comms are disabled
                                    m_udpClient = null;
                                }

                                if (worker != null)
                                {
                                    worker.Close();
                                }
                            }
                        }
                        else
                        {
                            // Unhappy path, 
                            Thread.Sleep(2000);
                        }
                    }
                    catch (Exception e)
                    {
                        SocketException e2 = e as SocketException;

                        if (e2 != null)
                        {
                            // Socket errors are expected and frequent, so at most one is traced
                            // per successful bind; other exceptions are always traced.
                            if (!m_socketExceptionTraceThrottler.ShouldThrottle())
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0,
                                    m_udpClientName + " ClientSetupAndReceiveThread: SocketException {0}: {1}", e2.ErrorCode, e.Message);
                            }
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0,
                                m_udpClientName + " ClientSetupAndReceiveThread: Exception: {0}", e);
                        }

                        // Pause before rebinding so a persistent failure does not spin the thread.
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        /// Thread procedure for client Tx path
        private void ClientTransmitThread()
        {
            // Register this (transitory) thread
            ThreadManager.Add((string)null);

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Wait on the AutoReset event, will be signalled by SendData when there 
                // is data in the TX Queue
                try
                {
                    m_dataToTransmit.WaitOne();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                Boolean queueEmpty = false;

                // Drains every queued item per wake, because several signals may have merged into
                // one.
                while (!queueEmpty)
                {
                    TxItem txItem = null;

                    lock (m_txQueueLock)
                    {
                        if (m_txQueue.Count > 0)
                        {
                            // Dequeue the TX item ready for processing
                            txItem = m_txQueue.Dequeue();
                        }
                        else
                        {
                            // No pending TX items, wait for the next signal
                            queueEmpty = true;
                        }
                    }

                    // Items dequeued while sending is disabled are discarded, including their
                    // delay.
                    if (SendEnabled && txItem != null)
                    {
                        byte[] data = txItem.Data;
                        int dataLength = data.Length;

                        // Read once into a local so a concurrent SetPort setting the field to null
                        // cannot change it between the null check and the send.
                        IPEndPoint multicastEndpoint = m_multicastEndpoint;

                        // Empty payloads, including null data turned into an empty array by
                        // TxItem, are never sent.
                        if (dataLength > 0 && multicastEndpoint != null)
                        {
                            try
                            {
                                // No client yet or mid-rebind means the item is dropped without an
                                // error.
                                m_udpClient?.Send(data, dataLength, multicastEndpoint);
                            }
                            catch (Exception e)
                            {
                                SocketException e2 = e as SocketException;

                                if (e2 != null)
                                {
                                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                        m_udpClientName + " SendData: SocketException {0}: {1}", e2.ErrorCode, e.Message);
                                }
                                else
                                {
                                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                        m_udpClientName + " SendData: Exception: {0}", e);
                                }
                            }
                        }

                        // Instructed to delay after send (optional)
                        if (txItem.DelayAfterSend > 0)
                        {
                            // Sleeps on the Tx thread, delaying every later item in the queue by
                            // this amount.
                            Thread.Sleep(txItem.DelayAfterSend);
                        }
                    }
                }
            }
        }

        protected void OnUdpPacketReceived(byte[] msg)
        {
            m_udpPacketReceivedHandler?.Invoke(msg);
        }

        /// <summary>
        /// Disposal clears both enable flags; the Rx and Tx threads end when they next wait, or
        /// when the application shuts down.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_receiveEnabled = false;
                m_sendEnabled = false;
                m_startSetupAndReceive?.Set();
                m_dataToTransmit?.Set();
                m_startSetupAndReceive?.Dispose();
                m_dataToTransmit?.Dispose();
                m_udpClient?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Delegate for handling of raw incoming (received) messages
        /// </summary>
        /// <param name="receivedBytes">Raw byte data</param>
        public delegate void PacketReceivedHandlerDelegate(byte[] receivedBytes);

        private class TxItem
        {
            public TxItem(byte[] data, int delayAfterSend = 0)
            {
                // Null data is replaced by a shared empty array so the Tx thread can read Length
                // without a null check.
                Data = data ?? s_noData;

                // Delays are capped at 1000 ms; e.g. a request for 5000 ms asserts, then sleeps
                // 1000 ms if execution continues.
                if (delayAfterSend > 1000)
                {
                    // Max delay post TX should be max RTE 20ms loop time for FlightSim or any RT
                    PriroraAssert.Assert(false, "PriroraUdpClient requested to delay for too long: " + delayAfterSend);
                    delayAfterSend = 1000;
                }

                DelayAfterSend = delayAfterSend;
            }

            private static readonly byte[] s_noData = Array.Empty<byte>();

            public byte[] Data { get; }

            public int DelayAfterSend { get; }
        }
    }
}
