/*
 * Wraps one native connection-monitoring client, reached through the pointer held in
 * m_dapiResourceId, and turns its callbacks into managed state and overridable handlers. The
 * internal Process methods receive native notifications. They update the cached connection state,
 * route control and monitoring messages by vendor and channel type, and raise domain, DDM and
 * body-size events. Outstanding requests live in m_requests under m_requestLock and are cancelled
 * when the connection leaves Connected or the client is invalidated. The maximum body sizes are
 * static, so every instance shares them. A separate blocking loop prints periodic send, receive
 * and latency statistics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace DanteFacade.ConMon
{
    public abstract partial class Client : IDisposable
    {
        /// <summary>
        /// Returns the static source installed through SetTrace, which is shared by every client.
        /// </summary>
        public static TraceSource Trace => s_traceSource;

        public abstract string Name { get; }

        // -------------------------- Public state properties --------------------------

        public ClientState State => m_connectionState;

        public unsafe Version ServerVersion
        {
            get
            {
                // Native getters like this one cast m_dapiResourceId back to the native client
                // pointer, so they read through whatever handle is current; after Invalidate that
                // handle is zero.
                var version = Module1.conmon_client_get_server_version((conmon_client*)m_dapiResourceId.ToPointer());
                // A null native version becomes Version.Null rather than null, whereas InstanceId
                // below returns null for a missing value.
                return (version != null) ? new Version(*(version)) : Version.Null;
            }
        }

        /// <summary>
        /// Copies the native character string into a new managed string on every read.
        /// </summary>
        public unsafe string DanteDeviceName => new string(Module1.conmon_client_get_dante_device_name((conmon_client*)m_dapiResourceId.ToPointer()));

        public unsafe InstanceId InstanceId
        {
            get
            {
                var instanceId = Module1.conmon_client_get_instance_id((conmon_client*)m_dapiResourceId.ToPointer());
                return (instanceId != null) ? new InstanceId(*instanceId) : null;
            }
        }

        public unsafe string DnsDomainName => new string(Module1.conmon_client_get_dns_domain_name((conmon_client*)m_dapiResourceId.ToPointer()));

        /// <summary>
        /// Only a native result of exactly 1 counts as active; any other value reads as false.
        /// </summary>
        public unsafe bool MeteringChannelIsActive => (Module1.conmon_client_is_metering_channel_active((conmon_client*)m_dapiResourceId.ToPointer()) == 1);

        public AudinateVendorMessagesHandler AudinateVendorMessagesHandler
        {
            get => m_audinateVendorMessagesHandler;
            set => m_audinateVendorMessagesHandler = value;
        }

        public string GetRequestsDiagnosticString()
        {
            return m_requests.ToString();
        }
        
        internal static uint ControlMessageMaxBodySizeBytes => s_controlMessageMaxBodySize;

        internal static uint MonitoringMessageMaxBodySizeBytes => s_monitoringMessageMaxBodySize;

        /// <summary>
        /// One registry is shared by all clients; Invalidate removes the entry keyed by this
        /// client's handle.
        /// </summary>
        internal static ClientRegistry Instances = new ClientRegistry();

        /// <summary>
        /// Guards against a second teardown: once Invalidate has zeroed the handle, later calls
        /// such as Dispose do nothing.
        /// </summary>
        private void InvalidateIfValid() {
            if (m_dapiResourceId != IntPtr.Zero) 
                Invalidate();
        }


        // -------------------------- Internal invalidation --------------------------

        internal unsafe void Invalidate()
        {
            lock (m_requestLock)
            {
                // The order matters. Requests are dropped and the native client deleted first, and
                // the handle is still needed as the registry key when deregistering. Only then is
                // it zeroed. The request lock keeps CancelRequest and state-change cancellation
                // from running in the middle of this teardown.
                m_requests.Clear();
                Module1.conmon_client_delete((conmon_client*)m_dapiResourceId.ToPointer());
                Instances.Deregister(m_dapiResourceId);
                m_dapiResourceId = IntPtr.Zero;
            }
        }

        // -------------------------- Internal Handlers --------------------------

        internal unsafe void ProcessConnectionStateChanged()
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, "RECV: Connection State Changed.");

            // The previous state is captured before it is overwritten so that HandleStateChanged
            // sees both sides of the transition; a repeated notification with an unchanged state
            // triggers nothing.
            var state = m_connectionState;
            var connectionState = (ClientState)Module1.conmon_client_state((conmon_client*)m_dapiResourceId.ToPointer());
            if (connectionState != m_connectionState)
            {
                m_connectionState = connectionState;
                Trace.TraceEvent(TraceEventType.Information, 0, "Connection state changed to {0}.", connectionState);
                HandleStateChanged(state);
            }
        }

        internal void ProcessSocketsChanged()
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, "RECV: Sockets Changed.");
            // Only records that the sockets changed; no handler runs here.
            m_socketsChanged = true;
        }

        /// <summary>
        /// Network, device-name and DNS-domain notifications are accepted and ignored; the current
        /// values are read on demand through the properties above.
        /// </summary>
        internal void ProcessNetworksChanged() { }

        internal void ProcessDanteDeviceNameChanged() { }

        internal void ProcessDnsDomainNameChanged() { }

        internal unsafe void ProcessEvent(conmon_client_event* ev)
        {
            // Each bit of the flag word is tested on its own, so one event can run several
            // handlers in a fixed order. For example, flags 67 (64+2+1) run the domain-changing,
            // domain-changed and body-size handlers, but not the DDM handler.
            var flags = Module1.conmon_client_event_get_flags(ev);

            if ((flags & 1) != 0)
                HandleDomainChangingEvent();

            if ((flags & 2) != 0)
                HandleDomainChangedEvent();

            if ((flags & 4) != 0)
            {
                // The native connection flag is normalised to 0 or 1 before it is turned into the
                // bool passed to the handler.
                byte connectionState = Module1.conmon_client_get_ddm_is_connected((conmon_client*)m_dapiResourceId.ToPointer()) == 0 ? (byte)0 : (byte)1;
                HandleDdmConnectionChangedEvent(connectionState != 0);
            }
            if ((flags & 64) != 0)
                HandleMaxBodySizeChangedEvent();
        }

        // -------------------------- Overridable handlers --------------------------

        protected virtual void ProcessControlMessage(RxMessage message) { }

        internal unsafe void ProcessControlMessage(conmon_message_head* head, conmon_message_body_t* body)
        {
            // Wraps the raw native pointers so overrides receive a managed message object.
            RxMessage message = new RxMessage(head, body);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "RECV: Control Message ({0}).", message.Head.SourceDeviceId);

            // The receive count is bumped under the diagnostic lock so that DiagnosticSummary
            // reads and resets a consistent delta.
            lock (m_diagnosticSummaryLock)
            {
                m_diagControlRecvDelta++;
            }
            ProcessControlMessage(message);
        }

        protected virtual void ProcessMonitoringMessage(ChannelType channelType, ChannelDirection channelDirection, RxMessage message) { }

        internal unsafe void ProcessMonitoringMessage(ushort channelType, ushort channelDirection, conmon_message_head* head, conmon_message_body_t* body)
        {
            // The raw ushort values are cast directly, so values with no matching enum member pass
            // through unchanged.
            ChannelType channelTypeEnum = (ChannelType)channelType;
            ChannelDirection channelDirectionEnum = (ChannelDirection)channelDirection;
            lock (m_diagnosticSummaryLock)
            {
                m_diagMonitorRecvDelta++;
            }

            // Messages are split by vendor id first. Anything without the Audinate vendor id
            // reaches the overridable ProcessMonitoringMessage only if its channel type is not
            // None; otherwise it is traced and dropped.
            if (Module1.conmon_vendor_id_equals(Module1.conmon_message_head_get_vendor_id(head), Module1.CONMON_VENDOR_ID_AUDINATE) == 0) // Non-Audinate Message
            {
                if (channelTypeEnum != ChannelType.None)
                {
                    RxMessage message = new RxMessage(head, body);
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "RECV: PRIRORA Monitoring Message ({0}, {1}, {2}).", 
                        message.Head.SourceDeviceId, channelTypeEnum, channelDirectionEnum);
                    ProcessMonitoringMessage(channelTypeEnum, (ChannelDirection)channelDirection, message);
                }
                else
                {
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "RECV: PRIRORA Monitoring Message ({0}, {1}).", ChannelType.None, channelDirectionEnum);
                }
            }
            else // Audinate Message
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "RECV: Monitoring Message ({0}, {1}).", channelTypeEnum, channelDirectionEnum);

                // Audinate metering messages are decoded as MeteringRxMessage for
                // ProcessMeteringMessage. Every other Audinate channel goes to the vendor handler,
                // or is dropped when none is set.
                if (channelTypeEnum == ChannelType.Metering)
                {
                    ProcessMeteringMessage(channelDirectionEnum, new MeteringRxMessage(head, body));
                }
                else
                {
                    // Reading the property once means the null check and the call use the same
                    // handler even if it is replaced concurrently.
                    var vendorMessageHandler = AudinateVendorMessagesHandler;
                    if (vendorMessageHandler != null)
                        vendorMessageHandler.ProcessMessage(channelTypeEnum, channelDirectionEnum, head, body);
                }
            }
        }

        protected static void SetTrace(TraceSource traceSource)
        {
            s_traceSource = traceSource;
        }


        // -------------------------- Protected API. Ineffective if called before client is connected. --------------------------

        protected uint ActiveRequestsLimit => m_activeRequestsLimit;
        /// <summary>
        /// Queries the native client, so this count can differ from RequestCollectionCount, which
        /// counts managed entries.
        /// </summary>
        protected unsafe uint PendingRequestCount => Module1.conmon_client_requests_pending((conmon_client*)m_dapiResourceId.ToPointer());
        protected uint RequestCollectionCount => m_requests.Count;
        protected List<Request> AllRequests => m_requests.All;

        /// <summary>
        /// The native cancel and the removal from m_requests happen together under the request
        /// lock. The completion callback runs after the lock is released and receives
        /// PRIRORA_ERR_CANCELLED_TIMEDOUT when isTimeOut is true, otherwise PRIRORA_ERR_CANCELLED.
        /// </summary>
        protected unsafe void CancelRequest(Request request, bool isTimeOut)
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, "CancelRequest: cancelling {0}.", request);

            lock (m_requestLock)
            {
                Module1.conmon_client_request_cancel((conmon_client*)m_dapiResourceId.ToPointer(), request.Id);
                m_requests.Remove(request);
            }

            var result = (isTimeOut) ? Result.PRIRORA_ERR_CANCELLED_TIMEDOUT : Result.PRIRORA_ERR_CANCELLED;
            request.ProcessResponse(result);
        }

        /// <summary>
        /// A null request is only logged. Auto-connect is attempted only from NoConnection; in any
        /// other state a warning is traced and the request still completes with AUD_SUCCESS.
        /// </summary>
        protected unsafe void EnableClientAutoConnect(BlankRequest request)
        {
            if (request == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "EnableClientAutoConnect: Null request.");
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "EnableClientAutoConnect");

                if (m_connectionState != ClientState.NoConnection)
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, "EnableClientAutoConnect: cannot configure auto-connection unless there is no current connection.");
                    request.ProcessResponse(Result.AUD_SUCCESS);
                }
                else 
                { 
		            var ret = Module1.conmon_client_auto_connect((conmon_client*)m_dapiResourceId.ToPointer());

                    // A failure is logged, but the native result, success or not, is always
                    // delivered to the request.
                    if (ret != (uint)Result.AUD_SUCCESS)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "Failed requesting client auto-connect: {0}", Module1.ResultToString((Result)ret));
                    }

			        request.ProcessResponse((Result)ret);
                }
            }
        }

        // -------------------------- Subscriptions API --------------------------

        protected unsafe ushort MaxSubscriptions => Module1.conmon_client_max_subscriptions((conmon_client*)m_dapiResourceId.ToPointer());

        protected unsafe ushort NumSubscriptions
        {
            get
            {
                // Counts occupied slots by probing every index below the native maximum. For
                // example, with a maximum of 4 and only slots 0 and 2 filled, the result is 2.
                ushort numSubscriptions = 0;
                var client = (conmon_client*)m_dapiResourceId.ToPointer();
                var maxSubscriptions = Module1.conmon_client_max_subscriptions(client);
                for (var i = 0; i < maxSubscriptions; i++)
                {
                    if (Module1.conmon_client_subscription_at_index(client, (ushort)i) != null)
                        ++numSubscriptions;
                }
                return numSubscriptions;
            }
        }

        protected unsafe List<ClientSubscription> AllSubscriptions
        {
            get
            {
                // Uses the same slot scan as NumSubscriptions and wraps each non-null native
                // subscription pointer in a ClientSubscription; the list is built fresh on every
                // read.
                var subscriptions = new List<ClientSubscription>();
                var client = (conmon_client*)m_dapiResourceId.ToPointer();
                var maxSubscriptions = Module1.conmon_client_max_subscriptions(client);
                for (var i = 0; i < maxSubscriptions; i++)
                {
                    var subscription = Module1.conmon_client_subscription_at_index(client, (ushort)i);
                    if (subscription != null)
                    {
                        var subscriptionPointer = new IntPtr(subscription);
                        subscriptions.Add(new ClientSubscription(subscriptionPointer));
                    }
                }
                return subscriptions;
            }
        }

        protected ClientSubscription GetSubscription(ChannelType channelType, string deviceName)
        {
            // Builds a new ClientSubscription from the client handle, channel type and device name
            // on each call.
            return new ClientSubscription(m_dapiResourceId, channelType, deviceName);
        }

        protected unsafe bool IsGloballySubscribedOnChannel(ChannelType channelType)
        {
            // Any non-zero native result counts as subscribed.
            return (Module1.conmon_client_is_subscribed_global((conmon_client*)m_dapiResourceId.ToPointer(), (ushort)channelType) != 0);
        }

        // -------------------------- Protected Config --------------------------

        protected uint ControlMessageTimeoutMs
        {
            get => m_controlMessageTimeoutMs;
            set => m_controlMessageTimeoutMs = value;
        }

        // -------------------------- Internal constants and settings --------------------------

        internal int ConnectionCheckWaitTimeMs;
        internal int ConnectionWaitDiagnosticPeriodMs;
        private uint DefaultControlMessageTimeoutMs;

        private static TraceSource s_traceSource;

        // -------------------------- Overridable Handlers --------------------------

        protected virtual void ProcessSubscriptionChanges(ClientSubscription[] changedSubscriptions) { }

        protected virtual void ProcessMeteringMessage(ChannelDirection channelDirection, MeteringRxMessage message) { }

        /// <summary>
        /// Runs on every real transition. Body sizes are refreshed on entering Connected. Leaving
        /// Connected cancels every tracked request with PRIRORA_ERR_CANCELLED.
        /// </summary>
        protected virtual unsafe void HandleStateChanged(ClientState oldState)
        {
            if (m_connectionState == ClientState.Connected)
            {
                s_controlMessageMaxBodySize = (uint)Module1.conmon_client_control_message_max_body_size((conmon_client*)m_dapiResourceId.ToPointer());
                s_monitoringMessageMaxBodySize = (uint)Module1.conmon_client_monitoring_message_max_body_size((conmon_client*)m_dapiResourceId.ToPointer());
            }

            if (oldState == ClientState.Connected)
            {
                List<Request> requests;
                lock (m_requestLock)
                {
                    // A snapshot is taken and the collection cleared under the lock. Cancellation
                    // then runs outside it, so each CancelRequest takes the lock on its own and
                    // every callback runs unlocked.
                    requests = m_requests.All;
                    m_requests.Clear();
                }

                if (requests.Count != 0)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0,
                        "HandleStateChanged: cancelling {0} requests because client is in state {1}.",
                        requests.Count, m_connectionState);

                    foreach (var request in requests)
                        CancelRequest(request, false);

                    // After cancelling, the native side is queried again; a non-zero count there
                    // is only logged as an error.
                    if (PendingRequestCount != 0)
                        Trace.TraceEvent(TraceEventType.Error, 0, "HandleStateChanged: client still has {0} pending requests", PendingRequestCount);
                }
            }
        }

        // The Dante domain is about to change.
        protected virtual void HandleDomainChangingEvent() { }

        //The Dante domain has changed.
        protected virtual void HandleDomainChangedEvent() { }

        //The client has either connected or disconnected from the DDM.
        protected virtual void HandleDdmConnectionChangedEvent(bool ddmIsConnected) { }

        // -------------------------- Local private fields --------------------------

        private bool m_socketsChanged;

        private IntPtr m_dapiResourceId;

        /// <summary>
        /// Cached copy of the native state, changed only by ProcessConnectionStateChanged when the
        /// native value differs.
        /// </summary>
        private ClientState m_connectionState;

        private object m_requestLock;

        /// <summary>
        /// These defaults apply until a client reaches Connected or reports a body-size change.
        /// Because the fields are static, the latest refresh from any client applies to all
        /// clients.
        /// </summary>
        private static uint s_controlMessageMaxBodySize = 1448;
        private static uint s_monitoringMessageMaxBodySize = 1448;

        private RequestCollection<Request> m_requests;
        private uint m_activeRequestsLimit;

        private uint m_controlMessageTimeoutMs;

        private AudinateVendorMessagesHandler m_audinateVendorMessagesHandler;

        // -------------------------- Diagnostic Summary --------------------------
        private bool m_runDiagnosticSummary;
        /// <summary>
        /// Guards the diagnostic counters below, shared between the receive paths and
        /// DiagnosticSummary.
        /// </summary>
        private object m_diagnosticSummaryLock;

        /// <summary>
        /// Delta counters hold activity since the last printed summary, and Total counters hold
        /// everything folded in before it. Each printed overall figure is total plus delta.
        /// </summary>
        private uint m_diagControlSentDelta;
        private uint m_diagControlSentTotal;
        private uint m_diagControlRecvDelta;
        private uint m_diagControlRecvTotal;

        private uint m_diagMonitorSentDelta;
        private uint m_diagMonitorSentTotal;
        private uint m_diagMonitorRecvDelta;
        private uint m_diagMonitorRecvTotal;

        private uint m_diagControlLatencyDeltaTotal;
        private uint m_diagControlLatencyDeltaMax;
        private uint m_diagControlLatencyTotal;
        private uint m_diagControlLatencyMax;

        private uint m_diagResponseCountDelta;
        private uint m_diagResponseCountTotal;
        private uint m_diagResponseTimeDelta;
        private uint m_diagResponseTimeDeltaMax;
        private uint m_diagResponseTimeTotal;
        private uint m_diagResponseTimeMax;

        /// <summary>
        /// Blocks the calling thread in a polling loop until StopDiagnosticSummary clears
        /// m_runDiagnosticSummary; a second call while the loop is running returns at once. The
        /// first summary prints immediately, then one every 15000 ms measured by GetTickCount64.
        /// </summary>
        protected void DiagnosticSummary()
        {
            if (m_runDiagnosticSummary == false)
            {
                ulong nextSummaryPrint = Win32.GetTickCount64();
                m_runDiagnosticSummary = true;

                while (m_runDiagnosticSummary)
                {
                    if (Win32.GetTickCount64() >= nextSummaryPrint)
                    {
                        lock (m_diagnosticSummaryLock)
                        {
                            var summary = new StringBuilder();
                            summary.AppendLine();
                            summary.Append("Type      Sent              Recv").AppendLine();

                            // For example, if 3 responses take 300 ms in this period, the period
                            // average is 100. With 7 earlier responses and 700 ms already in the
                            // total, the overall mean is 1000/10 = 100. Integer division
                            // truncates, and a zero count gives 0 instead of dividing.
                            uint responseAverage = (m_diagResponseCountDelta > 0) ? m_diagResponseTimeDelta / m_diagResponseCountDelta : 0;
                            uint responseTotal = m_diagResponseCountTotal + m_diagResponseCountDelta;

                            // The time and latency totals absorb their delta before the mean is
                            // computed, and each divisor also adds the delta count, so both sides
                            // of every mean cover the same messages.
                            m_diagResponseTimeTotal += m_diagResponseTimeDelta;
                            var responseTimeMean = (responseTotal > 0) ? m_diagResponseTimeTotal / responseTotal : 0;
                            m_diagResponseTimeMax = (m_diagResponseTimeDeltaMax > m_diagResponseTimeMax) ? m_diagResponseTimeDeltaMax : m_diagResponseTimeMax;

                            summary.Append("Ctrl      ").AppendFormat("{0,4}", m_diagControlSentDelta).Append(" (").AppendFormat("{0,9}", m_diagControlSentTotal + m_diagControlSentDelta).Append(")")
                              .Append("  ").AppendFormat("{0,4}", m_diagControlRecvDelta).Append(" (").AppendFormat("{0,9}", m_diagControlRecvTotal + m_diagControlRecvDelta).Append(")").AppendLine();

                            summary.Append("Mon       ").AppendFormat("{0,4}", m_diagMonitorSentDelta).Append(" (").AppendFormat("{0,9}", m_diagMonitorSentTotal + m_diagMonitorSentDelta).Append(")")
                              .Append("  ").AppendFormat("{0,4}", m_diagMonitorRecvDelta).Append(" (").AppendFormat("{0,9}", m_diagMonitorRecvTotal + m_diagMonitorRecvDelta).Append(")").AppendLine();

                            // Send latency is averaged per sent control message, using the sent
                            // counts as divisors.
                            uint sendAverage = (m_diagControlSentDelta > 0) ? m_diagControlLatencyDeltaTotal / m_diagControlSentDelta : 0;
                            uint sendCount = m_diagControlSentTotal + m_diagControlSentDelta;
                            m_diagControlLatencyTotal += m_diagControlLatencyDeltaTotal;
                            var sendMean = (sendCount > 0) ? m_diagControlLatencyTotal / sendCount : 0;
                            m_diagControlLatencyMax = (m_diagControlLatencyDeltaMax > m_diagControlLatencyMax) ? m_diagControlLatencyDeltaMax : m_diagControlLatencyMax;

                            summary.Append("Response  ").AppendFormat("{0,4}", m_diagResponseCountDelta).Append(" (").AppendFormat("{0,9}", responseTotal).Append(")").AppendLine();

                            summary.AppendLine();
                            summary.Append("Latency/ms  Mean          Max").AppendLine();

                            summary.Append("Send Ctrl   ").AppendFormat("{0,4}", sendAverage).Append(" (").AppendFormat("{0,5}", sendMean).Append(")")
                              .Append("  ").AppendFormat("{0,4}", m_diagControlLatencyDeltaMax).Append(" (").AppendFormat("{0,5}", m_diagControlLatencyMax).Append(")").AppendLine();

                            summary.Append("Response    ").AppendFormat("{0,4}", responseAverage).Append(" (").AppendFormat("{0,5}", responseTimeMean).Append(")")
                              .Append("  ").AppendFormat("{0,4}", m_diagResponseTimeDeltaMax).Append(" (").AppendFormat("{0,5}", m_diagResponseTimeMax).Append(")").AppendLine();

                            s_traceSource.TraceEvent(TraceEventType.Information, 0, summary.ToString());

                            // After printing, the count deltas are folded into their totals and
                            // every delta is reset, which starts a new period; the time and
                            // latency totals were already folded above.
                            m_diagControlSentTotal += m_diagControlSentDelta;
                            m_diagControlRecvTotal += m_diagControlRecvDelta;
                            m_diagMonitorSentTotal += m_diagMonitorSentDelta;
                            m_diagMonitorRecvTotal += m_diagMonitorRecvDelta;

                            m_diagResponseCountTotal += m_diagResponseCountDelta;

                            m_diagControlSentDelta = 0;
                            m_diagControlRecvDelta = 0;
                            m_diagMonitorSentDelta = 0;
                            m_diagMonitorRecvDelta = 0;
                            m_diagControlLatencyDeltaTotal = 0;
                            m_diagControlLatencyDeltaMax = 0;
                            m_diagResponseCountDelta = 0;
                            m_diagResponseTimeDelta = 0;
                            m_diagResponseTimeDeltaMax = 0;

                            // The next deadline is advanced from the previous deadline rather than
                            // from the current time, so prints stay on fixed 15-second steps even
                            // when one runs late.
                            nextSummaryPrint += 15000;
                        }
                    }
                }
                m_runDiagnosticSummary = false;
            }
        }

        protected void StopDiagnosticSummary()
        {
            m_runDiagnosticSummary = false;
        }

        /// <summary>
        /// The limit can only be changed in NoConnection; a null config or any other state logs an
        /// error and changes nothing. A null RequestLimit keeps the native default. Otherwise the
        /// native side may grant a different value, which only triggers a warning; for example,
        /// asking for 64 and being granted 32.
        /// </summary>
        private unsafe void ConfigureRequestLimit(ClientConfig config)
        {
            if (config == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Null config.");
            }
            else if (m_connectionState != ClientState.NoConnection)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Request limit can not be reconfigured once client is connected or connecting.");
            }
            else
            {
                conmon_client* client = (conmon_client*)m_dapiResourceId.ToPointer();

                var requestLimit = config.RequestLimit;
                if (requestLimit == null)
                {
                    var currentLimit = Module1.conmon_client_request_limit(client);
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "Using default request limit of {0}.", currentLimit);
                }
                else
                {
                    var configuredLimit = (uint) requestLimit;
                    var achievedLimit = Module1.conmon_client_set_request_limit(client, configuredLimit);

                    if (achievedLimit == configuredLimit)
                        Trace.TraceEvent(TraceEventType.Verbose, 0, "Request limit of {0} was successfully configured.", configuredLimit);
                    else
                        Trace.TraceEvent(TraceEventType.Warning, 0, "Request limit of {0} required but achieved {1}.", configuredLimit, achievedLimit);
                }
            }
        }

        private unsafe void HandleMaxBodySizeChangedEvent()
        {
            // Refreshes the shared static sizes from this client, as HandleStateChanged does on
            // entering Connected.
            s_controlMessageMaxBodySize = (uint)Module1.conmon_client_control_message_max_body_size((conmon_client*)m_dapiResourceId.ToPointer());
            s_monitoringMessageMaxBodySize = (uint)Module1.conmon_client_monitoring_message_max_body_size((conmon_client*)m_dapiResourceId.ToPointer());
        }

        /// <summary>
        /// Only explicit disposal tears down the native client; a call with false does nothing
        /// here.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool explicitDispose)
        {
            if (explicitDispose)
            {
                InvalidateIfValid();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
