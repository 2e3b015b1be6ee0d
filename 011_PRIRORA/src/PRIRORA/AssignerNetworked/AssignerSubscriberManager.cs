using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AssignerNetworked;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerService;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.AssignerNetworked
{
    /// <summary>
    /// Manages the remote subscriptions of the Assigner Service
    /// </summary>
    public class AssignerSubscriberManager : ISupportsAssignerService
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AssignerSubscriberManager", SourceLevels.Warning);

        /// <summary>
        /// Minimum interval in ms between two resynchronise requests caused by stale input.
        /// </summary>
        private const int ResyncRequestIntervalMs = 2000;

        /// <summary>
        /// Grace period in ms after the input timeout was enabled before stale input is discarded.
        /// </summary>
        private const int InputTimeoutGraceMs = 60000;

        /// <summary>
        /// Used to quickly return subscriber info.
        /// </summary>
        private readonly Dictionary<int, AssignerSubscriberInfo> m_subscribers = new Dictionary<int, AssignerSubscriberInfo>();

        /// <summary>
        /// Used to signal that assignment requests are pending.
        /// </summary>
        private readonly AutoResetEvent m_assignmentsPending = new AutoResetEvent(false);

        /// <summary>
        /// Used to signal we have made our assignment after we have sent it.
        /// </summary>
        protected readonly AutoResetEvent m_assignmentMade = new AutoResetEvent(false);

        /// <summary>
        /// this is used to store the MakeAssignmentForClient that we could be waiting on.
        /// </summary>
        private Dictionary<ulong, AssignmentContext> m_pendingAssignments;

        private readonly object m_pendingAssignmentsLock = new object();
        private readonly object m_createProxyControlLock = new object();

        private PcDataQueue<ProxyQueueItem> m_proxyInputQueue;

        private PcDataQueue<ProxyQueueItem> m_createProxyControlQueue;
        private PcDataQueue<ProxyQueueItem> m_expireProxyControlQueue;

        /// <summary>
        /// Whether stale input elements are discarded.
        /// </summary>
        protected bool m_inputTimeoutEnabled = true;

        // size of last batch received:
        private int m_lastBatchSize;
        // timestamp of last batch received:
        private DateTime m_lastBatchRxTime;
        // last proxy event being executed (eg. to allow user interface to process it)
        private ProxyAssignerControl m_activeProxy;
        // last proxy event executed
        private ProxyAssignerControl m_lastProxy;
        // timestamp of last proxy event primed - used to check for time taken to execute
        private long m_activeProxyStartTimestamp;
        // time taken to execute last proxy:
        private long m_lastProxyDuration;
        // the age in milliseconds after which queued input is discarded as stale
        private readonly uint m_staleInputTimeoutMs;

        // the tick count at which the input timeout was enabled
        protected int m_inputTimeoutEnabledTicks;

        // the tick count of the last resynchronise request; seeded one interval back so the first
        // request is not held back when the tick count is already negative
        private long m_lastResyncRequestTicks = unchecked(System.Environment.TickCount - ResyncRequestIntervalMs - 1);

        // our main state info:
        private readonly ConnectedAssigner m_connectedAssigner;
        private readonly CmdLevel m_cmdLevel;

        /// <summary>
        /// Construct a new instance of the Subscriber manager
        /// </summary>
        /// <param name="connectedAssigner">The connected assigner which we replicate the system on</param>
        /// <param name="cmdLevel">The CMD level to which the commands should be attached</param>
        public AssignerSubscriberManager(ConnectedAssigner connectedAssigner, CmdLevel cmdLevel)
        {
            m_connectedAssigner = connectedAssigner;
            m_cmdLevel = cmdLevel;
            // Queued input older than 1000 ms is treated as stale. This applies once the grace
            // period after EnableInputTimeoutAfterDelay has passed.
            m_staleInputTimeoutMs = 1000;
            // The queues are created before OnEndInit is hooked and before the commands are
            // published, so batches can be queued from the moment the instance exists.
            InitProxyInputQueue();
            InitCreateProxyControlQueue();
            InitExpireProxyControlQueue();
            // The background assignment thread starts only when initialisation ends. Until then,
            // requests collect in m_pendingAssignments.
            LifetimeManagement.OnEndInit += OnEndInit;

            PublishCmds();
        }

        /// <summary>
        /// Tries to get subscriber info
        /// </summary>
        /// <param name="clientInstanceId"></param>
        /// <returns></returns>
        private AssignerSubscriberInfo GetSubscriberInfo(int clientInstanceId)
        {
            AssignerSubscriberInfo subscriberInfo;

            lock (this.m_subscribers)
            {
                this.m_subscribers.TryGetValue(clientInstanceId, out subscriberInfo);
            }

            return subscriberInfo;
        }

        /// <summary>
        /// Adds a new subscriber instance to this manager
        /// </summary>
        /// <param name="serviceSubscriberInfo">The subscriber info of the client</param>
        void ISupportsAssignerService.AddSubscriberInstance(AssignerServiceSubscriberInfo serviceSubscriberInfo)
        {
            try
            {
                lock (this.m_subscribers)
                {
                    // A client that re-adds an existing instance ID has its old entry removed
                    // first, including PrepareForRemoval, before the new one is added.
                    // Dictionary.Add would otherwise throw on the duplicate key.
                    if (this.m_subscribers.ContainsKey(serviceSubscriberInfo.ClientInstanceId))
                    {
                        ((ISupportsAssignerService)this).RemoveSubscriberInstance(serviceSubscriberInfo.ClientInstanceId);
                        s_trace.TraceEvent(TraceEventType.Information, 0, "AddSubscriberInstance updates subscriber: {0}", serviceSubscriberInfo.DiagName);
                    }

                    // m_subscribersCmdLevel is assigned in PublishCmds, which runs in the
                    // constructor, so it is already set by the time any subscriber is added.
                    this.m_subscribers.Add(serviceSubscriberInfo.ClientInstanceId, new AssignerSubscriberInfo(serviceSubscriberInfo, m_subscribersCmdLevel));
                    s_trace.TraceEvent(TraceEventType.Information, 0, "AddSubscriberInstance adds subscriber: {0}", serviceSubscriberInfo.DiagName);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "AddSubscriberInstance failed with {0}", ex);
            }
        }

        /// <summary>
        /// Removes a subscriber instance from this manager
        /// </summary>
        /// <param name="clientInstanceId">The subscriber to remove</param>
        void ISupportsAssignerService.RemoveSubscriberInstance(int clientInstanceId)
        {
            try
            {
                // Monitor locks are re-entrant, so the nested lock taken by GetSubscriberInfo and
                // the call from AddSubscriberInstance while already holding m_subscribers do not
                // deadlock.
                lock (this.m_subscribers)
                {
                    AssignerSubscriberInfo subscriberInfo = this.GetSubscriberInfo(clientInstanceId);
                    if (subscriberInfo != null)
                    {
                        // Locks are always taken in the order m_subscribers, then the subscriber
                        // info, never the reverse. Keep that order to avoid deadlock.
                        lock (subscriberInfo)
                        {
                            subscriberInfo.PrepareForRemoval();
                        }

                        this.m_subscribers.Remove(clientInstanceId);

                        s_trace.TraceEvent(TraceEventType.Information, 0, "RemoveSubscriberInstance removes an instance: {0}", clientInstanceId);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "RemoveSubscriberInstance cannot find instance {0} to remove...", clientInstanceId);
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "RemoveSubscriberInstance failed with {0}", ex);
            }
        }

        /// <summary>
        /// Gets the type of the client local server as a string (for diagnostic reasons)
        /// </summary>
        /// <param name="clientInstanceId">The client we wish to lookup for.</param>
        /// <returns>The type of the client</returns>
        private string GetClientComponentTypeString(int clientInstanceId)
        {
            /*
             * NOTE:
             * This is a diagnostic method, used when reporting that a function could not be found
             * for a client. If the type cannot be found, it will return a semi-useful response.
             * Everything is wrapped in a try-catch so that this minor diagnostic method can never
             * crash the whole server.
             */
            try
            {
                AssignerSubscriberInfo subscrInfo = this.GetSubscriberInfo(clientInstanceId);
                // ReSharper disable once ConvertIfStatementToNullCoalescingExpression -better readability
                if (subscrInfo != null)
                {
                    AssignerServiceSubscriberInfo asSubscriberInfo = subscrInfo.ServiceSubscriberInfo;
                    // ReSharper disable once ConvertIfStatementToNullCoalescingExpression - better readability
                    if (asSubscriberInfo != null)
                    {
                        ClientConnectionData data = asSubscriberInfo.ConnectionData;
                        if (data != null)
                        {
                            return data.EndpointType.ToString();
                        }
                        return "NoConnectionData";
                    }
                    return "NoSubscriberInfo";
                }
                else
                {
                    return "UnknownSubscriber";
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetClientComponentTypeString: Failed because {0}", ex);
            }
            // Any exception ends up here, so this diagnostic always returns a string and never
            // throws.
            return "FaileToGetType";
        }

        /// <summary>
        /// Creates a proxy control of the specified function handle/ID on the specified subscriber instance.
        /// </summary>
        /// <param name="clientInstanceId">The client that we wish to create on</param>
        /// <param name="functionHandle">The handle of the function (used for future referencing)</param>
        /// <param name="functionID">The ID of the function (which function are we going to assign)</param>
        /// <returns>The Proxy control ID</returns>
        int ISupportsAssignerService.CreateProxyControl(int clientInstanceId, int functionHandle, FunctionId functionID)
        {
            // All proxy creations are serialised on one lock, so the CopyAssembly lookup, proxy
            // creation and Assign for one request finish before the next request starts.
            lock (this.m_createProxyControlLock)
            {
                try
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Assigner: CreateProxyControl: called for {0} FunHan: {1} Inst: {2}",
                        functionID, functionHandle, clientInstanceId);

                    // see if we can find the controllable...
                    AssignableFunction func = this.m_connectedAssigner.CopyAssembly(functionID, AssignerFunctionLocation.Back);
                    if (func == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "CreateProxyControl failed to find function {0} for {1} instance {2}",
                            functionID, this.GetClientComponentTypeString(clientInstanceId), clientInstanceId);
                        // -1 means that no proxy control was created. It is returned when the
                        // function is missing, when the subscriber is unknown, or when an
                        // exception occurs.
                        return -1;
                    }

                    // ... and create it inside the subscriber info
                    int proxyControlId = -1;
                    AssignerSubscriberInfo subscriberInfo = this.GetSubscriberInfo(clientInstanceId);
                    if (subscriberInfo != null)
                    {
                        ProxyAssignerControl proxyControl;
                        lock (subscriberInfo)
                        {
                            // Only the proxy creation runs under the subscriber lock. Assign runs
                            // outside it, so the assigner's work does not hold the subscriber
                            // locked.
                            proxyControl = subscriberInfo.CreateProxyControl(functionID, functionHandle, out proxyControlId);
                        }

                        // ... and bind the proxy to the control
                        this.m_connectedAssigner.Assign(proxyControl, func);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Assigner: CreateProxyControl: failed to find subscriber for instance ID {0}", clientInstanceId);
                    }

                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Assigner: CreateProxyControl: returning {0}", proxyControlId);
                    return proxyControlId;
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "CreateProxyControl failed with {0}", ex);
                    return -1;
                }
            }
        }

        /// <summary>
        /// Expires a proxy control on the specified subscriber instance (removes it from proxy control list)
        /// </summary>
        /// <param name="clientInstanceId">The client that we wish to expire on</param>
        /// <param name="proxyControlHandle">The handle of the proxy control (given to user code so user code can identify proxy function)
        ///                                  NOT the underlying function (it's a one way hash)!</param>
        /// <param name="functionHandle">The user "handle" of the underlying function (based on FunctionId) (given to user code)</param>  
        /// <param name="functionId">The ID of the underlying function (given to user code)</param>     
        void ISupportsAssignerService.ExpireProxyControl(int clientInstanceId, int proxyControlHandle, int functionHandle, FunctionId functionId)
        {
            try
            {
                AssignerSubscriberInfo subscriberInfo = this.GetSubscriberInfo(clientInstanceId);
                if (subscriberInfo != null)
                {
                    lock (subscriberInfo)
                    {
                        subscriberInfo.ExpireProxyControl(proxyControlHandle, functionHandle, functionId);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Assigner: ExpireProxyControl: failed to find subscriber for instance ID {0}", clientInstanceId);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ExpireProxyControl failed with {0}", ex);
            }
        }

        /// <summary>
        /// Handles the event for inputting a proxy control value (Assignment Service event)
        /// </summary>
        /// <param name="clientInstanceId">The client from which this event occured</param>
        /// <param name="proxyControlHandle">The ID of the proxy control</param>
        /// <param name="argument">The value of the event that we had</param>
        private void InjectProxyInput(int clientInstanceId, int proxyControlHandle, ValueEventArgs argument)
        {
            try
            {
                AssignerSubscriberInfo subscriberInfo = this.GetSubscriberInfo(clientInstanceId);
                if (subscriberInfo != null)
                {
                    ProxyAssignerControl proxyControl;
                    lock (subscriberInfo)
                    {
                        proxyControl = subscriberInfo.FindProxyControl(proxyControlHandle);
                    }

                    if (proxyControl != null)
                    {
                        // The timestamp and the active proxy are set before Send so that the SINFO
                        // command can report a proxy that is still executing and how long it has
                        // been running. These fields are written without a lock, and SINFO only
                        // reads a snapshot.
                        this.m_activeProxyStartTimestamp = Stopwatch.GetTimestamp();
                        this.m_activeProxy = proxyControl;
                        // SurfaceId is cast to short, so values outside the short range wrap.
                        argument.SurfaceId = (short)subscriberInfo.ServiceSubscriberInfo.SurfaceId;
                        proxyControl.Send(argument);
                        this.m_lastProxy = this.m_activeProxy;
                        this.m_lastProxyDuration = Stopwatch.GetTimestamp() - this.m_activeProxyStartTimestamp;
                        // This is cleared only on success. If Send throws, m_activeProxy keeps
                        // pointing at the failed proxy until the next input.
                        this.m_activeProxy = null;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "InjectProxyInput: Could not find the proxy control {0}", proxyControlHandle);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "InjectProxyInput: Unable to find client for client instance ID {0}", clientInstanceId);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InjectProxyInput: Failed with {0}", ex);
            }
        }

        /// <summary>
        /// Handles the event for a batch of inputs (Assignment Service event)
        /// </summary>
        /// <param name="clientInstanceId">The client from which this event occured</param>
        /// <param name="assignerBatchSend">The send of the batch</param>
        void ISupportsAssignerService.HandleBatchInput(int clientInstanceId, AssignerBatchSend assignerBatchSend)
        {
            try
            {
                AssignerSubscriberInfo subscriberInfo = this.GetSubscriberInfo(clientInstanceId);
                if (subscriberInfo == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "HandleBatchInput: Cannot find subscriber info for client {0}", clientInstanceId);
                    return;
                }

                // histogram quality measurement handling
                this.m_lastBatchSize = assignerBatchSend.Batch.Count;
                this.m_lastBatchRxTime = DateTime.Now;

                foreach (AssignerBatchElem elem in assignerBatchSend.Batch)
                {
                    // Checked before every element, so a subscriber that loses access partway
                    // through a batch has the rest of that batch dropped, including elements not
                    // yet queued.
                    if (!subscriberInfo.AccessAllowed)
                    {
                        return; // access to this subscriber is no longer allowed
                    }

                    // Creation, expiry and input each go to their own queue. Each queue has its
                    // own thread priority, so a create, an expire and an input from the same batch
                    // are not guaranteed to run in batch order.
                    if (elem is CreateProxyControlBatchElem)
                    {
                        ProxyQueueItem e = ProxyQueueItem.MemoryPool.Get();
                        e.ClientInstanceId = clientInstanceId;
                        e.Elem = elem as CreateProxyControlBatchElem;
                        this.m_createProxyControlQueue.Enqueue(e);
                    }
                    else if (elem is EpireProxyControlBatchElem)
                    {
                        ProxyQueueItem e = ProxyQueueItem.MemoryPool.Get();
                        e.ClientInstanceId = clientInstanceId;
                        e.Elem = elem as EpireProxyControlBatchElem;
                        this.m_expireProxyControlQueue.Enqueue(e);
                    }
                    else if (elem is SendProxyInputBatchElem)
                    {
                        // check for stale input ...
                        if (this.m_inputTimeoutEnabled)
                        {
                            // AddTime is compared against the 64-bit tick count here, while the
                            // grace-period test on the next line uses the 32-bit
                            // Environment.TickCount. Keep each comparison on its own clock.
                            long now = (long)EnvironmentEx.TickCount64;

                            // Stale-input discarding only starts once InputTimeoutGraceMs (60000
                            // ms) has passed since EnableInputTimeoutAfterDelay ran, and never for
                            // elements whose AddTime is zero. The subtraction is done on wrapping
                            // int tick counts, so the difference stays meaningful when
                            // Environment.TickCount rolls past int.MaxValue. This holds as long as
                            // the gap is under about 24.8 days.
                            if (System.Environment.TickCount - this.m_inputTimeoutEnabledTicks > InputTimeoutGraceMs && elem.AddTime != 0)
                            {
                                // check whether this element has waited longer than the timeout...
                                if (elem.AddTime + this.m_staleInputTimeoutMs < now)
                                {
                                    SendProxyInputBatchElem elemForOutput = elem as SendProxyInputBatchElem;
                                    long ageOfElem = now - elem.AddTime;

                                    // The stale-input complaint runs on a pool task so the batch
                                    // loop is not held up by the control lookup, the resynchronise
                                    // request or the trace. The element itself is dropped at once
                                    // by the continue below, whatever the task does.
                                    Task.Run(() =>
                                    {
                                        try
                                        {
                                            ThreadManager.AddAndSetDebugName("Stale input complaint");
                                            string controlInfo = "Could not find control!";

                                            // find the proxy control...
                                            ProxyAssignerControl control;
                                            lock (subscriberInfo)
                                            {
                                                control = subscriberInfo.FindProxyControl(elemForOutput.ControlHandle);
                                            }
                                            if (control != null)
                                            {
                                                controlInfo = "" + control;
                                            }

                                            // Throttles resynchronise requests to at most one per
                                            // ResyncRequestIntervalMs (2000 ms) across all
                                            // subscribers. For example, with the last request at
                                            // tick 10000, nothing further is sent until the tick
                                            // count exceeds 12000. The timestamp is read and
                                            // written from concurrent tasks without a lock, so two
                                            // tasks may both pass this test.
                                            if (unchecked(System.Environment.TickCount - (int)this.m_lastResyncRequestTicks) > ResyncRequestIntervalMs)
                                            {
                                                this.m_lastResyncRequestTicks = System.Environment.TickCount;

                                                // firstly, nag the subscriber to do something !
                                                this.m_connectedAssigner.Service.BackgroundSpecificPleaseResynchronise(subscriberInfo.ServiceSubscriberInfo);

                                                s_trace.TraceEvent(TraceEventType.Error, 0, "HandleBatchInput: Requesting that subscriber {0} resynchronise due to stale input.",
                                                                      subscriberInfo.ServiceSubscriberInfo.DiagName);
                                            }

                                            // and say that we are ignoring it ...
                                            s_trace.TraceEvent(TraceEventType.Error, 0, "HandleBatchInput: Discarding stale input element for control:\"{0}\" " +
                                                                    "value:[{1}] arrived after {2}mS [Add time:{3} Ticks now:{4}] Timeout:{5}",
                                                                    controlInfo,
                                                                    elemForOutput.Value,
                                                                    ageOfElem, elem.AddTime, now, this.m_staleInputTimeoutMs);

                                        }
                                        catch (Exception ex)
                                        {
                                            s_trace.TraceEvent(TraceEventType.Error, 0, "HandleBatchInput: Got exception trying to complain about stale input: {0}", ex);
                                        }
                                        finally
                                        {
                                            ThreadManager.ClearDebugName();
                                        }
                                    });
                                    // Skips the enqueue below, so the stale element never reaches
                                    // the proxy input queue.
                                    continue; // discard input!
                                }
                            }
                        }

                        ProxyQueueItem e = ProxyQueueItem.MemoryPool.Get();
                        e.ClientInstanceId = clientInstanceId;
                        e.Elem = elem as SendProxyInputBatchElem;
                        this.m_proxyInputQueue.Enqueue(e);
                    }
                    else if (elem is MakeAssignmentBatchElem)
                    {
                        // Assignments are not queued here. They are coalesced in
                        // m_pendingAssignments and replayed by the background thread.
                        MakeAssignmentBatchElem make = elem as MakeAssignmentBatchElem;
                        ((ISupportsAssignerService)this).MakeAssignmentForClient(
                            clientInstanceId, make.ControlId, make.FunctionId, make.FunctionLocation);
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "BatchInput failed with {0}", ex);
            }
        }

        /// <summary>
        /// Called when a controllable is to be reassigned to a client or if we need to do a blank assignment
        /// because we have disconnected
        /// </summary>
        /// <param name="clientInstanceId">The client for whom we wish to assign</param>
        /// <param name="controlId">The ID of the control we wish to assign</param>
        /// <param name="functionId">The assignment function fot that client</param>
        /// <param name="location">The assignment function location</param>
        void ISupportsAssignerService.MakeAssignmentForClient(int clientInstanceId, ControlId controlId, FunctionId functionId, AssignerFunctionLocation location)
        {
            var contextTable = new AssignmentContext(clientInstanceId, controlId, functionId, location);

            lock (this.m_pendingAssignmentsLock)
            {
                // Keyed by the control's 64-bit hash, so a newer request for the same control
                // replaces an older one that has not yet been processed. Only the latest
                // assignment per control survives.
                if (this.m_pendingAssignments != null && this.m_pendingAssignments.ContainsKey(controlId.HashU64))
                {
                    this.m_pendingAssignments[controlId.HashU64] = contextTable;
                }
                else
                {
                    // The dictionary is created lazily because the background thread takes
                    // ownership of it and leaves null behind. The next request after a drain
                    // therefore starts a fresh dictionary.
                    if (this.m_pendingAssignments == null)
                    {
                        this.m_pendingAssignments = new Dictionary<ulong, AssignmentContext>();
                    }

                    this.m_pendingAssignments.Add(controlId.HashU64, contextTable);
                }
            }

            // This is an auto-reset event, so several Set calls before the thread wakes collapse
            // into one wake-up. That is harmless, because the thread drains the whole dictionary
            // in one pass.
            this.m_assignmentsPending.Set();
        }

        /// <summary>
        /// Background thread that performs the pending assignment requests for the clients
        /// </summary>
        private void MakeAssignmentForClientThread()
        {
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                // The loop only checks for shutdown after a wake-up. While idle it blocks here,
                // and as a background thread it does not keep the process alive.
                this.m_assignmentsPending.WaitOne();

                // get our set of controls (cached when needed) so that calls can be made during a commit barrier...
                Dictionary<ulong, AssignmentContext> pendingAssignments;
                // The whole dictionary is swapped out under the lock, so new requests can be added
                // while this batch is replayed without holding the lock during the assignment
                // calls.
                lock (this.m_pendingAssignmentsLock)
                {
                    pendingAssignments = this.m_pendingAssignments;
                    this.m_pendingAssignments = null;
                }

                if (pendingAssignments != null)
                {
                    foreach (KeyValuePair<ulong, AssignmentContext> keyValuePair in pendingAssignments)
                    {
                        try
                        {
                            // ensure we still care - the client that was going to receive this may have come back ...
                            if (this.GetSubscriberInfo(keyValuePair.Value.ClientInstanceId) != null)
                            {
                                MakeAssignmentBatchElem make = new MakeAssignmentBatchElem()
                                {
                                    ControlId = keyValuePair.Value.ControlId,
                                    FunctionId = keyValuePair.Value.FunctionId,
                                    FunctionLocation = keyValuePair.Value.FunctionLocation
                                };

                                ProxyPrepareDisplayData prepareDisplayData = ProxyPrepareDisplayData.MemoryPool.Get();
                                prepareDisplayData.Elem = make;
                                // Reset before UncheckPane so that a Set left over from an earlier
                                // assignment cannot release this wait early.
                                this.m_assignmentMade.Reset();
                                this.m_connectedAssigner.UncheckPane(prepareDisplayData);
                                // This waits up to 1000 ms for SetAssignmentMade, then moves on
                                // whether or not it was signalled, so one unresponsive assignment
                                // delays the loop by at most one second.
                                this.m_assignmentMade.WaitOne(1000);
                            }
                            else
                            {
                                s_trace.TraceEvent(
                                    TraceEventType.Error,
                                    0,
                                    "MakeAssignmentForClientThread: Unable to find client for client instance ID {0}",

                                    keyValuePair.Value.ClientInstanceId);
                            }
                        }
                        catch (Exception ex)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "MakeAssignmentForClientThread: failed with {0}", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called at initialisation time - Starts the background assignment thread
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The attached EventArguments</param>
        private void OnEndInit(object sender, EventArgs e)
        {
            Thread processingThread = new Thread(this.MakeAssignmentForClientThread) { IsBackground = true, Name = "Assigner Make Assignment For Client" };
            processingThread.Start();

            ThreadManager.Add(processingThread);
        }

        /// <summary>
        /// Disables the discarding of stale input
        /// </summary>
        public void DisableInputTimeout()
        {
            this.m_inputTimeoutEnabled = false;
        }

        /// <summary>
        /// Enables the discarding of stale input once the grace period has elapsed
        /// </summary>
        public void EnableInputTimeoutAfterDelay()
        {
            // The tick count is recorded before the flag is set, so the batch handler never sees
            // the flag enabled with an old start tick from this call.
            this.m_inputTimeoutEnabledTicks = System.Environment.TickCount;
            this.m_inputTimeoutEnabled = true;
        }

        /// <summary>
        /// Sets the assignment to having been made
        /// </summary>
        public void SetAssignmentMade()
        {
            this.m_assignmentMade.Set();
        }

        /// <summary>
        /// Action for when we have some proxy input to process. 
        /// </summary>
        /// <param name="item">The value </param>
        private void ProxyInputQueueAction(ProxyQueueItem item)
        {
            try
            {
                SendProxyInputBatchElem elem = (SendProxyInputBatchElem)item.Elem;
                // The sequence number is copied into the value before injection so that it travels
                // with the ValueEventArgs handed to the proxy.
                elem.Value.SequenceNo = elem.SequenceNo;
                InjectProxyInput(item.ClientInstanceId, elem.ControlHandle, elem.Value);
                // Items are returned to the pool only on success. When an exception is thrown the
                // item is not freed and is left for collection rather than reuse.
                item.Free();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ProxyInputQueueAction: Error handling proxy input {0}", ex);

                // The exception is rethrown only when the process is configured to terminate on
                // unhandled exceptions. Otherwise it is logged and the queue carries on.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Initializes the ProxyInputQueue
        /// </summary>
        private void InitProxyInputQueue()
        {
            this.m_proxyInputQueue =
                new PcDataQueue<ProxyQueueItem>("Assigner Handle Proxy Input", s_trace, this.ProxyInputQueueAction,
                                                ThreadPriority.Normal);
        }

        /// <summary>
        /// Action for when we have an input out of band to create a proxy control. 
        /// </summary>
        /// <param name="item">The value </param>
        private void CreateProxyControlAction(ProxyQueueItem item)
        {
            try
            {
                CreateProxyControlBatchElem proxyControlElem = item.Elem as CreateProxyControlBatchElem;
                if (proxyControlElem != null)
                {
                    ((ISupportsAssignerService)this).CreateProxyControl(item.ClientInstanceId, proxyControlElem.FunctionHandle, proxyControlElem.FunctionId);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "CreateProxyControlAction: Unexpected type of element.");
                }
                item.Free();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "CreateProxyControlAction: Error handling proxy function creation {0}", ex);

                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Initializes the CreateProxyControlQueue
        /// </summary>
        private void InitCreateProxyControlQueue()
        {
            // Creation runs below normal priority and expiry at the lowest priority, so input
            // handling is favoured over proxy setup and teardown.
            this.m_createProxyControlQueue =
                new PcDataQueue<ProxyQueueItem>("Assigner Create Proxy Control Queue", s_trace, this.CreateProxyControlAction, ThreadPriority.BelowNormal);
        }

        /// <summary>
        /// Action for when we have an input out of band to expire a proxy control. 
        /// </summary>
        /// <param name="item">The value </param>
        private void ExpireProxyControlAction(ProxyQueueItem item)
        {
            try
            {
                EpireProxyControlBatchElem proxyControlElem = item.Elem as EpireProxyControlBatchElem;
                if (proxyControlElem != null)
                {
                    ((ISupportsAssignerService)this).ExpireProxyControl(item.ClientInstanceId, proxyControlElem.ControlHandle, proxyControlElem.FunctionHandle, proxyControlElem.FunctionId);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ExpireProxyControlAction: Unexpected type of element.");
                }
                item.Free();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "HandleBatchInput: EpireProxyControl: {0}", ex);
            }
        }

        /// <summary>
        /// Initializes the ExpireProxyControlQueue
        /// </summary>
        private void InitExpireProxyControlQueue()
        {
            this.m_expireProxyControlQueue =
                new PcDataQueue<ProxyQueueItem>("Assigner Expire Proxy Control Queue", s_trace, this.ExpireProxyControlAction, ThreadPriority.Lowest);
        }




        /// <summary>
        /// Called by the control to send a status message (something has gone wrong, just letting you know ...)
        /// </summary>
        /// <param name="eventArgs">Specifies the context of the error</param>
        void ISupportsAssignerService.SendStatusMessage(MsgEventArgs eventArgs)
        {
            m_connectedAssigner.AddPath(eventArgs);
        }

        /// <summary>
        /// Returns the number of subscribers
        /// </summary>
        /// <returns>the number of subscribers</returns>
        public int NumSubscribers()
        {
            lock (m_subscribers)
            {
                return m_subscribers.Count;
            }
        }

        #region Cmd interpreter methods

        // NOTE: generally speaking, my preference is for a selection of methods to be marked private, and only the primary command function to be marked protected
        //       (this class is not inherited from any other class, however, and so I am adding these CMD methods as private methods instead)
        // 
        //       This is, granted, only really a preference and has no further meaning in this environment but it is a habit that makes dealing with other peoples classes
        //       nicer, in my opinion.

        private CmdLevel m_subscribersCmdLevel;

        /// <summary>
        /// Publishes the cmd commands for the subscriber manager's cmd sub-package (clients/)
        /// </summary>
        private void PublishCmds()
        {
            m_cmdLevel.AddCmd(new ListProxyControlsCommand("LPCons", "[options] List PROXY controls (case sensitive). Help for options", GetSubscribersByComponentType, null).Cmd);
            m_cmdLevel.AddCmd(new Cmd("SINFO", "Show info on what the server did last", CmdShowServerInfo));
            m_cmdLevel.AddCmd(m_subscribersCmdLevel = new CmdLevel("SUBscribers", "Subscriber diagnostics."));
            m_subscribersCmdLevel.AddCmd(new Cmd("List", "List all the subscribers to our service.", CmdListSubscribers));
        }

        /// <summary>
        /// Cmd event - show our current operational information
        /// </summary>
        private void CmdShowServerInfo()
        {
            Console.WriteLine("Last Batch Size: {0}", this.m_lastBatchSize);
            Console.WriteLine("Last Batch Rx Time: {0}", this.m_lastBatchRxTime);

            // get last active and last executed proxies
            ProxyAssignerControl active = m_activeProxy;
            long timestamp = m_activeProxyStartTimestamp;

            if (active == null)
            {
                Console.WriteLine("No currently executing proxy control.");
            }
            else
            {
                // Converts Stopwatch ticks to milliseconds. The snapshot of m_activeProxy and its
                // timestamp is taken without a lock, so the two may come from different inputs.
                Console.WriteLine("Currently executing proxy control (executing for {0}ms):", (Stopwatch.GetTimestamp() - timestamp).TimestampTicksToMilliseconds());
                active.Show("  ");
            }

            ProxyAssignerControl last = m_lastProxy;
            if (last == null)
            {
                Console.WriteLine("No last executed proxy control.");
            }
            else
            {
                Console.WriteLine("Last executed proxy control (execution took {0}ms):", this.m_lastProxyDuration.TimestampTicksToMilliseconds());
                last.Show("  ");
            }
        }

        /// <summary>
        /// Gets the subscribers, optionally filtered by their component types
        /// </summary>
        /// <param name="componentTypes">The component types that we want to filter</param>
        /// <returns>a dictionary of component type to subscriber info</returns>
        private Dictionary<ComponentType, AssignerSubscriberInfo> GetSubscribersByComponentType(ComponentType[] componentTypes)
        {
            lock (this.m_subscribers)
            {
                IEnumerable<AssignerSubscriberInfo> results = this.m_subscribers.Values.AsEnumerable();

                // A null or empty filter returns every subscriber.
                if (componentTypes != null && componentTypes.Length > 0)
                {
                    results = results.Where(subscriberInfo => componentTypes.Contains(subscriberInfo.ServiceSubscriberInfo.ConnectionData.EndpointType));
                }

                // ToDictionary throws if two subscribers share an endpoint type. Only one
                // subscriber per component type can be listed.
                return results.ToDictionary(subscriberInfo => subscriberInfo.ServiceSubscriberInfo.ConnectionData.EndpointType, subscriberInfo => subscriberInfo);
            }
        }

        /// <summary>
        /// cmd command - handles printing the status of the connected subscribers to the Service
        /// </summary>
        private void CmdListSubscribers()
        {
            lock (this.m_subscribers)
            {
                Console.WriteLine("Remote clients who have subscribed to our service:");

                // The dictionary is enumerated while holding the lock, because an add or remove
                // during enumeration would throw.
                foreach (int handle in this.m_subscribers.Keys)
                {
                    Console.WriteLine("  Subscriber ID {0}: {1}", handle, this.m_subscribers[handle]);
                }
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Store the context of an assignment request, so we can re-do it
        /// when the new client has connected.
        /// </summary>
        private class AssignmentContext
        {
            private readonly int m_clientInstanceId;
            private readonly ControlId m_controlId;
            private readonly FunctionId m_functionId;
            private readonly AssignerFunctionLocation m_functionLocation;

            public AssignmentContext(int clientInstanceId, ControlId controlId, FunctionId functionId,
                AssignerFunctionLocation functionLocation)
            {
                this.m_clientInstanceId = clientInstanceId;
                this.m_controlId = controlId;
                this.m_functionId = functionId;
                this.m_functionLocation = functionLocation;
            }

            public int ClientInstanceId
            {
                get
                {
                    return this.m_clientInstanceId;
                }
            }

            public ControlId ControlId
            {
                get
                {
                    return this.m_controlId;
                }
            }

            public FunctionId FunctionId
            {
                get
                {
                    return this.m_functionId;
                }
            }

            public AssignerFunctionLocation FunctionLocation
            {
                get
                {
                    return this.m_functionLocation;
                }
            }
        }

        /// <summary>
        /// Internal datastructure for use in the PCD queue
        /// </summary>
        private class ProxyQueueItem : IMemoryPoolable
        {
            private int m_clientInstanceId;
            private AssignerBatchElem m_elem;

            /// <summary>
            /// The client instance ID
            /// </summary>
            public int ClientInstanceId
            {
                get { return m_clientInstanceId; }
                set { m_clientInstanceId = value; }
            }

            /// <summary>
            /// The Batch element
            /// </summary>
            public AssignerBatchElem Elem
            {
                get { return m_elem; }
                set { m_elem = value; }
            }

            /// <summary>
            /// One shared pool serves all three queues. Every item must be returned through Free
            /// exactly once.
            /// </summary>
            private static readonly MemoryPool<ProxyQueueItem> s_memoryPool = new MemoryPool<ProxyQueueItem>(true);
            /// <summary>
            /// The MemoryPool of internal objects
            /// </summary>
            public static MemoryPool<ProxyQueueItem> MemoryPool
            {
                get { return s_memoryPool; }
            }

            /// <summary>
            /// Resets the state of the class to defaults prior to use via the memory pool
            /// </summary>
            public void Reset()
            {
                // Cleared so a pooled item does not keep the previous batch element alive or carry
                // its client ID into its next use.
                ClientInstanceId = 0;
                Elem = null;
            }

            /// <summary>
            /// Frees the elements
            /// </summary>
            public void Free()
            {
                MemoryPool.Free(this);
            }
        }

        #endregion
    }
}
