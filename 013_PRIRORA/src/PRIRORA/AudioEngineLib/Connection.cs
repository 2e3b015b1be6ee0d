/*
 * Manages one logical link to a DSP engine, carried over one or two redundant network connections,
 * one per supported network rank. Each outgoing message gets one sequence number and is sent on
 * every network. Each incoming message is filtered by its sequence number, so the copy arriving on
 * the second network is dropped. What passes the filter goes either to a thread blocked in
 * SendMessageWaitReply or to the handler registered for its code. Nothing is sent until Connect
 * succeeds, and messages without overridePublished are sent only after Publish; Disconnect clears
 * that flag again. Session ID messages tie the link to one engine session and disconnect it on a
 * mismatch, and a sync request on code 4 tells each network connection when the engine has
 * answered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using AudioEngine;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;
using NRank = PRIRORA.NetworkTypes.Redundancy.NetworkRank;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    ///     This class manages the network connections to a DSP engine.
    /// </summary>
    public class Connection : ISendsToConnections, IRxMessageSource
    {
        private static readonly Severity.SeverityTraceSource m_log = new Severity.SeverityTraceSource("Connection");

        public const int NoSessionId = -1;

        /// <summary>
        /// The constructor creates one NetworkConnection per entry. Without redundancy support the
        /// array has a single element holding the enum's default value.
        /// </summary>
        public static readonly NRank[] SupportedNetworkRanks = Options.Options.SupportsRedundantNetworksForDsp
            ? new[] {NRank.Primary, NRank.Secondary}
            : new NRank[1]; //Just Primary.

        private readonly DiagnosticCounters m_diagCounters;
        /// <summary>
        /// Maps each received message code to at most one handler, filled through RegisterHandler.
        /// </summary>
        private readonly Dictionary<int, StubInfo> m_stubInfos = new Dictionary<int, StubInfo>();
        /// <summary>
        /// Lets only one SendMessageWaitReply call run at a time, because there is only one
        /// expected code and one reply slot.
        /// </summary>
        private readonly object m_syncLock = new object();
        /// <summary>
        /// Guards the outgoing sequence counter, so each message gets its own number.
        /// </summary>
        private readonly object m_sendLock = new object();
        /// <summary>
        /// Guards m_lastRxMessageNum, which Connect and SetReceivedSessionId clear while
        /// HandleRxMessage reads and updates it.
        /// </summary>
        private readonly object m_varLock = new object();
        /// <summary>
        /// Set by OnConnectionUpStatusChanged when any network is up; Connect waits on it.
        /// </summary>
        private readonly AutoResetEvent m_waitForConnectionUp = new AutoResetEvent(false);
        private readonly AutoResetEvent m_waitForReply = new AutoResetEvent(false);
        private readonly Dictionary<NRank, NetworkConnection> m_networkConnections = new Dictionary<NRank, NetworkConnection>();
        private static readonly Random m_random = new Random((int) DateTime.Now.Ticks);
        /// <summary>
        /// Counter for sync request IDs. m_expectedSyncId holds the latest ID sent, and replies
        /// below it are ignored.
        /// </summary>
        private int m_expectedNonUniqueRandomId;
        private int m_expectedSyncId;

        /// <summary>
        /// The command code a blocked SendMessageWaitReply is waiting for; 0 means no reply is
        /// awaited.
        /// </summary>
        private int m_expectedRxMessageCode;
        private bool m_isConnected;
        private bool m_isPublished;
        /// <summary>
        /// Sequence number of the last accepted incoming message. It is null after a connect or a
        /// new session, so the next message is accepted whatever its number.
        /// </summary>
        private uint? m_lastRxMessageNum;
        /// <summary>
        /// Hands the awaited reply from the receive path to the waiting thread.
        /// </summary>
        private RxMessage m_recvdMgr;
        private Severity.SeverityTraceSource m_priroraLogManagement;
        /// <summary>
        /// Sequence number for the next outgoing message, reset to 0 on each successful connect;
        /// being a uint, it wraps to 0 after 2^32 messages.
        /// </summary>
        private uint m_uniqIdCounter;

        public Connection(string displayName, RedundancyRank redundancyRank = RedundancyRank.Main)
        {
            m_diagCounters = new DiagnosticCounters(this);
            ProtocolVersionToSend = 0;
            SessionId = NoSessionId;
            DspSessionId = NoSessionId;
            DisplayName = displayName;
            DspRedundancyRank = redundancyRank;

            // Code 4 is the connection sync reply, handled by HandleConnectionSyncMessage; registering it here
            // means a second registration of code 4 would throw from Dictionary.Add.
            RegisterHandler(4, HandleConnectionSyncMessage);

            MeterControl = new MeterControl(this);

            foreach (var rank in SupportedNetworkRanks)
            {
                var networkConnection = new NetworkConnection(this, DisplayName + " " + rank, rank);
                m_networkConnections[rank] = networkConnection;
                // Every network shares this handler, so the link reacts when any one of them goes
                // up or down.
                networkConnection.ConnectedChanged += OnConnectionUpStatusChanged;
            }
        }

        public bool Published => m_isPublished;
        internal MeterControl MeterControl { get; private set; }

        internal int SessionId { get; private set; }

        /// <summary>
        ///     -1 means not yet connected to a DSP engine instance.
        /// </summary>
        private int DspSessionId { get; set; }

        internal int ProtocolVersionToSend { get; set; }
        public string DisplayName { get; private set; }
        public RedundancyRank DspRedundancyRank { get; private set; }

        public DiagnosticCounters DiagCounters
        {
            get { return m_diagCounters; }
        }

        public Severity.SeverityTraceSource ManagementTrace
        {
            private get { return m_priroraLogManagement; }
            set
            {
                m_priroraLogManagement = value;
                // The trace is passed to each network connection as well, so all of them log to
                // the same place.
                foreach (var rank in SupportedNetworkRanks)
                {
                    m_networkConnections[rank].ManagementTrace = value;
                }
            }
        }

        /// <summary>
        ///     Indicates whether the connection to the DSP engine is connected via any of the network connections.
        /// </summary>
        public event EventHandler NetworkConnectionUpChanged;

        private void OnNetworkConnectionUpChanged()
        {
            if (NetworkConnectionUpChanged != null)
            {
                NetworkConnectionUpChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     - We manage the association between message codes and functions here.
        ///     - Binds a received message code to the function which handles it. There can only be one function per code.
        /// </summary>
        internal void RegisterHandler(int messageCode, StubInfo handler)
        {
            // Dictionary.Add throws ArgumentException on a duplicate code, which enforces the
            // one-handler rule.
            m_stubInfos.Add(messageCode, handler);
        }

        public string MyIpAddress(NRank networkRank)
        {
            NetworkConnection connection;
            // Returns null for a rank that has no network connection here.
            return m_networkConnections.TryGetValue(networkRank, out connection) ? connection.MyIpAddress() : null;
        }

        private bool AnyNetworkConnectionUp()
        {
            return m_networkConnections.Values.Any(c => c.Connected);
        }

        public bool NetworkConnectionUp(NRank networkRank)
        {
            NetworkConnection networkConnection;
            return m_networkConnections.TryGetValue(networkRank, out networkConnection) ? networkConnection.Connected : false;
        }

        public bool NetworkConnectionPendingSync(NRank networkRank)
        {
            NetworkConnection networkConnection;
            return m_networkConnections.TryGetValue(networkRank, out networkConnection) && networkConnection.PendingSync;
        }

        private void OnConnectionUpStatusChanged(object sender, EventArgs e)
        {
            if (AnyNetworkConnectionUp()) // we support redundant connections
            {
                // When a network comes up on a link that is already connected and published, the
                // meter control messages are sent again.
                if (m_isConnected && m_isPublished)
                {
                    MeterControl.ResendMessages();
                }

                // Releases a Connect call that is waiting for the first network to come up.
                m_waitForConnectionUp.Set();
            }
            else if (m_isConnected)
            {
                ManagementTrace.TraceEvent(TraceEventType.Information, 0, "Disconnecting from " + DisplayName + " engine as there are no active network connections.");
                // Runs only once every network is down. Clearing both session IDs means the next
                // session ID message is taken as a new session rather than as a mismatch.
                Disconnect();
                DspSessionId = NoSessionId;
                SessionId = NoSessionId;
                m_isConnected = false;
            }

            // Raised on every status change, both up and down.
            OnNetworkConnectionUpChanged();
        }

        /**
        * This version takes a dictionary of IP Address strings, one for each network rank.
        * - Upon success, the connection state will be Connected.
        * - If problems occur, the connection state will remain disconnected.
        */
        public void Connect(Dictionary<NRank, string> ipAddrStrings, int reconnectAttemptCount)
        {
            // A fresh random local session ID on each attempt, between 0 and Int32.MaxValue - 1,
            // because Next excludes its upper bound.
            SessionId = m_random.Next(0, Int32.MaxValue);

            // The log line is throttled by the attempt count, so repeated reconnect attempts do
            // not flood the trace.
            if (!ExpBackoffThrottler.ShouldThrottle(reconnectAttemptCount))
                ManagementTrace.TraceEvent(TraceEventType.Information, 0, "Connect for {0} engine generated local session ID 0x{1:X}.", DisplayName, SessionId);

            // Resetting first means a signal left over from an earlier status change cannot end
            // the wait below early.
            m_waitForConnectionUp.Reset();

            foreach (var entry in m_networkConnections)
            {
                var rank = entry.Key;
                var network = entry.Value;
                string ipAddr;
                if (!ipAddrStrings.TryGetValue(rank, out ipAddr) || String.IsNullOrEmpty(ipAddr))
                {
                    // A rank with no address, or an empty one, is left unopened; the link can
                    // still come up on the other rank.
                    continue;
                }

                network.OpenConnection(ipAddr, reconnectAttemptCount);
            }

            // Waits at most 2.5 s. The result then depends on the current network state, not on
            // whether the event fired.
            m_waitForConnectionUp.WaitOne(2500);
            var isConnected = AnyNetworkConnectionUp();

            if (isConnected)
            {
                // A new connection restarts both counters: outgoing numbering starts again at 0,
                // and the incoming baseline is forgotten.
                m_uniqIdCounter = 0;

                lock (m_varLock)
                {
                    m_lastRxMessageNum = null;
                }
            }

            m_isConnected = isConnected;
            if (!m_isConnected)
            {
                foreach (var network in m_networkConnections.Values)
                {
                    // After a failed attempt every network is closed, so the link stays fully
                    // disconnected.
                    network.CloseConnection();
                }
            }
        }

        public void Disconnect()
        {
            // Disconnect leaves m_isConnected unchanged. Clearing the published flag blocks every
            // send that does not set overridePublished.
            m_isPublished = false;
            foreach (var network in m_networkConnections.Values)
            {
                network.CloseConnection();
            }
        }

        public void Publish()
        {
            m_isPublished = true;
        }

        public bool Connected
        {
            get { return m_isConnected; }
        }

        private bool SendMessageInternal(TxMessage txMessage, bool overridePublished = false)
        {
            var allExpectedSent = false;
            // When not connected, or not published without overridePublished, the message is
            // dropped and false is returned.
            if (m_isConnected && (m_isPublished || overridePublished))
            {
                lock (m_sendLock)
                {
                    // The same message carries the same number on every network, which is what
                    // lets the receiving side tell a redundant copy from a new message.
                    var uniqId = m_uniqIdCounter++;
                    foreach (var network in m_networkConnections.Values)
                    {
                        network.SendMessage(txMessage, uniqId);
                        // Becomes true once at least one network connection has been given the
                        // message.
                        allExpectedSent = true;
                    }
                }
            }

            if (allExpectedSent)
            {
                ++m_diagCounters.NumMessagesSent;
            }

            return allExpectedSent;
        }

        public void SendMessage(TxMessage txMessage, bool overridePublished = false)
        {
            SendMessageInternal(txMessage, overridePublished);
        }

        /// <summary>
        ///     - Take a Tx message and send it to the DSP. Then wait for a response Rx message. Some Tx messages will not have a
        ///     response.
        /// </summary>
        /// <param name="txMessage"></param>
        /// <param name="overridePublished"></param>
        /// <returns>The Rx message received or null if there was none.</returns>
        internal RxMessage SendMessageWaitReply(TxMessage txMessage, bool overridePublished = false)
        {
            lock (m_syncLock)
            {
                // The reply is expected to carry the same command code as the request.
                var rxCmdNum = txMessage.CommandNum;
                // Resetting before the code is set and the message is sent stops an earlier signal
                // from completing this wait.
                m_waitForReply.Reset();
                m_expectedRxMessageCode = rxCmdNum;
                if (SendMessageInternal(txMessage, overridePublished))
                {
                    // Waits up to 12 s. On a timeout the expected code is cleared, so a late reply
                    // goes to its registered handler instead of being taken as a response.
                    if (m_waitForReply.WaitOne(12000))
                    {
                        if (m_recvdMgr.CommandNum == rxCmdNum)
                        {
                            // The caller now owns the message and must give it back with
                            // RxMessage.Return, as CheckCoeffs does.
                            return m_recvdMgr;
                        }
                        m_log.TraceEvent(TraceEventType.Error, 0, DisplayName + "SendMessageWaitReply unexpected message code, expected: " + rxCmdNum + ", received: " + m_recvdMgr.CommandNum);
                        // A reply with the wrong code goes back to the pool and the caller gets
                        // null.
                        RxMessage.Return(m_recvdMgr);
                        return null;
                    }
                    m_expectedRxMessageCode = 0;
                    m_log.TraceEvent(TraceEventType.Error, 0, DisplayName + "SendMessageWaitReply timed out waiting for message code: " + rxCmdNum);
                }
            }
            return null;
        }

        /**
        * Called by the communications layer.
        */
        internal void HandleRxMessage(RxMessage rxMessage, uint? uniqId, NRank networkRank)
        {
            var rxMessageCode = rxMessage.CommandNum;

            //If the overall session ID has changed (e.g. the DSP engine has been power cycled or hot swapped) then handle this case appropriately.
            if (rxMessageCode == 2)
            {
                // Session ID messages skip the sequence filter and never reach the reply or
                // handler path.
                HandleSessionIdMessage(rxMessage, networkRank);
                RxMessage.Return(rxMessage);
                return;
            }

            var handleRxMessage = true;

            if (rxMessageCode != 5) // Sync msg has no uniqId
            {
                lock (m_varLock)
                {
                    // Messages without a sequence number skip the filter and are always handled.
                    if (uniqId != null)
                    {
                        // The difference is taken as a uint and then cast to int, so wraparound
                        // works. Last 5, new 5 gives 0, so the redundant copy is dropped. Last
                        // 4294967295, new 0 gives 1, so it is accepted.
                        if (m_lastRxMessageNum != null && (int) (uniqId.Value - m_lastRxMessageNum.Value) <= 0)
                        {
                            handleRxMessage = false;
                            //Ignore it with our redundant connections as we will likely see it twice.
                            if (!Options.Options.SupportsRedundantNetworksForDsp)
                            {
                                m_log.TraceEvent(TraceEventType.Error, 0, DisplayName + " HandleRxMessage ignoring out of sequence message (code {0}, sequence {1}, last sequence {2}).", rxMessage.CommandNum, uniqId, m_lastRxMessageNum);
                            }
                        }
                        else
                        {
                            // Last 5, new 8 gives 3: at least one message was missed, but this one
                            // is still handled and becomes the new baseline.
                            if (m_lastRxMessageNum != null && (int) (uniqId.Value - m_lastRxMessageNum.Value) > 1) //Warn but still process it.
                            {
                                m_log.TraceEvent(TraceEventType.Error, 0, DisplayName + " HandleRxMessage missed message(s). Received sequence {0} (code {1}), previous sequence {2}.", uniqId, rxMessage.CommandNum, m_lastRxMessageNum);
                            }

                            m_lastRxMessageNum = uniqId;
                        }
                    }
                }
            }

            if (handleRxMessage)
            {
                // This check comes before the handler table, so an awaited code goes to the
                // waiting thread even when a handler is registered for it.
                if (rxMessageCode == m_expectedRxMessageCode) //This is a response to a particular request we are waiting on.
                {
                    m_expectedRxMessageCode = 0; //One time use.
                    // The message is not returned to the pool here, because ownership passes to
                    // the thread woken in SendMessageWaitReply.
                    m_recvdMgr = rxMessage;
                    m_waitForReply.Set();
                }
                else
                {
                    try
                    {
                        if (m_stubInfos.ContainsKey(rxMessageCode))
                        {
                            var stubInfo = m_stubInfos[rxMessageCode];
                            // A null handler may be registered; it means messages with that code
                            // are quietly dropped.
                            if (stubInfo != null)
                            {
                                stubInfo(rxMessage);
                            }
                        }
                        else
                        {
                            m_log.TraceEvent(TraceEventType.Warning, 0, DisplayName + " HandleRxMessage unexpected message code: " + rxMessageCode);
                        }
                    }
                    catch (Exception e)
                    {
                        // A handler exception is logged and swallowed, so one failing handler does
                        // not stop the receive path.
                        m_log.TraceEvent(TraceEventType.Error, 0, "{0} HandleRxMessage: Exception whilst handling received message {1}: {2}", DisplayName, rxMessageCode, e);
                    }
                    finally
                    {
                        // Runs even when the handler throws, so handled messages always go back to
                        // the pool.
                        RxMessage.Return(rxMessage);
                    }
                }
            }
            else
            {
                RxMessage.Return(rxMessage);
            }

            // Counts every message except session ID messages, which return early, including those
            // the filter dropped.
            ++m_diagCounters.NumMessagesReceived;
            if (handleRxMessage)
            {
                m_diagCounters.LatestRxMessageCodeProcessed = rxMessageCode;
            }
            else //As far as the diagnostics are concerned this message is ignored.
            {
                ++m_diagCounters.NumRxMessagesIgnored;
            }
        }

        /// <summary>
        ///     Called on receipt of a session ID message from the DSP engine.
        /// </summary>
        /// <param name="rxMessage"></param>
        private void HandleSessionIdMessage(RxMessage rxMessage, NRank networkRank)
        {
            // The first int of the message is the engine's session ID.
            var newSessionId = rxMessage.ReadInt();
            ManagementTrace.TraceEvent(TraceEventType.Information, 0, "Received DSP session ID 0x{0:X} from {1} engine {2}.", newSessionId, DisplayName, networkRank);
            SetReceivedSessionId(newSessionId);
        }

        private void SetReceivedSessionId(int newSessionId)
        {
            bool isNewSessionId;
            // For example, with DspSessionId at -1, receiving 100 stores it and clears the
            // sequence baseline. Receiving 100 again changes nothing. Receiving 200 then
            // disconnects.
            if (newSessionId < 0) //NoSessionId
            {
                m_log.TraceEvent(TraceEventType.Error, 0, "Received invalid negative session ID from {0}. Disconnecting.", DisplayName);
                isNewSessionId = false;
            }
            else if (DspSessionId == NoSessionId)
            {
                DspSessionId = newSessionId;
                lock (m_varLock)
                {
                    // Clearing the baseline lets the first message of the new session through
                    // whatever its sequence number.
                    m_lastRxMessageNum = null;
                }
                isNewSessionId = true;
            }
            else if (DspSessionId != newSessionId)
            {
                m_log.TraceEvent(TraceEventType.Warning, 0, "Received mismatched session ID from {0} (perhaps connected to 2 different OCPs?). Disconnecting.", DisplayName);
                isNewSessionId = false;
            }
            else
            {
                isNewSessionId = true;
            }

            if (isNewSessionId == false)
            {
                // Disconnect only closes the networks and clears the published flag; DspSessionId
                // keeps its earlier value.
                Disconnect();
            }
        }

        public void CheckConnectionSyncState()
        {
            if (!m_isConnected)
            {
                // With no connection there is nothing to wait for, so every network is told at
                // once that sync is achieved.
                SyncAchieved();
                return;
            }

            // Interlocked gives concurrent callers distinct IDs, and the latest one becomes the
            // value a reply must reach.
            var uniqId = Interlocked.Increment(ref m_expectedNonUniqueRandomId);
            m_expectedSyncId = uniqId;

            var txMessage = TxMessage.Allocate(4);
            txMessage.AddInt(m_expectedSyncId);
            // overridePublished lets the sync request go out before Publish.
            SendMessage(txMessage, true);

            ManagementTrace.TraceEvent(TraceEventType.Information, 0, "Sent DSP engine {0} Connection Sync message with ID 0x{1:X}.", DisplayName, uniqId);
        }

        private void HandleConnectionSyncMessage(RxMessage rxMessage)
        {
            var uniqId = rxMessage.ReadInt();
            // Accepts a reply to this request or a later one, and ignores replies to older
            // requests. For example, when expecting 7, a reply of 6 is ignored and 7 or 8
            // completes sync.
            if (uniqId >= m_expectedSyncId)
            {
                ManagementTrace.TraceEvent(TraceEventType.Information, 0, "Received required Connection Sync message (ID 0x{0:X}) from DSP engine {1}.", uniqId, DisplayName);
                SyncAchieved();
            }
        }

        private void SyncAchieved()
        {
            foreach (var networkConnection in m_networkConnections.Values)
            {
                networkConnection.HandleConnectionSyncAchieved();
            }
        }

        /// <summary>
        /// Signature every registered handler must have; it receives the message and does not
        /// return it to the pool.
        /// </summary>
        internal delegate void StubInfo(RxMessage rxMessage);

        #region Diagnostic counters

        /// <summary>
        ///     - When a GUI is viewing a connection this holds counters and state for that GUI.
        /// </summary>
        public class DiagnosticCounters
        {
            /// <summary>
            /// Kept so PrintCounterStatus can read the connection's private sequence numbers.
            /// </summary>
            private readonly Connection m_connection;
            private int m_numMessagesSent;
            private int m_numMessagesReceived;
            private int m_numRxMessagesIgnored;
            private int? m_lastRxMessageCodeProcessed;

            public DiagnosticCounters(Connection connection)
            {
                m_connection = connection;
            }

            public int NumMessagesSent
            {
                get { return m_numMessagesSent; }
                set { m_numMessagesSent = value; }
            }
            public int NumMessagesReceived
            {
                get { return m_numMessagesReceived; }
                set { m_numMessagesReceived = value; }
            }
            public int NumRxMessagesIgnored
            {
                get { return m_numRxMessagesIgnored; }
                set { m_numRxMessagesIgnored = value; }
            }
            public int? LatestRxMessageCodeProcessed
            {
                get { return m_lastRxMessageCodeProcessed; }
                set { m_lastRxMessageCodeProcessed = value; }
            }

            public void PrintCounterStatus()
            {
                var numMessagesSent = NumMessagesSent;
                var numMessagesReceived = NumMessagesReceived;
                var numIgnored = NumRxMessagesIgnored;
                var uniqId = m_connection.m_uniqIdCounter;
                uint? lastUniqId = m_connection.m_lastRxMessageNum;
                var lastMessageCodeProcessed = LatestRxMessageCodeProcessed;

                Console.WriteLine("{0, 12} {1,12} {2,12} {3,12} {4,15} {5,19} {6,18}", "Sent", "Received", "Ignored", "%RxIgnored", "TxSequence", "LatestRxSequence", "LatestRxMsgCode");
                // %RxIgnored is ignored divided by received, shown as a percentage with three
                // decimals; for example, 5 of 2000 gives 0.250 %.
                Console.WriteLine("{0, 12} {1,12} {2,12} {3,12} {4,15} {5,19} {6,18}", numMessagesSent, numMessagesReceived, numIgnored, string.Format("{0:P3}", (double) numIgnored / numMessagesReceived), uniqId, lastUniqId.HasValue ? lastUniqId.Value.ToString(System.Globalization.CultureInfo.CurrentCulture) : "null", lastMessageCodeProcessed);
            }

            public void ResetCounters()
            {
                // Only the counters are reset; the connection's sequence numbers are left as they
                // are.
                NumMessagesSent = 0;
                NumMessagesReceived = 0;
                NumRxMessagesIgnored = 0;
                LatestRxMessageCodeProcessed = null;
            }
        }

        #endregion
    }
}
