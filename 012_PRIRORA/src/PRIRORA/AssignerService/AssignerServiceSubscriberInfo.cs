/*
 * AssignerServiceSubscriberInfo holds the server-side state for one connected client: its
 * operation context, connection data, surface id, cached callback version and the tick count of
 * the last successful send. Outgoing callbacks are not sent by the caller; the Batch* methods
 * clone arguments, stamp a sequence number and hand elements to a private Batcher. The Batcher
 * sends them from its own background thread via ReturnBatch on the client's callback channel.
 * PrepareSubscriberForRemoval marks the subscriber inactive and blocks until that thread stops;
 * later Batch* calls only log an error. A failed send aborts the client channel and stops the
 * Batcher thread while the subscriber itself stays marked active.
 */
namespace PRIRORA.AssignerService
{
    using NetworkTypes;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.ServiceModel;
    using AssignerInterface;
    using Severity;
    using System.Threading;
    using UtilsLib;

    public class AssignerServiceSubscriberInfo
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignerServiceSubscriberInfo");

        private Batcher batcher;
        private readonly OperationContext context;
        private readonly ServerLocation clientsIdeaOfServerLocation;
        private readonly AssignerService service;
        private int lastUpdateTicks;
        private readonly string diagName;
        private readonly object sequenceLock = new object();
        private readonly object lastUpdateLock = new object();
        private bool active = true;
        private int? callbackVersion;
        private SurfaceId surfaceId;
        private readonly ClientConnectionData connectionData;
        /// <summary>
        /// The counter starts 100 below int.MaxValue, so wrap-around happens early. Calls 1 to 100
        /// return MaxValue-99 up to MaxValue. In the default unchecked context the 101st call
        /// overflows to MinValue, and the mask turns that into 0. Masked values are never negative,
        /// so a generated number can never collide with the -2 marker that callers keep.
        /// </summary>
        private int sequenceNo = int.MaxValue - 100;

        public AssignerServiceSubscriberInfo(OperationContext context,
            ClientConnectionData clientConnection, ServerLocation clientsIdeaOfServerLocation,
            AssignerService service)
        {
            connectionData = clientConnection;
            this.context = context;
            this.clientsIdeaOfServerLocation = clientsIdeaOfServerLocation;
            this.service = service;
            // The Batcher constructor reads Name and ConnectionData, so connectionData must
            // already be assigned; the sender thread starts here.
            batcher = new Batcher(this);
            diagName = Name + "|" + ConnectionData.EndpointType + "|" + ClientInstanceId;
            // Without an Index the surface id stays at its default value and only an error is
            // traced.
            if (clientConnection.Index.HasValue)
                SurfaceId = new SurfaceId(clientConnection.ConnectivityMode, clientConnection.Index.Value);
            else
                trace.TraceEvent(TraceEventType.Error, 0, "AssignerServiceSubscriberInfo: Could not set Surface ID as Index was null.");
            // Environment.TickCount is milliseconds since system start and wraps, so consumers of
            // LastUpdateTicks should compare differences rather than absolute values.
            LastUpdateTicks = Environment.TickCount;
        }

        public SurfaceId SurfaceId
        {
            get { return surfaceId; }
            set { surfaceId = value; }
        }

        public ServerLocation ClientsIdeaOfServerLocation
        {
            get { return clientsIdeaOfServerLocation; }
        }

        public ClientConnectionData ConnectionData
        {
            get { return connectionData; }
        }

        /// <summary>
        /// Only logs; callers that ignore the result, such as the Context getter and AbortChannel,
        /// carry on after removal.
        /// </summary>
        private bool CheckActive()
        {
            if (!active)
                trace.TraceEvent(TraceEventType.Error, 0, "CheckActive: Attempt to access a subscriber {0} which has been prepared for removal.", diagName);
            return active;
        }

        /// <summary>
        /// active is cleared before stopping so the Batch* methods stop reaching the batcher. Stop
        /// blocks until the sender thread exits, which includes waiting for any ReturnBatch call in
        /// progress. batcher is then nulled, which is why Show reads metrics only while active.
        /// </summary>
        public void PrepareSubscriberForRemoval()
        {
            active = false;
            batcher.Stop();
            batcher = null;
        }

        public bool Active
        {
            get { return active; }
        }

        public OperationContext Context
        {
            get
            {
                CheckActive();
                return context;
            }
        }

        public string Name
        {
            get { return ConnectionData.EndpointMachineName; }
        }

        public int ClientInstanceId
        {
            get { return ConnectionData.InstanceId; }
        }

        public string DiagName
        {
            get { return diagName; }
        }

        /// <summary>
        /// Written by the Batcher thread after each list send and readable from other threads,
        /// hence the dedicated lock.
        /// </summary>
        public int LastUpdateTicks
        {
            get
            {
                lock (lastUpdateLock)
                    return lastUpdateTicks;
            }
            set
            {
                lock (lastUpdateLock)
                    lastUpdateTicks = value;
            }
        }

        /// <summary>
        /// Called from the Batcher thread when a send throws; an already closed channel is left
        /// alone.
        /// </summary>
        public void AbortChannel()
        {
            CheckActive();
            if (Context.Channel.State != CommunicationState.Closed)
                Context.Channel.Abort();
        }

        /// <summary>
        /// The first call asks the client over the callback channel and caches the answer. Any
        /// exception caches 1 instead, so a failed query is never retried.
        /// </summary>
        public int CallbackVersion()
        {
            // Determine and return the callback version using the AssignerServiceCallbackVersion message.
            if (!callbackVersion.HasValue)
            {
                try
                {
                    callbackVersion = Context.GetCallbackChannel<IAssignerServiceCallback>().AssignerServiceCallbackVersion();
                }
                catch (Exception)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "CallbackVersion: Failed to determine callback version.");
                    callbackVersion = 1; // Looks like no version 2 - revert to version 1                    
                }
            }
            return callbackVersion.Value;
        }

        /// <summary>
        /// Serialised by sequenceLock because several callers may batch for the same subscriber
        /// concurrently.
        /// </summary>
        private int NextSequenceNo()
        {
            lock (sequenceLock)
            {
                sequenceNo = (sequenceNo + 1) & int.MaxValue;
                return sequenceNo;
            }
        }

        /// <summary>
        /// The caller's args are cloned so the queued element is not altered afterwards. A timecode
        /// value whose SequenceNo is -2 keeps it, and anything else gets a fresh number. The
        /// element copies that number, and the caller's reference is swapped for the clone only if
        /// queuing did not throw.
        /// </summary>
        public void BatchSpecificReturnProxyDisplay(int functionHandle, ref ValueEventArgs e)
        {
            if (CheckActive())
            {
                var timecodeVal = (ValueEventArgs)((AssignerArgs)e).Clone();
                if (!(timecodeVal is NetworkTypes.TimecodeLib.TimecodeValueEventArgs) || ((AssignerArgs)timecodeVal).SequenceNo != -2)
                    timecodeVal.SequenceNo = NextSequenceNo();
                try
                {
                    batcher.AddToBatch(new ReturnProxyDisplayBatchElem(functionHandle, timecodeVal) { SequenceNo = timecodeVal.SequenceNo});
                    e = timecodeVal;
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "BatchSpecificReturnProxyDisplay: Failed for subscriber {0} because {1}", diagName, ex);
                }
            }
            else
                trace.TraceEvent(TraceEventType.Error, 0, "BatchSpecificReturnProxyDisplay: Subscriber {0} is not active.", diagName);
        }

        /// <summary>
        /// Unlike the display variant, -2 is preserved for any PrepareEventArgs, not just timecode
        /// values.
        /// </summary>
        public void BatchSpecificReturnProxyPrepareAndControlHandle(int functionHandle, int controlHandle,
            ref PrepareEventArgs e)
        {
            if (CheckActive())
            {
                var cloned = (PrepareEventArgs)((AssignerArgs)e).Clone();
                if (((AssignerArgs)cloned).SequenceNo != -2)
                    ((AssignerArgs)cloned).SequenceNo = NextSequenceNo();
                try
                {
                    batcher.AddToBatch(new ReturnProxyPrepareAndControlInfoBatchElem(functionHandle, controlHandle, cloned) { SequenceNo = ((AssignerArgs)cloned).SequenceNo});
                    e = cloned;
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "BatchSpecificReturnProxyPrepareAndControlHandle: Failed for subscriber {0} because {1}", diagName, ex);
                }
            }
            else
                trace.TraceEvent(TraceEventType.Error, 0, "BatchSpecificReturnProxyPrepareAndControlHandle: Subscriber {0} is not active.", diagName);
        }

        /// <summary>
        /// Expiry elements carry no sequence number; failures in AddToBatch are logged and not
        /// rethrown.
        /// </summary>
        public void BatchReturnExpiredFunctionHandle(int functionHandle, int controlHandle)
        {
            if (CheckActive())
            {
                try
                {
                    batcher.AddToBatch(new ReturnExpiredFunctionHandleBatchElem(functionHandle, controlHandle));
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "BatchReturnExpiredFunctionHandle: Failed for subscriber {0} because {1}", diagName, ex);
                }
            }
            else
                trace.TraceEvent(TraceEventType.Error, 0, "BatchReturnExpiredFunctionHandle: Subscriber {0} is not active.", diagName);
        }

        /// <summary>
        /// Writes the subscriber, connection, batcher metrics and owning service state to the
        /// console, each nested level indented by two extra spaces.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Active {1}", preamble, active);
            Console.WriteLine("{0}Subscriber's (other end's) EndpointType [{1}]", preamble, ConnectionData.EndpointType);
            Console.WriteLine("{0}Subscriber's (other end's) name \"{1}\"", preamble, ConnectionData.EndpointMachineName);
            Console.WriteLine("{0}Subscriber's (other end's) instance ID [{1}]", preamble, ConnectionData.InstanceId);
            Console.WriteLine("{0}Subscriber's (other end's) idea of our location [{1}]", preamble, clientsIdeaOfServerLocation);
            Console.WriteLine("{0}Service callback version [{1}]", preamble, callbackVersion.HasValue ? callbackVersion.Value.ToString() : "Not Determined");
            Console.WriteLine("{0}Subscriber's (other end's) Surface ID [{1}]", preamble, SurfaceId);
            Console.WriteLine("{0}Detailed Connection info:", preamble);
            ConnectionData.Show(preamble + "  ");
            // After PrepareSubscriberForRemoval the batcher is null, so metrics are only read
            // while active.
            if (active)
            {
                Console.WriteLine("{0}Batcher Metrics:", preamble);
                batcher.Metrics.Show(preamble + "  ");
            }

            Console.WriteLine("{0}Information on AssignerService:", preamble);
            service.Show(preamble + "  ");
        }

        public override string ToString()
        {
            return $"{ConnectionData.EndpointMachineName}:{ComponentTypeEx.ShortEnumName(ConnectionData.EndpointType)}:{ConnectionData.InstanceId}:ChanState={(ConnectionData.Channel != null ? ConnectionData.Channel.State.ToString() : "null")}:Active={active}";
        }

        /// <summary>
        /// Plain counters with no internal locking; the Batcher guards its live instance with
        /// lock(metrics), and copies are made through the copy constructor.
        /// </summary>
        internal class BatchMetrics
        {
            private int maxBatchQueueDepth;
            private int maxTimeTakenForQueueSend;
            private int maxTotalCount;
            private int maxTimeTakenForElemListSend;
            private int totalElementCount;
            private int maxTimeTakenForIndividualElemSend;
            private int totalSendCallCount;
            private double aggregateSendCallTicks;

            public BatchMetrics()
            {
            }

            /// <summary>
            /// Copies every counter, giving a snapshot that later updates to the source do not
            /// touch.
            /// </summary>
            public BatchMetrics(BatchMetrics other)
            {
                MaxBatchQueueDepth = other.MaxBatchQueueDepth;
                MaxTimeTakenForQueueSend = other.MaxTimeTakenForQueueSend;
                MaxTimeTakenForElemListSend = other.MaxTimeTakenForElemListSend;
                MaxTotalCount = other.MaxTotalCount;
                TotalElementCount = other.TotalElementCount;
                MaxTimeTakenForIndividualElemSend = other.MaxTimeTakenForIndividualElemSend;
                TotalSendCallCount = other.TotalSendCallCount;
                AggregateSendCallTicks = other.AggregateSendCallTicks;
            }

            public int MaxBatchQueueDepth
            {
                get { return maxBatchQueueDepth; }
                set { maxBatchQueueDepth = value; }
            }

            public int MaxTimeTakenForQueueSend
            {
                get { return maxTimeTakenForQueueSend; }
                set { maxTimeTakenForQueueSend = value; }
            }

            public int MaxTotalCount
            {
                get { return maxTotalCount; }
                set { maxTotalCount = value; }
            }

            public int MaxTimeTakenForElemListSend
            {
                get { return maxTimeTakenForElemListSend; }
                set { maxTimeTakenForElemListSend = value; }
            }

            public int TotalElementCount
            {
                get { return totalElementCount; }
                set { totalElementCount = value; }
            }

            public int MaxTimeTakenForIndividualElemSend
            {
                get { return maxTimeTakenForIndividualElemSend; }
                set { maxTimeTakenForIndividualElemSend = value; }
            }

            public int TotalSendCallCount
            {
                get { return totalSendCallCount; }
                set { totalSendCallCount = value; }
            }

            public double AggregateSendCallTicks
            {
                get { return aggregateSendCallTicks; }
                set { aggregateSendCallTicks = value; }
            }

            public override string ToString()
            {
                // Reports only the queue depth and the two send-time maxima; Show prints all
                // counters.
                return string.Format("Max queue depth={0}: max queue send time={1}ms: max elemList send time={2}ms", MaxBatchQueueDepth, MaxTimeTakenForQueueSend, MaxTimeTakenForElemListSend);
            }

            /// <summary>
            /// Show is normally called on a snapshot from Batcher.Metrics, so locking this instance
            /// does not block the live counters.
            /// </summary>
            public void Show(string preamble)
            {
                lock (this)
                {
                    Console.WriteLine("{0}Max queue depth {1} batches of items.", preamble, MaxBatchQueueDepth);
                    Console.WriteLine("{0}Max total count {1} items.", preamble, MaxTotalCount);
                    Console.WriteLine("{0}Max queue send time {1}ms.", preamble, MaxTimeTakenForQueueSend);
                    Console.WriteLine("{0}Max elem list send time {1}.", preamble, MaxTimeTakenForElemListSend);
                    Console.WriteLine("{0}Total elements sent {1}", preamble, TotalElementCount);
                    Console.WriteLine("{0}Total WCF calls made {1}", preamble, TotalSendCallCount);
                    // The average is a double division; with no calls made both values are 0 and
                    // it prints NaN.
                    Console.WriteLine("{0}Total / Average WCF call time {1} {2}", preamble, AggregateSendCallTicks, AggregateSendCallTicks / TotalSendCallCount);
                    Console.WriteLine("{0}Longest WCF call time {1}", preamble, MaxTimeTakenForIndividualElemSend);
                }
            }
        } // class BatchMetrics

        /// <summary>
        /// Unlike the other Batch* methods there is no try/catch, so an exception from AddToBatch
        /// reaches the caller.
        /// </summary>
        internal void BatchSpecificReturnNewFunctionAdded(FunctionId functionId)
        {
            if (CheckActive())
            {
                batcher.AddToBatch(new ReturnNewFunctionAddedElem { FunctionId = new FunctionId(functionId) });
            }
            else
                trace.TraceEvent(TraceEventType.Error, 0, "BatchSpecificReturnNewFunctionAdded: Subscriber {0} is not active.", diagName);
        }

        /// <summary>
        /// Accumulates outgoing elements into lists of up to MaxBatchSize and sends them in arrival
        /// order on a dedicated background thread. Producers and the sender meet only under
        /// batchLock.
        /// </summary>
        private class Batcher
        {
            /// <summary>
            /// Caps elements per list; the same constant is also used at the send-time warning as a
            /// 100 ms threshold.
            /// </summary>
            private const int MaxBatchSize = 100;

            /// <summary>The name and endpoint type of the user of this batcher.</summary>
            private readonly string name;

            private readonly AssignerServiceSubscriberInfo subscriber;

            private readonly object batchLock = new object();
            /// <summary>
            /// Auto-reset, so several AddToBatch calls between waits wake the sender once, and it
            /// then drains everything queued.
            /// </summary>
            private readonly AutoResetEvent batchReadyEvent = new AutoResetEvent(false);
            /// <summary>
            /// Manual-reset and set once when BatchSender exits; Stop waits on it.
            /// </summary>
            private readonly ManualResetEvent terminatedEvent = new ManualResetEvent(false);
            private readonly BatchMetrics metrics = new BatchMetrics();
            /// <summary>
            /// Cleared by Stop or by the sender after a failed send and read without a lock; once
            /// false it is never set back.
            /// </summary>
            private bool running = true;

            // The queue of lists of batch items ready for sending.
            private Queue<List<AssignerBatchElem>> completedBatches = new Queue<List<AssignerBatchElem>>();

            /// <summary>The current accumulated list batch items that are awaiting completion (send) and haven't yet been added to completedBatches.</summary>
            private List<AssignerBatchElem> currentBatch;

            /// <summary>
            /// The thread starts immediately and is a background thread, so it does not keep the
            /// process alive.
            /// </summary>
            public Batcher(AssignerServiceSubscriberInfo subscriber)
            {
                this.subscriber = subscriber;
                name = subscriber.Name + "|" + subscriber.ConnectionData.EndpointType;
                var th = new Thread(BatchSender) { IsBackground = true, Priority = ThreadPriority.Normal, Name = "Assigner Output Batcher " + name };
                th.Start();
                ThreadManager.Add(th);
            }

            private string DiagName
            {
                get { return name + "|" + subscriber.ClientInstanceId; }
            }

            /// <summary>
            /// Returns a copy taken under batchLock, so callers see a snapshot rather than the live
            /// counters.
            /// </summary>
            internal BatchMetrics Metrics
            {
                get
                {
                    lock (batchLock)
                        return new BatchMetrics(metrics);
                }
            }

            /// <summary>Stops the batch sender, waits for it to terminate and discards anything still queued.</summary>
            public void Stop()
            {
                // Ordering matters: clear the flag, wake the sender so it sees the flag, wait for
                // it to exit, then discard queued items. If the sender already stopped after a
                // failed send, terminatedEvent is already set and the wait returns at once.
                running = false; // Terminate loop
                batchReadyEvent.Set(); // We set this so we can check the run state.
                terminatedEvent.WaitOne(); // Wait until the batch sender has terminated.
                lock (batchLock)
                {
                    currentBatch?.Clear();
                    currentBatch = null;
                    completedBatches.Clear();
                    completedBatches = null;
                }
            }

            /// <summary>
            /// The running check is outside the lock, so elements added after a stop are only
            /// logged, and only when error tracing is enabled.
            /// </summary>
            public void AddToBatch(AssignerBatchElem elem)
            {
                if (running)
                {
                    lock (batchLock)
                    {
                        // A full list moves to completedBatches before the new element is
                        // considered, so each list holds at most 100 elements.
                        if (currentBatch != null && currentBatch.Count >= MaxBatchSize)
                        {
                            completedBatches.Enqueue(currentBatch);
                            currentBatch = null;
                        }
                        if (currentBatch == null)
                        {
                            currentBatch = new List<AssignerBatchElem>();
                        }
                        var proxyDisplayElem = elem as ReturnProxyDisplayBatchElem;
                        bool foundReturnElem = false;
                        // Timecode displays are coalesced, searching backwards through the current
                        // list only and never the completed lists. For example, with [A(handle 5,
                        // timecode), B] and a new C(handle 5, same Display type), the list becomes
                        // [C, B]. C takes A's slot rather than going to the end.
                        if (proxyDisplayElem?.Display is NetworkTypes.TimecodeLib.TimecodeValueEventArgs)
                        {
                            for (int n = currentBatch.Count - 1; n >= 0; n--)
                            {
                                if (currentBatch[n] is ReturnProxyDisplayBatchElem oldElem
                                    && oldElem.FunctionHandle == proxyDisplayElem.FunctionHandle
                                    && oldElem.Display.GetType() == proxyDisplayElem.Display.GetType())
                                {
                                    currentBatch[n] = elem;
                                    foundReturnElem = true;
                                    // Setting n to -1 ends the search after the newest match.
                                    n = -1;
                                }
                            }
                        }
                        if (!foundReturnElem)
                        {
                            currentBatch.Add(elem);
                        }
                        // Signalled under the lock for both an append and a replacement.
                        batchReadyEvent.Set();
                    }
                }
                else if (AssignerServiceSubscriberInfo.trace.Switch.ShouldTrace(TraceEventType.Error))
                    AssignerServiceSubscriberInfo.trace.TraceEvent(TraceEventType.Error, 0, "AddToBatch: Call to add message to stopped batcher {0}", DiagName);
            }

            /// <summary>
            /// Each wake takes every completed list plus the partial current list under the lock
            /// and sends them outside it, so producers can keep adding during slow sends. Completed
            /// lists go oldest first and the partial list last, which keeps arrival order. A send
            /// failure aborts the channel and stops the thread, dropping whatever was not yet sent.
            /// </summary>
            private void BatchSender()
            {
                ThreadManager.Add();
                while (running)
                {
                    try
                    {
                        batchReadyEvent.WaitOne();
                        // Stop sets batchReadyEvent only to wake this thread, so a wake with
                        // running false sends nothing.
                        if (running) // Don't bother sending as we're stopping! This is required due to the event in Stop.
                        {
                            Queue<List<AssignerBatchElem>> allCompleted = null;
                            List<AssignerBatchElem> remaining;
                            int elemCounter = 0;
                            // maxSendTicks is seeded from the stored maximum, so the value written
                            // back at the end can only grow.
                            int sendTicks = 0, tableCount, maxSendTicks = Metrics.MaxTimeTakenForElemListSend;
                            lock (batchLock)
                            {
                                tableCount = Environment.TickCount;
                                UpdateQueueDepthMetric();
                                if (completedBatches.Count > 0)
                                {
                                    allCompleted = completedBatches;
                                    // The queue is swapped rather than cleared, because
                                    // allCompleted keeps the old one for sending.
                                    completedBatches = new Queue<List<AssignerBatchElem>>();
                                }
                                remaining = currentBatch; // Sent after the completed batches
                                currentBatch = null;
                            }
                            if (running)
                            {
                                List<AssignerBatchElem> next;
                                do
                                {
                                    // The do-while ends when next is null, meaning both sources
                                    // are empty, or when running has been cleared.
                                    if (allCompleted != null && allCompleted.Count > 0)
                                        next = allCompleted.Dequeue();
                                    else
                                    {
                                        next = remaining;
                                        remaining = null;
                                    }
                                    if (next != null && running)
                                    {
                                        try
                                        {
                                            sendTicks = Environment.TickCount;
                                            // Counted before sending, so a list whose send throws
                                            // still counts toward the elements reported in the
                                            // metrics.
                                            elemCounter += next.Count;
                                            SendBatch(next);
                                            int timedOut = Environment.TickCount;
                                            // Updated after every list that did not throw,
                                            // including when SendBatch skipped a channel that was
                                            // not open.
                                            subscriber.LastUpdateTicks = timedOut;
                                            timedOut -= sendTicks;
                                            if (timedOut > maxSendTicks)
                                                maxSendTicks = timedOut;
                                            // A single list send over 100 ms, for example 150 ms,
                                            // produces a warning.
                                            if (timedOut > MaxBatchSize)
                                                AssignerServiceSubscriberInfo.trace.TraceEvent(TraceEventType.Warning, 0, "BatchSender: {0} elem List send time for {1} elems was {2}ms", DiagName, next.Count, timedOut);
                                        }
                                        catch (Exception e)
                                        {
                                            AssignerServiceSubscriberInfo.trace.TraceEvent(TraceEventType.Error, 0, "BatchSender: Failed to return batch to client {0} because {1}", DiagName, e.Message);
                                            subscriber.AbortChannel();
                                            // Ends both the inner and outer loops; the subscriber
                                            // stays active, so later AddToBatch calls are only
                                            // logged.
                                            running = false;
                                        }
                                    }
                                    //Done one batch - yield time.
                                    Thread.Yield();
                                }
                                while (next != null && running);
                                // Queue send time runs from the tick taken under the lock to now,
                                // so it covers every list sent on this wake.
                                UpdateSendMetrics(maxSendTicks, Environment.TickCount - tableCount, elemCounter);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AssignerServiceSubscriberInfo.trace.TraceEvent(TraceEventType.Error, 0, "BatchSender: Unhandled exception for batcher {0}: {1}", DiagName, ex);
                        // When this is false the loop continues with the next wait.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            throw;
                    }
                    //Done one loop round - yield time
                    Thread.Yield();
                }

                AssignerServiceSubscriberInfo.trace.TraceEvent(TraceEventType.Information, 0, "BatchSender: Batcher {0} terminating...", DiagName);
                // Releases a Stop waiting on this thread.
                terminatedEvent.Set();
            }

            private void SendBatch(List<AssignerBatchElem> batch)
            {
                // A channel that is not open is only logged; no exception is raised, so
                // BatchSender treats the list as handled.
                if (subscriber.Context.Channel.State == CommunicationState.Opened)
                {
                    int tickCountBeforeCall = Environment.TickCount; // Could also use stopwatch.GetTimestamp() but simpler this way.
                    // Each call passes the owning service's ServerInstanceId and the location the
                    // client gave for this server, together with the list.
                    subscriber.Context.GetCallbackChannel<IAssignerServiceCallback>().ReturnBatch(subscriber.service.ServerInstanceId, subscriber.clientsIdeaOfServerLocation, new AssignerBatchSend(batch));
                    int elapsed = Environment.TickCount - tickCountBeforeCall;
                    // Only metrics is locked here, not batchLock, so timing updates do not block
                    // producers.
                    lock (metrics)
                    {
                        if (elapsed > metrics.MaxTimeTakenForIndividualElemSend)
                            metrics.MaxTimeTakenForIndividualElemSend = elapsed;
                        metrics.AggregateSendCallTicks += elapsed;
                        metrics.TotalSendCallCount++;
                    }
                }
                else
                    AssignerServiceSubscriberInfo.trace.TraceEvent(TraceEventType.Error, 0, "BatchSender: Cannot send batch as channel is not opened {0}", DiagName);
            }

            /// <summary>
            /// Called while batchLock is already held; Monitor locks are re-entrant, and the order
            /// batchLock then metrics matches UpdateSendMetrics.
            /// </summary>
            private void UpdateQueueDepthMetric()
            {
                lock (batchLock)
                    lock (metrics)
                        if (completedBatches.Count > metrics.MaxBatchQueueDepth)
                            metrics.MaxBatchQueueDepth = completedBatches.Count;
            }

            /// <summary>
            /// Raises the three maxima if this wake exceeded them and adds the element count to the
            /// running total.
            /// </summary>
            private void UpdateSendMetrics(int maxListSendTicks, int queueSendTicks, int elemCount)
            {
                lock (batchLock)
                    lock (metrics)
                    {
                        if (queueSendTicks > metrics.MaxTimeTakenForQueueSend)
                            metrics.MaxTimeTakenForQueueSend = queueSendTicks;
                        if (elemCount > metrics.MaxTotalCount)
                            metrics.MaxTotalCount = elemCount;
                        if (maxListSendTicks > metrics.MaxTimeTakenForElemListSend)
                            metrics.MaxTimeTakenForElemListSend = maxListSendTicks;
                        metrics.TotalElementCount += elemCount;
                    }
            }
        } // class AssignerServiceSubscriberInfo.Batcher
    }
}
