using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using DanteFacade.ConMon;
using DanteDotNet;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.Profiling;
using PRIRORA.Severity;
using DanteFacade;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// Client that queues subscription, registration and message requests and submits them from the
    /// runtime worker thread within the time budget it is given. The constructor registers
    /// ProcessWork and WorkIsAvailable with the runtime, and Dispose removes them.
    /// </summary>
    public class Client : DanteFacade.ConMon.Client
    {
        /// <summary>
        /// Requests whose Age exceeds this (ten seconds, assuming Age is in milliseconds) are
        /// cancelled by CancelTimedOutRequests on each work pass.
        /// </summary>
        private const uint MaxRequestAgeMs = 10000;

        private static readonly SeverityTraceSource traceSource;

        private readonly DanteRuntime danteRuntime;
        private readonly string name;
        private readonly Profiler profiler;
        private readonly ChannelRegistrar channelRegistrar;
        private readonly DeviceChannelSubscriber deviceChannelSubscriber;
        private readonly GlobalChannelSubscriber globalChannelSubscriber;
        private VendorMessageHandlerCollection vendorMessageHandlers;
        private bool clientValid;
        private BlankRequest pendingAutoConnectRequest;
        private uint lastPendingRequestCount;
        private int lastQueuedWorkCount;

        static Client()
        {
            // The trace source is shared by all instances and handed to the base class once,
            // before any instance exists.
            traceSource = new SeverityTraceSource( "ConMonClient", SourceLevels.Information );
            SetTrace( traceSource );
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="config">The client configuration.</param>
        /// <param name="dapiEnvironment">The DAPI environment.</param>
        /// <param name="danteRuntime">The runtime on which the client's work is scheduled.</param>
        public Client( ClientConfig config, DapiEnvironment dapiEnvironment, DanteRuntime danteRuntime )
            : base( config, dapiEnvironment )
        {
            PriroraAssert.Assert( config != null, "config != null" );
            PriroraAssert.Assert( dapiEnvironment != null, "dapiEnvironment != null" );
            PriroraAssert.Assert( danteRuntime != null, "danteRuntime != null" );

            name = config.Name;
            // Handlers run under the profiler, so a slow handler is flagged once it passes this
            // tick threshold.
            profiler = new Profiler( this ) { PunctualityThresholdInTicks = 20 };
            channelRegistrar = new ChannelRegistrar( this );
            deviceChannelSubscriber = new DeviceChannelSubscriber( this );
            globalChannelSubscriber = new GlobalChannelSubscriber( this );
            // The setter is used, so Dispose can later clear the collection through the same
            // property.
            VendorMessageHandlers = config.VendorMessageHandlerCollection;
            base.AudinateVendorMessagesHandler = config.AudinateVendorMessagesHandler;
            this.danteRuntime = danteRuntime;

            // From here on the runtime may call ProcessWork and WorkIsAvailable, so every field
            // they read must already be set above.
            DanteRuntime.AddWorkCallback( DanteRuntime.WorkComponent.ConMon, ProcessWork );
            DanteRuntime.AddWorkChecker( WorkIsAvailable );
        }

        private DanteRuntime DanteRuntime => danteRuntime;

        /// <summary>
        /// Gets the name of the client.
        /// </summary>
        public override string Name => name;

        /// <summary>
        /// Gets the profiler used to time work and event handlers.
        /// </summary>
        public Profiler Profiler => profiler;

        /// <summary>
        /// Gets the channel registrar.
        /// </summary>
        public ChannelRegistrar ChannelRegistrar => channelRegistrar;

        /// <summary>
        /// Gets the device channel subscriber.
        /// </summary>
        public DeviceChannelSubscriber DeviceChannelSubscriber => deviceChannelSubscriber;

        /// <summary>
        /// Gets the global channel subscriber.
        /// </summary>
        public GlobalChannelSubscriber GlobalChannelSubscriber => globalChannelSubscriber;

        #region Client side requests (responses queued to main thread)
        
#pragma warning disable SA1401 // Fields must be private
#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Retry entries are always dequeued before new work, so a failed request is resent ahead
        /// of later ones.
        /// </summary>
        readonly ConcurrentQueue<ContextualAction> workQueue = new ConcurrentQueue<ContextualAction>();
        readonly ConcurrentQueue<ContextualAction> retryQueue = new ConcurrentQueue<ContextualAction>();
#pragma warning restore IDE1006 // Naming Styles
#pragma warning restore SA1401 // Fields must be private

        public VendorMessageHandlerCollection VendorMessageHandlers
        {
            get { return vendorMessageHandlers; }
            set { vendorMessageHandlers = value; }
        }

        internal void RequestEnableClientAutoConnect( BlankRequest request, bool isRetry = false )
        {
            // Only one auto-connect request may be pending at a time. ProcessWork sends it and
            // clears the slot on its next pass.
            PriroraAssert.Assert( pendingAutoConnectRequest == null, "Already have a pending enable client auto-connect request." );
            pendingAutoConnectRequest = request;
        }

        public void StartDiagnosticSummaryThread()
        {
            var name = $"{Name} diagnostic summary message loop";

            // Background thread, so it does not keep the process alive at shutdown.
            new Thread(DiagnosticSummaryThread)
            {
                Name = name,
                IsBackground = true
            }.Start();
        }

        public void StopDiagnosticSummaryThread() => StopDiagnosticSummary();

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "We do not want this to fail under any circumstances")]
        private void DiagnosticSummaryThread()
        {
            // Every exception is swallowed so the summary thread cannot bring down the process.
            // The finally block stops the summary whichever way the loop ends.
            try
            {
                DiagnosticSummary();
            }
            catch ( Exception )
            {
            }
            finally
            {
                StopDiagnosticSummary();
            }
        }

        /// <summary>
        /// Gets the maximum number of subscriptions allowed by the device.
        /// </summary>
        /// <value>
        /// The maximum number of subscriptions.
        /// </value>
        public ushort MaxSubscriptions => base.MaxSubscriptions;

        /// <summary>
        /// Gets the number of subscriptions known by the client.
        /// </summary>
        /// <value>
        /// The number of subscriptions.
        /// </value>
        public ushort NumSubscriptions => base.NumSubscriptions;

        internal ClientSubscription GetSubscription( ChannelType channelType, string transmittingDeviceName )
        {
            return base.GetSubscription( channelType, transmittingDeviceName );
        }

        internal bool IsOnSubscribedChannel( ChannelType channelType ) => base.IsGloballySubscribedOnChannel( channelType );

        internal void RequestSubscribe( SubscriptionRequest request, bool isRetry = false ) => QueueWork( () => Subscribe( request ), isRetry );

        internal void RequestUnsubscribe( SubscriptionRequest request, bool isRetry = false ) => QueueWork( () => Unsubscribe( request ), isRetry );

        internal void RequestGlobalSubscribe( GlobalSubscriptionRequest request, bool isRetry = false ) => QueueWork( () => GlobalSubscribe( request ), isRetry );

        internal void RequestGlobalUnsubscribe( GlobalSubscriptionRequest request, bool isRetry = false ) => QueueWork( () => GlobalUnsubscribe( request ), isRetry );

        /// <summary>
        /// Gets or sets the time for a control message to receive a response before
        /// being considered failed.
        /// </summary>
        /// <value>
        /// The control message timeout ms.
        /// </value>
        public uint ControlMessageTimeoutMs
        {
            get => base.ControlMessageTimeoutMs;
            set => base.ControlMessageTimeoutMs = value;
        }

        /// <summary>
        /// Requests to send control message.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="isRetry">Was this request retried due to failure</param>
        public void RequestSendControlMessage( TxMessageRequest request, bool isRetry = false ) => QueueWork( () => SendControlMessage( request ), isRetry );

        /// <summary>
        /// Requests to send monitoring message.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="channelType">Type of the channel.</param>
        /// <param name="isRetry">Was this request retried due to failure</param>
        public void RequestSendMonitoringMessage( TxMessageRequest request, ChannelType channelType, bool isRetry = false ) => QueueWork( () => SendMonitoringMessage( request, channelType ), isRetry );

        internal void RequestRegisterForControlMessages( ValueRequest<bool> request, bool isRetry = false ) => QueueWork( () => RegisterForControlMessages( request ), isRetry );

        internal void RequestRegisterForMonitoringMessages( MonitoringMessageRequest request, bool isRetry = false ) => QueueWork( () => RegisterForMonitoringMessages( request ), isRetry );

        /// <summary>
        /// The caller's member name becomes the context used in profiler and trace labels. isRetry
        /// picks the higher-priority queue.
        /// </summary>
        void QueueWork( Action workMethod, bool isRetry = false, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "" )
        {
            ( isRetry ? retryQueue : workQueue ).Enqueue( new ContextualAction( workMethod, memberName ) );
        }

        /// <summary>
        /// True if there is work available for processing, false otherwise.
        /// </summary>
        /// <returns></returns>
        public bool WorkIsAvailable()
        {
            // There is work if the base has pending requests (they may need cancelling) or either
            // local queue holds entries.
            return base.PendingRequestCount > 0 || !IsWorkQueueEmpty;
        }

        private bool IsWorkQueueEmpty => retryQueue.IsEmpty && workQueue.IsEmpty;

        /// <summary>
        /// This is a snapshot only. Both queues can change concurrently between the two Count
        /// reads.
        /// </summary>
        private int QueuedWorkCount => retryQueue.Count + workQueue.Count;

        private bool TryDequeueWork( out ContextualAction entry )
        {
            return retryQueue.TryDequeue( out entry ) || workQueue.TryDequeue( out entry );
        }

        /// <summary>
        /// Always returns true, whether or not anything was done, including while the client is
        /// disconnected.
        /// </summary>
        private bool ProcessWork( uint timeoutMs )
        {
            // Do we have an auto-connect request that we queued previously?
            if ( pendingAutoConnectRequest != null )
            {
                // Fire it off.
                EnableClientAutoConnect( pendingAutoConnectRequest );
                // Cleared only after the call, so if EnableClientAutoConnect throws, the request
                // stays pending and the next pass sends it again.
                pendingAutoConnectRequest = null;
            }

            // If we're not connected to the device don't do anything.
            if ( State != ClientState.Connected )
            {
                // Queued work is kept rather than dropped while disconnected. It is submitted
                // after reconnection.
                return true;
            }

            // Log the pending request count whenever it changes.
            uint requestCount = PendingRequestCount;
            if ( requestCount != lastPendingRequestCount )
            {
                lastPendingRequestCount = requestCount;
                Trace.TraceEvent( TraceEventType.Verbose, 0, "SubmitPendingRequests: DAPI pending request count {0}, request collection count {1}", requestCount, RequestCollectionCount );
            }

            // Stopwatch to time self, so that the remaining budget can be given to request submission.
            Stopwatch timer = Stopwatch.StartNew();

            CancelTimedOutRequests( timeoutMs );
            // Submission gets whatever budget cancellation left. For example, with a 20 ms budget
            // and 7 ms spent cancelling, submission gets 13 ms. If cancellation overran, the value
            // is negative, and the loop in SubmitRequestWork then stops before dequeuing anything.
            SubmitRequestWork( timeoutMs - timer.ElapsedMilliseconds );

            timer.Stop();

            return true;
        }

        /// <summary>
        /// Cancel outstanding network client timeout requests.
        /// </summary>
        /// <param name="timeoutMs">The timeout ms.</param>
        private void CancelTimedOutRequests( long timeoutMs )
        {
            Stopwatch timer = Stopwatch.StartNew();

            bool completed = true;

            uint requestsCancelled = 0;
            // userInitiated is passed as true for every timeout cancellation. The budget check
            // comes before each cancel, so at least one request is cancelled when timeoutMs is
            // zero or more.
            foreach (var r in AllRequests.Where( q=> q.Age > MaxRequestAgeMs ))
            {
                const bool userInitiated = true;
                
                // Make sure we stay within our time budget
                if ( timer.ElapsedMilliseconds > timeoutMs )
                {
                    completed = false;
                    Trace.TraceEvent( TraceEventType.Verbose, 0, @"CancelTimedOutRequests - yielding after {0} items in {1} ms", requestsCancelled, timer.ElapsedMilliseconds );
                    break;
                }

                Profiler.ProfileAction( () => CancelRequest( r, userInitiated ), "SubmitCancelWork" );
                requestsCancelled++;
            }

            timer.Stop();
            long elapsedMs = timer.ElapsedMilliseconds;

            // Don't log about nothing to do or when we have nothing to say about it.
            if ( requestsCancelled > 0 )
            {
                // C means the pass completed and A means it yielded on the budget.
                Trace.TraceEvent( TraceEventType.Verbose, 0, @"CancelTimedOutRequests ended. {0,2} requests in {1,3} ms {2}", requestsCancelled, elapsedMs, completed ? "C" : "A" );
            }
        }

        /// <summary>
        /// Manage client requests waiting to be invoked.
        /// </summary>
        /// <param name="timeoutMs">The timeout ms.</param>
        private void SubmitRequestWork( long timeoutMs )
        {
            Stopwatch exec = Stopwatch.StartNew();

            if ( QueuedWorkCount != lastQueuedWorkCount )
            {
                Trace.TraceEvent( TraceEventType.Verbose, 0, @"SubmitRequestWork started. {0} items currently queued. Timeout {1} ms.", QueuedWorkCount, timeoutMs );
                // The value is logged only when it changes, to avoid trace spam on every pass.
                lastQueuedWorkCount = QueuedWorkCount;
            }

            bool completed = true;
            uint requestsProcessed = 0;
            // Submission stops once the base reaches ActiveRequestsLimit in-flight requests. The
            // rest stay queued for a later pass.
            while ( PendingRequestCount < ActiveRequestsLimit && !IsWorkQueueEmpty )
            {
                // Make sure we stay within our time budget
                if ( exec.ElapsedMilliseconds > timeoutMs )
                {
                    completed = false;
                    Trace.TraceEvent( TraceEventType.Verbose, 0, @"SubmitRequestWork - yielding after {0} requests in {1} ms", requestsProcessed, exec.ElapsedMilliseconds );
                    break;
                }

                // The result is ignored because the loop condition already saw a non-empty queue,
                // and only this thread dequeues.
                TryDequeueWork( out ContextualAction entry );

                try
                {
                    // Exceptions from a request are logged and do not stop the loop, so one bad
                    // request cannot block the ones behind it.
                    Profiler.ProfileAction( entry.Action, $"SubmitRequestWork ({entry.Context})" );
                }
                catch (Exception ex)
                {
                    Trace.TraceEvent( TraceEventType.Error, 0, string.Format( "Failed to invoke request work with {0}", ex ) );                
                }
                finally
                {
                    // The entry is disposed whether or not its action threw.
                    entry.Dispose();
                }

                ++requestsProcessed;
            }

            exec.Stop();
            long elapsedMs = exec.ElapsedMilliseconds;

            // Don't log about nothing to do or when we have nothing to say about it.
            if ( requestsProcessed > 0 )
            {
                Trace.TraceEvent( TraceEventType.Verbose, 0, @"SubmitRequestWork ended. {0,2} requests in {1,3} ms {2}", requestsProcessed, elapsedMs, completed ? "C" : "A" );
            }
        }
        #endregion

        #region Responses from the device

        /// <summary>
        /// Applies changes to the local subscription cache and device presentation.
        /// </summary>
        /// <param name="changedSubscriptions"></param>
        protected override void ProcessSubscriptionChanges( ClientSubscription[] changedSubscriptions )
        {
            // The base updates its cache first, so the saved config reflects the applied changes.
            base.ProcessSubscriptionChanges( changedSubscriptions );

            // Save local subscriptions (so we can restore them if we next connect to the same device)
            DeviceChannelSubscriber.HandleStoredSubscriptions( changedSubscriptions );
        }

        /// <summary>
        /// Handles a control message received from the device.
        /// </summary>
        /// <param name="message"></param>
        protected override void ProcessControlMessage( RxMessage message )
        {
            base.ProcessControlMessage( message );

            // Give message to the handler, if there is one.
            HandleControlMessage( message );

            // The event is raised after the vendor handler, and only through the profiler, so slow
            // subscribers are measured.
            Profiler.ProfileAction( () => ReceivedControlMessage?.Invoke( this, new ControlMessageEventArgs( message ) ), $"{nameof( ProcessControlMessage )}" );
        }

        /// <summary>
        /// Handles a audio control message received from the device.
        /// </summary>
        /// <param name="channelType">Type of the audio channel</param>
        /// <param name="channelDirection">Direction of the audio channel</param>
        /// <param name="message">The control message</param>
        protected override void ProcessMonitoringMessage( ChannelType channelType, ChannelDirection channelDirection, RxMessage message )
        {
            base.ProcessMonitoringMessage( channelType, channelDirection, message );

            // Give message to the handler, if there is one.
            HandleMonitoringMessage( channelType, channelDirection, message );

            Profiler.ProfileAction( () => ReceivedMonitoringMessage?.Invoke( this, new MonitoringMessageEventArgs( message, channelType, channelDirection ) ), $"{nameof( ProcessMonitoringMessage )}" );
        }
        
        /// <summary>
        /// Handles a metering control message received from the device.
        /// </summary>
        /// <param name="channelDirection"></param>
        /// <param name="message">The metering control message</param>
        protected override void ProcessMeteringMessage( ChannelDirection channelDirection, MeteringRxMessage message )
        {
            base.ProcessMeteringMessage( channelDirection, message );

            OnReceivedMeteringMessage( new MeteringMessageEventArgs( message ) );
        }

        /// <summary>
        /// Occurs when the ControlMessage was received.
        /// </summary>
        public event EventHandler<ControlMessageEventArgs> ReceivedControlMessage;
        /// <summary>
        /// Occurs when the AudioControl message was received.
        /// </summary>
        public event EventHandler<MonitoringMessageEventArgs> ReceivedMonitoringMessage;
        /// <summary>
        /// Occurs when the Metering message was received.
        /// </summary>
        public event EventHandler<MeteringMessageEventArgs> ReceivedMeteringMessage;

        /// <summary>
        /// Call this when the Metering message was received.
        /// </summary>
        protected virtual void OnReceivedMeteringMessage( MeteringMessageEventArgs e )
        {
            Profiler.ProfileAction( () => ReceivedMeteringMessage?.Invoke( this, e ), $"{nameof( OnReceivedMeteringMessage )}" );
        }

        #region Client State

        /// <summary>
        /// Handles when the client connects or disconnects from the device.
        /// </summary>
        /// <param name="oldState"></param>
        protected override void HandleStateChanged( ClientState oldState )
        {
            base.HandleStateChanged( oldState );

            bool isConnected = State == ClientState.Connected;

            // The first connection only marks the client valid. Restoration runs only on later
            // transitions, so the first connect does not replay empty state.
            if ( clientValid )
            {
                bool wasConnected = oldState == ClientState.Connected;

                if ( isConnected && !wasConnected )
                {
                    // A reconnect replays registrations and subscriptions. A disconnect drops only
                    // the device channel subscriptions.
                    ValidateClient( "ConMon Client reconnected" );
                }
                else if ( wasConnected && !isConnected )
                {
                    InvalidateClient( "ConMon Client disconnected" );
                }
            }
            else if ( isConnected )
            {
                clientValid = true; // We connected
            }
        }

        /// <summary>
        /// Handle domain changing.
        /// </summary>
        protected override void HandleDomainChangingEvent()
        {
            base.HandleDomainChangingEvent();
            InvalidateClient( "domain changing" );
            // The browser is told about the domain change after subscriptions are invalidated.
            DanteAPI.Browser.HandleDomainChanging();
        }

        /// <summary>
        /// Handle domain changed.
        /// </summary>
        protected override void HandleDomainChangedEvent()
        {
            base.HandleDomainChangedEvent();
            ValidateClient( "domain changed" );
        }

        /// <summary>
        /// Handle ddm connection event.
        /// </summary>
        /// <param name="ddmIsConnected">ddmIsConnected flag</param>
        protected override void HandleDdmConnectionChangedEvent( bool ddmIsConnected )
        {
            base.HandleDdmConnectionChangedEvent( ddmIsConnected );

            if ( ddmIsConnected )
            {
                ValidateClient( "DDM (re)connected" );
            }
            else
            {
                InvalidateClient( "DDM disconnected" );
            }
        }

        /// <summary>
        /// Restore subscriptions from current configure back to device
        /// </summary>
        /// <param name="reason"></param>
        private void ValidateClient( string reason )
        {
            traceSource.TraceEvent( TraceEventType.Verbose, 0, "Restoring channel registrations and subscriptions because {0}", reason );

            ChannelRegistrar.RemakeRegistrations();
            GlobalChannelSubscriber.FormatPciture();
            // Device subscriptions are enqueued rather than restored directly, so they go through
            // the worker queue.
            DeviceChannelSubscriber.RemakeInvalidatedSubscriptions();
        }

        /// <summary>
        /// Unsubscribe all devices channels 
        /// </summary>
        /// <param name="reason"></param>
        private void InvalidateClient( string reason )
        {
            traceSource.TraceEvent( TraceEventType.Verbose, 0, "Invalidating channel subscriptions because {0}", reason );

            DeviceChannelSubscriber.InvalidateSubscriptions();
        }

        #endregion

        #endregion

        #region Vendor Message Processing
        /// <summary>
        /// Resolves the action to process the messages based on the vendor ID
        /// </summary>
        /// <param name="message"></param>
        /// <param name="actionToPerform"></param>
        private void ResolveMenuItem( RxMessage message, Action<VendorMessageHandler> actionToPerform )
        {
            PriroraAssert.Assert( message != null, "message != null" );
            PriroraAssert.Assert( actionToPerform != null, "actionToPerform != null" );

            // Messages from vendors with no handler, or any message once the collection is null
            // after Dispose, are silently ignored.
            VendorMessageHandler handler = VendorMessageHandlers?.GetHandler( message.Head.VendorId );
            if ( handler == null )
            {
                return;
            }

            try
            {
                actionToPerform( handler );
            }
            #region Catch user exception
            catch ( Exception e )
            {
                // The full exception and message body are logged only in development mode.
                // Otherwise only the exception message is logged.
                string messageDetail = ProcessUtil.IsInDevelopmentMode ? $"\n{e}\n{message.Body}" : e.Message;
                Trace.TraceEvent( TraceEventType.Error, 0,
                    "Client encountered exception processing message from id={0} [vendor={1}]: {2}.", message.Head.SourceDeviceId, handler.VendorId, messageDetail );
            }
            #endregion
        }

        /// <summary>
        /// The client will handle control message depending on the vendor ID
        /// </summary>
        /// <param name="message"></param>
        private void HandleControlMessage( RxMessage message )
        {
            PriroraAssert.Assert( message != null, "message != null" );

            ResolveMenuItem( message, handler => handler.HandleControlMessage( message ) );
        }

        /// <summary>
        /// The client will handle monitoring message depending on the vendor ID
        /// </summary>
        /// <param name="channelType"></param>
        /// <param name="channelDirection"></param>
        /// <param name="message"></param>
        private void HandleMonitoringMessage( ChannelType channelType, ChannelDirection channelDirection, RxMessage message )
        {
            PriroraAssert.Assert( message != null, "message != null" );

            ResolveMenuItem( message, handler => handler.HandleMonitoringMessage( message, channelType, channelDirection ) );
        }
        #endregion
        #region ToString, Disposal
        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format( "ConMon Client \"{0}\" [{1}]", Name, State );
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="canDisposeManagedResources"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        [SuppressMessage( "StyleCOP.CSharp.MaintainabilityRules", "SA1124:Do not use regions", Justification = "Regions are used to clearly identify logical groups of code")]
        protected override void Dispose( bool canDisposeManagedResources )
        {
            // Teardown must run on the worker thread. On any other thread, the object is handed to
            // the runtime, which is expected to dispose it there.
            if ( DanteRuntime.IsCurrentThreadEventLoop() )
            {
                try
                {
                    if ( canDisposeManagedResources )
                    {
                        ReceivedControlMessage = null;
                        ReceivedMonitoringMessage = null;
                        ReceivedMeteringMessage = null;

                        VendorMessageHandlers = null;

                        // Unregistering stops the runtime from calling back into a disposed
                        // client.
                        DanteRuntime.RemoveWorkChecker( WorkIsAvailable );
                        DanteRuntime.RemoveWorkCallback( DanteRuntime.WorkComponent.ConMon );

                        Profiler.Dispose();
                    }
                }
                finally
                {
                    // The base is disposed even if the managed cleanup above throws.
                    base.Dispose( canDisposeManagedResources );
                }
            }
            else
            {
                DanteRuntime.DestroyConMonClient( this );
            }
        }
        #endregion
    }
}
