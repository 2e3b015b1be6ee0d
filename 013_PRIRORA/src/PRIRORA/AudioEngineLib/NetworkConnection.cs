/*
 * Keeps one TCP link (port 50000) to a node on behalf of a Connection, using three background
 * threads started by the constructor: a reconnect thread that calls AttemptConnect, a transmitter
 * that drains txQueue, and a receiver that reads framed messages and hands them to
 * connection.HandleRxMessage. The state moves from Disconnected to Unsynced when TCP connects, to
 * PendingSync once the sync licence message is queued, and to Connected in
 * HandleConnectionSyncAchieved; any Tx or Rx exception or CloseConnection returns it to
 * Disconnected. Until Connected, only queued items flagged allowTxBeforeSync are sent and nothing
 * is received. syncLock guards ipAddress and tcpClient, syncLockForStateChanges guards state
 * writes, and transmitterSyncLock guards the queue. The reconnect thread stays idle until
 * OpenConnection supplies a parsable address.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AudioEngine;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    public class NetworkConnection
    {
        public NetworkConnection(Connection connection, string displayName, NetworkRank networkRank)
        {
            // Set before the threads start, so each thread first sees Disconnected and idles.
            state = NetworkConnectionState.Disconnected;

            this.connection = connection;
            this.displayName = displayName;
            this.networkRank = networkRank;

            Thread runnable1 = new Thread(new ThreadStart(TransmitterThread)) { IsBackground = true, Name = displayName + " Driver Tx Thread" };
            ThreadManager.Add(runnable1);
            runnable1.Start();

            Thread runnable2 = new Thread(new ThreadStart(ReceiverThread)) { IsBackground = true, Name = displayName + " Driver Rx Thread" };
            ThreadManager.Add(runnable2);
            runnable2.Start();

            Thread runnable3 = new Thread(new ThreadStart(ReconnectThread)) { IsBackground = true, Name = displayName + " Driver Network Reconnection Thread" };
            ThreadManager.Add(runnable3);
            runnable3.Start();
        }

        /// <summary>
        /// Milliseconds AttemptConnect waits for BeginConnect before closing the client and
        /// treating the attempt as failed.
        /// </summary>
        public const int ConnectTimeout = 2000;
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("NetworkConnection");
        private readonly string displayName;
        private readonly object syncLock = new object();
        private readonly object syncLockForStateChanges = new object();
        /// <summary>
        /// Set by OpenConnection and Disconnect; releases one wait in ReconnectThread and then
        /// resets itself.
        /// </summary>
        private readonly AutoResetEvent reconnectToken = new AutoResetEvent(false);
        private readonly System.Collections.Generic.Queue<TxQueueItem> txQueue = new System.Collections.Generic.Queue<TxQueueItem>();
        private readonly object transmitterSyncLock = new object();
        /// <summary>
        /// Set once per enqueue; as an AutoResetEvent, several Sets before a wait collapse into one
        /// wake, so the transmitter re-reads the queue count on each pass instead of counting
        /// signals.
        /// </summary>
        private readonly AutoResetEvent transmitSignal = new AutoResetEvent(false);
        private readonly NetworkRank networkRank;
        private readonly Connection connection;

        /// <summary>
        /// Gets the IP address to which we're connecting/connected.
        /// </summary>
        private IPAddress ipAddress;

        /// <summary>
        /// The count of consequetive errors encountered while connecting to the node.
        /// </summary>
        private int reconnectAttemptCount;

        /// <summary>
        /// Raised when HandleConnectionSyncAchieved moves from PendingSync to Connected and when
        /// Disconnect closes a non-null client; not raised on entering Unsynced or PendingSync.
        /// </summary>
        public event EventHandler ConnectedChanged;

        private void OnConnectionChanged()
        {
            EventHandler temp = ConnectedChanged;
            if (temp != null)
            {
                temp(this, EventArgs.Empty);
            }
        }

        private enum NetworkConnectionState
        {
            Disconnected,
            Unsynced,
            PendingSync,
            Connected
        }

        public bool Connected {
            get { return state == NetworkConnectionState.Connected; }
        }

        public bool PendingSync
        {
            get { return state == NetworkConnectionState.PendingSync; }
        }

        /// <summary>
        /// Current state of the main network driver connection
        /// </summary>
        private NetworkConnectionState state;

        /// <summary>
        /// Network connection with the node.
        /// </summary>
        private TcpClient tcpClient;

        /// <summary>
        /// Trace source for connection management messages.
        /// </summary>
        public SeverityTraceSource ManagementTrace
        {
            // Read directly on the connect, open and disconnect paths, so it is expected to be
            // assigned before OpenConnection.
            private get { return mgmtTrace; }
            set { mgmtTrace = value; }
        }

        private SeverityTraceSource mgmtTrace;

        /// <summary>
        /// The reconnect count passed in only feeds ExpBackoffThrottler to decide whether failures
        /// are logged; ReconnectThread increments it after each pass.
        /// </summary>
        public void OpenConnection(string ipAddrStr, int reconnectAttemptCount)
        {
                lock (syncLockForStateChanges)
                {
                    state = NetworkConnectionState.Disconnected;
                }

                this.reconnectAttemptCount = reconnectAttemptCount;

                lock (syncLock)
                {
                    // On a parse failure TryParse stores null in ipAddress, so AttemptConnect
                    // returns at once and no connection is tried until a valid address is given.
                    if (!IPAddress.TryParse(ipAddrStr, out ipAddress))
                    {
                        if (!ExpBackoffThrottler.ShouldThrottle(this.reconnectAttemptCount))
                        {
                            ManagementTrace.TraceEvent(TraceEventType.Error, 0, "NetworkConnection OpenConnection for {0} failed as \"{1}\" isn't a valid IP address.", displayName, ipAddrStr);
                        }
                    }
                }

                // Wakes ReconnectThread so it tries the new address without waiting for its next
                // cycle.
                reconnectToken.Set();
        }

        private void AttemptConnect()
        {
            // The whole attempt runs under syncLock, so CloseConnection and Disconnect wait for an
            // in-progress connect (up to ConnectTimeout plus setup) before changing ipAddress or
            // tcpClient.
            lock (syncLock)
            {
                // Skips when there is no address or a link is already up or syncing, so repeated
                // wakes of the reconnect thread never open a second socket.
                if (ipAddress == null || state != NetworkConnectionState.Disconnected)
                {
                    return;
                }

                try
                {
                    if (!ExpBackoffThrottler.ShouldThrottle(reconnectAttemptCount))
                    {
                        ManagementTrace.TraceInformation("NetworkConnection Connect attempt {0} to {1} for {2}.", reconnectAttemptCount, ipAddress, displayName);
                    }

                    // SendTimeout of 5000 ms makes a stalled write in TransmitterThread throw,
                    // which leads to Disconnect rather than a thread blocked forever.
                    tcpClient = new TcpClient {NoDelay = true, SendTimeout = 5000};

                    // BeginConnect plus a timed WaitOne gives a connect timeout that the
                    // synchronous Connect does not offer.
                    IAsyncResult result = tcpClient.BeginConnect(ipAddress, 50000, null, null);

                    WaitHandle asyncWaitHandle = result.AsyncWaitHandle;
                    try
                    {
                        if (!asyncWaitHandle.WaitOne(ConnectTimeout, false))
                        {
                            // Closing abandons the pending connect; the TimeoutException is then
                            // handled by the catch below like any other failure.
                            tcpClient.Close();
                            throw new TimeoutException("Connect timeout");
                        }
                        tcpClient.EndConnect(result);
                    }
                    finally
                    {
                        // Releases the wait handle's OS resource whether the connect succeeded or
                        // timed out.
                        asyncWaitHandle.Close();
                    }

                    if (!tcpClient.Connected)
                    {
                        throw new Exception("TCP Connect failed");
                    }

                    // Unsynced must be set before queuing the licence message, because SendMessage
                    // drops anything offered while Disconnected.
                    lock (syncLockForStateChanges)
                    {
                        state = NetworkConnectionState.Unsynced;
                    }

                    // Queued with allowTxBeforeSync, so the transmitter sends it while the state
                    // is still Unsynced or PendingSync.
                    SendConnectionSyncLicenceMessage();

                    lock (syncLockForStateChanges)
                    {
                        state = NetworkConnectionState.PendingSync;
                    }
                    // After this, sync completes through HandleConnectionSyncAchieved, which is
                    // the only move to Connected.
                    connection.CheckConnectionSyncState();

                }
                catch (Exception e)
                {
                    // Any failure in the attempt (parse, timeout, connect, sending setup) lands
                    // here and leaves the state Disconnected, so the next ReconnectThread pass
                    // retries.
                    if (!ExpBackoffThrottler.ShouldThrottle(this.reconnectAttemptCount))
                    {
                        ManagementTrace.TraceEvent(TraceEventType.Error, 0, "NetworkConnection Connect attempt {0} to {1} for {2} failed: {3}", reconnectAttemptCount, ipAddress, displayName, e.Message);
                    }

                    lock (syncLockForStateChanges)
                    {
                        state = NetworkConnectionState.Disconnected;
                    }
                    tcpClient = null;
                }
            }
        }

        public void HandleConnectionSyncAchieved()
        {
            bool change = false;
            // Only a PendingSync link is promoted; in any other state, including an already
            // Connected one, the call changes nothing and raises no event.
            lock (syncLockForStateChanges)
                if (state == NetworkConnectionState.PendingSync)
                {
                    state = NetworkConnectionState.Connected;
                    change = true;
                }
            if (change)
            {
                // The old state is written as the constant because this branch only runs when the
                // previous state was PendingSync.
                ManagementTrace.TraceInformation("NetworkConnection {0} Tx/Rx sync achieved so changed from {1} to {2}.", displayName, NetworkConnectionState.PendingSync, state);
                OnConnectionChanged();
            }
        }

        public void CloseConnection()
        {
            // Clearing ipAddress first makes AttemptConnect return early, so the reconnect thread
            // does not reopen the link that Disconnect is about to close.
            if (ipAddress != null)
            {
                lock (syncLock)
                {
                    ipAddress = null;
                }
                Disconnect();
            }
        }

        private void Disconnect()
        {
            // Locks are taken in the same order as in AttemptConnect (syncLock, then
            // syncLockForStateChanges), keeping nested acquisition consistent across the two
            // paths.
            lock (syncLock)
            {
                lock (syncLockForStateChanges)
                {
                    state = NetworkConnectionState.Disconnected;
                }

                // With no client there is nothing to close, and the method returns before
                // resetting the count, waking the reconnect thread or raising ConnectedChanged.
                if (tcpClient == null)
                {
                    return;
                }

                // Close failures are ignored; the client is dropped either way.
                try
                {
                    tcpClient.Close();
                }
                catch (Exception)
                {
                }

                tcpClient = null;
            }

            // Resetting the count lets the first reconnect attempts after a drop be logged again.
            reconnectAttemptCount = 0;

            // Wakes ReconnectThread so it retries at once if ipAddress is still set.
            reconnectToken.Set();

            // Raised after the locks are released, so handlers run without holding syncLock.
            OnConnectionChanged();
        }

        /// <summary>
        /// Gives the local IP of the socket, or null when Disconnected or if reading the endpoint
        /// throws.
        /// </summary>
        public string MyIpAddress()
        {
            if (state == NetworkConnectionState.Disconnected)
            {
                return null;
            }

            try
            {
                string ipAddrStr = tcpClient.Client.LocalEndPoint.ToString();
                int colonIndex = ipAddrStr.IndexOf(':');         // Cos it's a string formatted as "aa.bb.cc.dd:pppp"
                ipAddrStr = ipAddrStr.Substring(0, colonIndex);
                return ipAddrStr;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Drops the message when Disconnected; otherwise queues it with its sequence number and
        /// wakes the transmitter, which decides later whether the current state lets it go out.
        /// </summary>
        public void SendMessage(TxMessage txMessage, uint sequenceNumber, bool allowTxBeforeSync = false)
        {
            if (state == NetworkConnectionState.Disconnected)
            {
                return;
            }

            lock (transmitterSyncLock)
            {
                txQueue.Enqueue(new TxQueueItem(txMessage, sequenceNumber, allowTxBeforeSync));
            }

            transmitSignal.Set();
        }

        // The full-time thread that attempts to keep us connected
        private void ReconnectThread()
        {
            ThreadManager.Add((string)null);
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    if (ipAddress == null || state != NetworkConnectionState.Disconnected)
                    {
                        reconnectToken.WaitOne();
                    }
                    AttemptConnect();
                    // Every pass, successful or not, is followed by a 3 s pause and a count
                    // increment, so failed attempts repeat about every 3 s plus up to
                    // ConnectTimeout.
                    Thread.Sleep(3000);
                    reconnectAttemptCount++;
                }
                catch (Exception e)
                {
                    logger.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", e.Message);

                    // When the process is set to end on unhandled exceptions, rethrowing ends this
                    // thread; otherwise it pauses 1 s and loops.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }

                    Thread.Sleep(1000);
                }
            }
        }

        // The full-time thread that pulls messages off the transmit queue for transmission
        private void TransmitterThread()
        {
            ThreadManager.Add((string)null);

            // One buffer sized by MessageFramer.optionsDisposed and one BinaryWriter over it are
            // reused for every frame this thread writes.
            byte[] buffer = new byte[MessageFramer.optionsDisposed];
            BinaryWriter writer = new BinaryWriter(new MemoryStream(buffer));

            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    int queueSize;

                    lock (transmitterSyncLock)
                    {
                        queueSize = txQueue.Count;
                    }

                    // An empty queue blocks until SendMessage signals.
                    if (queueSize == 0)
                    {
                        transmitSignal.WaitOne();
                    }
                    else if (state == NetworkConnectionState.PendingSync && !HeadAllowsTxBeforeSync())
                    {
                        // During PendingSync only leading items marked AllowTxBeforeSync are sent;
                        // the rest of the queue is left intact until sync is achieved or the link drops.
                        Thread.Sleep(500);
                    }
                    else
                    {
                        // Sends at most the number of items counted above, so items queued during
                        // this pass wait for the next one.
                        for (int i = 0; i < queueSize; i++)
                        {
                            TxQueueItem txQueueItem;

                            lock (transmitterSyncLock)
                            {
                                // In PendingSync the queue is drained only up to the first item
                                // not flagged allowTxBeforeSync, which keeps the queue in its
                                // original order.
                                if (state == NetworkConnectionState.PendingSync && !txQueue.Peek().AllowTxBeforeSync)
                                {
                                    break;
                                }
                                txQueueItem = txQueue.Dequeue();
                            }

                            TxMessage txMessage = txQueueItem.TxMessage;
                            uint sequenceNumber = txQueueItem.SequenceNumber;

                            // An item dequeued in a state that does not allow it, such as
                            // Disconnected or Unsynced without the flag, is removed without being
                            // sent.
                            if (state == NetworkConnectionState.Connected || ((state == NetworkConnectionState.Unsynced || state == NetworkConnectionState.PendingSync) && txQueueItem.AllowTxBeforeSync))
                            {
                                int protocolVersion = connection.ProtocolVersionToSend;

                                // ProtocolVersionToSend picks the framing: -1 writes a push frame
                                // carrying the sequence number, 0 a plain frame without it;
                                // continue moves on to the next item.
                                switch (protocolVersion)
                                {
                                    case -1:
                                    {
                                        MessageFramer.WritePushMessage(tcpClient, buffer, writer, txMessage, sequenceNumber);
                                        continue;
                                    }
                                    case 0:
                                    {
                                        MessageFramer.WriteMessage(tcpClient, buffer, writer, txMessage);
                                        continue;
                                    }
                                }

                                // Any other version falls through to this log and a throw, which
                                // the catch below turns into Disconnect.
                                logger.TraceEvent(TraceEventType.Error, 0, "TransmitterThread: Can't send message using protocol version " + protocolVersion);

                                throw new NotSupportedException("Requested message protocol not implemented.");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors raised while already Disconnected are dropped without logging, since
                    // the link is already down.
                    if (state != NetworkConnectionState.Disconnected)
                    {
                        logger.TraceEvent(TraceEventType.Error, 0, displayName + " TransmitterThread: Unhandled exception: {0}", e);
                        ManagementTrace.TraceInformation("Network disconnect from " + displayName);

                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// False for an empty queue, so the PendingSync check above only waits when an item is
        /// actually blocked at the head.
        /// </summary>
        private bool HeadAllowsTxBeforeSync()
        {
            lock (transmitterSyncLock)
            {
                return txQueue.Count > 0 && txQueue.Peek().AllowTxBeforeSync;
            }
        }

        // The full-time thread that pulls messages off the network and dispatches them to internal message handlers
        private void ReceiverThread()
        {
            ThreadManager.Add((string)null);
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    // Polls every 500 ms while down and every 50 ms while Unsynced or PendingSync;
                    // reading starts only once the state is Connected.
                    if (state == NetworkConnectionState.Disconnected)
                    {
                        Thread.Sleep(500);
                        continue;
                    }

                    if (state != NetworkConnectionState.Connected)
                    {
                        Thread.Sleep(50);
                        continue;
                    }

                    RxMessage message = RxMessage.Allocate(connection);
                    int messageLength;
                    int? protocolVersion;
                    int messageProtoVersion;

                    try
                    {
                        int bytesRead = 0;
                        // Read may return fewer bytes than asked, so this loops until all 8 header
                        // bytes are in; a return of 0 means the peer closed the stream.
                        while (bytesRead < 8)
                        {
                            int readLen = tcpClient.GetStream().Read(message.CleanBitmap, bytesRead, (8 - bytesRead));
                            if (readLen == 0)
                            {
                                throw new Exception("NetworkStream.Read() returned 0 bytes reading protocol header.");
                            }
                            bytesRead += readLen;
                        }
                        message.MessageSize = bytesRead;

                        // Get payload length and protocol version of incoming message
                        messageProtoVersion = MessageFramer.ReadHeader(message, out messageLength, out protocolVersion);

                        // Caps header plus body at 16384 bytes; for example a length of 16376
                        // passes (16384) while 16377 gives 16385 and is rejected.
                        if (8 + messageLength > 16384)
                        {
                            logger.TraceEvent(TraceEventType.Error, 0, displayName + " ReceiverThread: maximum message length exceeded (" + messageLength + ")");
                            throw new Exception();
                        }

                        // Read the rest of the message
                        bytesRead = 0;
                        while (bytesRead < messageLength)
                        {
                            // The body is written after the 8 header bytes in the same buffer,
                            // again looping over partial reads.
                            int readLen = tcpClient.GetStream().Read(message.CleanBitmap, 8 + bytesRead, (messageLength - bytesRead));
                            if (readLen == 0)
                            {
                                throw new Exception("NetworkStream.Read() returned 0 bytes reading message body.");
                            }

                            bytesRead += readLen;
                        }

                        if (bytesRead != messageLength)
                        {
                            logger.TraceEvent(TraceEventType.Error, 0, displayName + " ReceiverThread: payload length does not match length in message header");
                            throw new Exception();
                        }
                        message.MessageSize += bytesRead;
                    }
                    catch(Exception)
                    {
                        // The pooled message is returned before rethrowing, so a failed read does
                        // not keep it; the outer catch then disconnects.
                        RxMessage.Return(message);
                        throw;
                    }

                    // We now have a complete message from the network
                    bool processMessage = false;

                    int payloadLength = 0;
                    int commandNum = 0;
                    uint? sequenceNumber = null;

                    // For framing 0 the protocolVersion value from ReadHeader is used as the
                    // command number and the whole body is the payload; framing -1 gets command,
                    // payload length, sequence number and a go-ahead from ReadPushHeader.
                    if (messageProtoVersion == 0)
                    {
                        payloadLength = messageLength;
                        commandNum = protocolVersion.Value;
                        processMessage = true;
                    }
                    else if (messageProtoVersion == -1)
                    {
                        processMessage = MessageFramer.ReadPushHeader(message, messageLength, out commandNum, out payloadLength, out sequenceNumber);
                    }
                    else
                    {
                        logger.TraceEvent(TraceEventType.Warning, 0, displayName + " ReceiverThread unsupported protocol version: " + messageProtoVersion);
                    }

                    if (processMessage)
                    {
                        message.CommandNum = commandNum;

                        // A processed message is not returned to the pool here; it is passed on to
                        // HandleRxMessage with its sequence number and this link's network rank.
                        connection.HandleRxMessage(message, sequenceNumber, networkRank);
                    }
                    else
                    {
                        // Messages with unsupported framing, or those ReadPushHeader declines, go
                        // straight back to the pool.
                        RxMessage.Return(message);
                    }
                }
                catch (Exception e)
                {
                    if (state != NetworkConnectionState.Disconnected)
                    {
                        logger.TraceEvent(TraceEventType.Error, 0, displayName + " ReceiverThread: Exception: {0}", e.ToString());
                        // The adapter check runs before Disconnect and only for errors raised
                        // while the link was not already Disconnected.
                        MaybeRestartAdapterOnDspReceiveSequenceExceptionOrInfiniteLoop();
                        ManagementTrace.TraceInformation("Network disconnect from " + displayName);
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Primary maps to OcpPrimary and Secondary to OcpSecondary; any other rank is logged and
        /// no adapter is checked.
        /// </summary>
        private void MaybeRestartAdapterOnDspReceiveSequenceExceptionOrInfiniteLoop()
        {
            NetAdapterId? adapterIndex = null;

            if (networkRank == NetworkRank.Primary)
            {
                adapterIndex = NetAdapterId.OcpPrimary;
            }
            else if (networkRank == NetworkRank.Secondary)
            {
                adapterIndex = NetAdapterId.OcpSecondary;
            }
            else
            {
                logger.TraceEvent(TraceEventType.Error, 0, "CheckAdapterAndRestart: Can't map from NetworkRank {0} onto a NetAdapterId.", networkRank);
            }

            if (adapterIndex.HasValue)
            {
                ConfigDspAdapter.CheckAdapterAndRestart(adapterIndex.Value, 2);
            }
        }

        /// <summary>
        /// Command 2 with the session id; it is the one message allowed out before sync.
        /// </summary>
        private void SendConnectionSyncLicenceMessage()
        {
            TxMessage txMessage = TxMessage.Allocate(2, 128);
            int sessionId = connection.SessionId;
            txMessage.AddInt(sessionId);
            // Sent with sequence number 0 and allowTxBeforeSync set, so the transmitter lets it
            // out while Unsynced or PendingSync.
            SendMessage(txMessage, 0u, true);
        }

        /// <summary>
        /// Immutable queue entry holding a message, its sequence number and whether it may be sent
        /// before sync.
        /// </summary>
        class TxQueueItem
        {
            public TxQueueItem(TxMessage txMessage, uint sequenceNumber, bool allowTxBeforeSync)
            {
                TxMessage = txMessage;
                SequenceNumber = sequenceNumber;
                AllowTxBeforeSync = allowTxBeforeSync;
            }

            public TxMessage TxMessage { get; private set; }
            public uint SequenceNumber { get; private set; }
            public bool AllowTxBeforeSync { get; private set; }
        }
    }
}
