using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Device = DanteFacade.Browsing.Device;

namespace PRIRORA.DanteDotNet.Browsing
{
    public sealed class Browser : DanteFacade.Browsing.Browser
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("Browser", SourceLevels.Information);

        private readonly DanteRuntime runtime;
        private readonly BlockingCollection<BrowserActivity> activityQueue = new BlockingCollection<BrowserActivity>(new ConcurrentQueue<BrowserActivity>());
        private CancellationTokenSource activityCancellation = new CancellationTokenSource();
        private Thread activityThread;
        private volatile bool started;
        private readonly Dictionary<uint, NodeNetworkStatusEntry> networkStatuses = new Dictionary<uint, NodeNetworkStatusEntry>();
        private const int OnlineDelay = 1000; // ms to wait before raising online/offline node events

        private const int OfflineDelay = 15000; // ms to wait before raising offline node event - see CalculateNodeNetworkStatus() below for important details

        private const int UnpluggedOfflineDelay = 60000; // ms to wait before raising offline node event when network becomes unplugged
        private bool networkAvailable;

        private readonly ConcurrentQueue<Action> workQueue = new ConcurrentQueue<Action>();

        static Browser()
        {
            DanteFacade.Browsing.Browser.SetTrace(Trace);
        }

        public Browser(DapiEnvironment dapiEnvironment, bool browseForSdps, DanteRuntime danteRuntime)
            : base(dapiEnvironment, browseForSdps)
        {
            PriroraAssert.Assert(dapiEnvironment != null, "dapiEnvironment != null");

            buildTime = DateTime.Now;

            networkAvailable = DanteAPI.NetworkInterfaceManager.ListDeployment;
            DanteAPI.NetworkInterfaceManager.optionsDisposed += OnNetworkAvailabilityChanged;

            runtime = danteRuntime;
            // Queued work registered here runs on the runtime's thread. Dispose removes both
            // registrations in the matching order.
            DanteRuntime.AddWorkCallback(DanteRuntime.WorkComponent.Browsing, ProcessQueuedWork);
            DanteRuntime.AddWorkChecker(HasQueuedWork);
        }

        private DanteRuntime DanteRuntime => runtime;


        public ActivitySnapshot ActivitySnapshot => new ActivitySnapshot
        {
            NetworkChangeCount = NetworkChangeCount,
            NodeAdditionCount = NodeAdditionCount,
            NodeModificationCount = NodeModificationCount,
            NodeRemovalCount = NodeRemovalCount,
        };

        public DateTime BuildTime => buildTime;

        public uint NetworkChangeCount { get; private set; }

        public uint NodeAdditionCount { get; private set; }

        public uint NodeModificationCount { get; private set; }

        public uint NodeRemovalCount { get; private set; }

        /// <summary>
        /// This is uint arithmetic, so the total wraps around on overflow in the default unchecked
        /// context.
        /// </summary>
        public uint NodeChangeCount => NodeAdditionCount + NodeModificationCount + NodeRemovalCount;

        /// <summary>
        ///     Occurs when the network has changed.
        /// </summary>
        public event EventHandler NetworkChanged;

        /// <summary>
        ///     Occurs when a node is added.
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeAdded;

        /// <summary>
        ///     Occurs when a node is modified.
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeModified;

        /// <summary>
        ///     Occurs when a node is removed.
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeRemoved;

        /// <summary>
        ///     Occurs when a network status related to this node changes.
        /// </summary>
        public event EventHandler<NodeNetworkStatusEventArgs> NodeNetworkStatusChanged;

        /// <summary>
        ///     Get the network status for the device.
        /// </summary>
        /// <param name="deviceName">the device name</param>
        /// <returns>the network status for the device</returns>
        /// <remarks>
        ///     This returns the same NodeNetworkStatus with whith sender/args are passed by the NodeNetworkStatusEventHandler.
        ///     It is provided wholly as a convenience and there is no additional checking done over the NodeNetworkStatus value
        ///     passed by the eventhandler.
        /// </remarks>
        public NodeNetworkStatus GetDeviceNetworkStatus(string deviceName)
        {
            DanteFacade.Browsing.Device device = deviceName.GetDevice();
            // Names that do not resolve to a device report Unknown, the same as nodes with no
            // recorded status.
            return device != null ? GetNetworkNodeNetworkStatus(device) : NodeNetworkStatus.Unknown;
        }

        /// <summary>
        ///     Get the network status for the network node.
        /// </summary>
        /// <param name="networkNode">the network node</param>
        /// <returns>the network status for the nework node</returns>
        /// <remarks>
        ///     This returns the same NodeNetworkStatus with whith sender/args are passed by the NodeNetworkStatusEventHandler.
        ///     It is provided wholly as a convenience and there is no additional checking done over the NodeNetworkStatus value
        ///     passed by the eventhandler.
        /// </remarks>
        public NodeNetworkStatus GetNetworkNodeNetworkStatus(DanteFacade.Browsing.NetworkNode networkNode)
        {
            lock (networkStatuses)
            {
                NodeNetworkStatusEntry item;
                // This returns the last status raised to subscribers, not a pending one that is
                // still waiting on its timer.
                return networkStatuses.TryGetValue(networkNode.NetworkNodeId, out item) ? item.NodeNetworkStatusRaised : NodeNetworkStatus.Unknown;
            }
        }

        private readonly DateTime buildTime;

        /// <summary>
        ///     Start browsing the network on the specified network interfaces.
        /// </summary>
        /// <param name="networkInterfaceIndices">the indices of the network interfaces on which to browse</param>
        /// <returns>true if successful</returns>
        public override bool Start(int[] networkInterfaceIndices)
        {
            // A second Start while browsing logs an error but still returns true.
            if (!started)
            {
                if (!base.Start(networkInterfaceIndices))
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Failed to start browsing.");
                    return false;
                }

                // The flag is set before the thread starts, so the thread's loop condition sees it
                // true.
                started = true;
                if (activityCancellation.IsCancellationRequested)
                    activityCancellation = new CancellationTokenSource();
                // The token is taken here, not when the thread starts running, so a thread from
                // before a Stop never takes the token of a later Start.
                CancellationToken cancellation = activityCancellation.Token;
                activityThread = new Thread(() => BrowserActivityThread(cancellation)) { IsBackground = true, Name = "Browser Activity Thread", Priority = ThreadPriority.Normal };
                ThreadManager.Add(activityThread);
                activityThread.Start();
                Trace.TraceEvent(TraceEventType.Information, 0, "Started browsing.");
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Browsing already started.");
            }

            return true;
        }

        /// <summary>
        ///     Stop browsing
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            if (started)
            {
                // Clearing the flag and cancelling the token ends the activity thread. That thread
                // is not joined, so it may still be finishing an activity after Stop returns.
                started = false;
                activityCancellation.Cancel();
                activityThread = null;

                if (!base.Stop())
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Failed to stop browsing.");
                    return false;
                }

                Trace.TraceEvent(TraceEventType.Information, 0, "Stopped browsing.");
            }

            return true;
        }

        /// <summary>
        ///     Clear and re-browse.
        /// </summary>
        public void RequestRediscover(RediscoverRequest rediscoverRequest)
        {
            // Rediscover, restart and reconfirm are queued rather than run directly, so they
            // always run on the runtime's thread, whatever thread asked for them.
            workQueue.Enqueue(() => Rediscover(rediscoverRequest));
        }

        /// <summary>
        ///     Restart the browsing.
        /// </summary>
        public void RequestRestart(RestartRequest restartRequest)
        {
            workQueue.Enqueue(() => Restart(restartRequest));
        }

        /// <summary>
        ///     Provides a channel via which the ping status of devices can be reported; because we may make calls to the
        ///     browser on a separate thread.
        /// </summary>
        /// <param name="routingDevice"></param>
        /// <param name="success"></param>
        public void ReportDevicePingResult(RoutingDevice routingDevice, bool success)
        {
            // Successful pings are ignored; only a failure is queued, and only for a name that
            // resolves to a known device.
            if (!success)
            {
                Device device = routingDevice.Names.ProvisionalName.GetDevice();
                if (device != null)
                    activityQueue.Add(new BrowserActivity(ActivityType.PingFailed, device));
            }
        }

        private void RequestReconfirm(ReconfirmRequest reconfirmRequest)
        {
            workQueue.Enqueue(() => Reconfirm(reconfirmRequest));
        }

        /// <summary>
        ///     Set all cached nodes to 'offline'. This is our response to the domain _really_ changing on the Unified network - see
        ///     MONO-332 (prior to which the browse results we got from AP in managed networks never terminated; we needed to clear
        ///     this cache down when the network changed to force updated browse responses.
        /// </summary>
        public void HandleDomainChanging()
        {
            Trace.TraceInformation("Domain is changing - flagging all nodes as offline.");
            List<NodeNetworkStatusEventArgs> eventsToRaise = new List<NodeNetworkStatusEventArgs>();
            lock (networkStatuses)
            {
                // Pending timers are cancelled first so that a deferred Online cannot fire later
                // and overturn the forced Offline.
                foreach (KeyValuePair<uint, NodeNetworkStatusEntry> entry in networkStatuses)
                {
                    NodeNetworkStatusEntry entryValue = entry.Value;
                    if (entryValue.DeferTimer != null)
                    {
                        entryValue.DeferTimer.Dispose();
                        entryValue.DeferTimer = null;
                    }

                    if (entryValue.NodeNetworkStatus != NodeNetworkStatus.Offline || entryValue.NodeNetworkStatusRaised != NodeNetworkStatus.Offline)
                    {
                        entryValue.NodeNetworkStatus = NodeNetworkStatus.Offline;
                        // An Offline event is raised only for nodes not already reported offline,
                        // which avoids duplicate Offline events.
                        if (entryValue.NodeNetworkStatusRaised != NodeNetworkStatus.Offline)
                        {
                            entryValue.NodeNetworkStatusRaised = NodeNetworkStatus.Offline;
                            eventsToRaise.Add(new NodeNetworkStatusEventArgs(entryValue.NetworkNode, NodeNetworkStatus.Offline));
                        }
                    }
                }
            }

            // Events are collected under the lock and raised after it is released, so handlers
            // never run while the status table is locked.
            foreach (NodeNetworkStatusEventArgs eventArgs in eventsToRaise)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "Raising event for node {0} {1}", eventArgs.NetworkNode, eventArgs.NodeNetworkStatus);
                RaiseNodeNetworkStatusChanged(eventArgs);
            }
        }

        /// <summary>
        ///     Counts the network change and queues it for the activity thread.
        /// </summary>
        protected override void OnNetworkChanged()
        {
            // The counters are plain increments and are not synchronised with the readers of
            // ActivitySnapshot.
            NetworkChangeCount++;
            activityQueue.Add(new BrowserActivity(ActivityType.NetworkChanged, null));
        }

        /// <summary>
        ///     Counts the node addition and queues it for the activity thread.
        /// </summary>
        /// <param name="node">the node</param>
        protected override void OnNodeAdded(DanteFacade.Browsing.NetworkNode node)
        {
            NodeAdditionCount++;
            activityQueue.Add(new BrowserActivity(ActivityType.NodeAdded, node));
        }

        /// <summary>
        ///     Counts the node modification and queues it for the activity thread.
        /// </summary>
        /// <param name="node">the node</param>
        protected override void OnNodeModified(DanteFacade.Browsing.NetworkNode node)
        {
            NodeModificationCount++;
            activityQueue.Add(new BrowserActivity(ActivityType.NodeModified, node));
        }

        /// <summary>
        ///     Counts the node removal and queues it for the activity thread.
        /// </summary>
        /// <param name="node">the node</param>
        protected override void OnNodeRemoved(DanteFacade.Browsing.NetworkNode node)
        {
            NodeRemovalCount++;
            activityQueue.Add(new BrowserActivity(ActivityType.NodeRemoved, node));
        }

        /// <summary>
        ///     Releases the unmanaged resources used by the Browser and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        ///     true to release both managed and unmanaged resources; false to release only unmanaged
        ///     resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {

            // When InsertEditor returns false, disposal is handed to the runtime so that it runs
            // on the right thread.
            if (DanteRuntime.IsCurrentThreadEventLoop())
            {
                try
                {
                    if (disposing)
                    {
                        // Handlers are detached before stopping, so activities still draining
                        // raise no events to subscribers.
                        NetworkChanged = null;
                        NodeAdded = null;
                        NodeModified = null;
                        NodeRemoved = null;

                        Stop();

                        activityQueue?.Dispose();
                        activityCancellation?.Dispose();

                        DanteRuntime.RemoveWorkChecker(HasQueuedWork);
                        DanteRuntime.RemoveWorkCallback(DanteRuntime.WorkComponent.Browsing);
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                DanteRuntime.DestroyBrowser(this); // when we destruct during application lifetime we need to run this stuff on the right thread - and not having a valid runtime domain.
            }
        }

        private bool HasQueuedWork()
        {
            return !workQueue.IsEmpty;
        }

        /// <summary>
        /// This method runs on the runtime's thread in slices: it stops once more than
        /// maxMilliseconds have passed and leaves the rest for the next call. At least one item
        /// always runs even if maxMilliseconds is 0, because the check happens before any time has
        /// elapsed. The return value is always true.
        /// </summary>
        private bool ProcessQueuedWork(uint maxMilliseconds)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            bool completed = true;
            uint count = 0;
            long elapsed;
            while (HasQueuedWork())
            {
                if (stopwatch.ElapsedMilliseconds > maxMilliseconds)
                {
                    completed = false;
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "ProcessQueuedWork - yielding after {0} requests in {1} ms", count, stopwatch.ElapsedMilliseconds);
                    break;
                }

                Action item;
                // HasQueuedWork and TryDequeue are separate steps, so an empty dequeue or a null
                // action ends this slice rather than looping.
                if (!workQueue.TryDequeue(out item) || item == null)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Unable to dequeue work action.");
                    break;
                }

                // A failing action is logged and skipped, so it cannot stop the remaining queued
                // work.
                try
                {
                    item();
                }
                catch (Exception ex)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to invoke work action with {0}", ex));
                }
                count++;
            }

            stopwatch.Stop();
            elapsed = stopwatch.ElapsedMilliseconds;
            if (count > 0)
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "ProcessQueuedWork ended. {0,2} requests in {1,3} ms {2}", count, elapsed, completed ? "C" : "A");
            }

            return true;
        }

        private void BrowserActivityThread(CancellationToken cancellation)
        {
            ThreadManager.Add((string)null);

            try
            {
                // After a non-fatal exception the loop resumes consuming from the same queue, as
                // long as browsing is still started.
                while (started && !cancellation.IsCancellationRequested && !LifetimeManagement.ApplicationIsShuttingDown)
                {
                    try
                    {
                        // Blocks until an activity arrives or Stop cancels the token. Cancellation
                        // throws here, is logged, and the outer loop then exits because the token
                        // is cancelled.
                        foreach (BrowserActivity entry in activityQueue.GetConsumingEnumerable(cancellation))
                        {
                            ProcessActivity(entry);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "BrowserActivityThread encountered exception: {0}", ex);

                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            throw;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Critical, 0, "BrowserActivityThread exiting with exception: {0}", ex);

                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        /// <summary>
        /// Activities are handled one at a time on the activity thread, in the order the base class
        /// reported them. Subscribers are therefore never called concurrently for node events.
        /// </summary>
        private void ProcessActivity(BrowserActivity entry)
        {
            DanteFacade.Browsing.NetworkNode networkNode = entry.Node;
            switch (entry.Event)
            {
                case ActivityType.NodeAdded:
                    DanteFacade.Browsing.Browser.Trace.TraceEvent(TraceEventType.Information, 0, $"NodeAdded: {networkNode}");
                    NodeAdded?.Invoke(this, new NodeEventArgs(networkNode));
                    CalculateNodeNetworkStatus(networkNode, GetCurrentNetworkStatus(networkNode));

                    break;
                case ActivityType.NodeModified:
                    DanteFacade.Browsing.Browser.Trace.TraceEvent(TraceEventType.Information, 0, $"NodeModified: {networkNode}");
                    NodeModified?.Invoke(this, new NodeEventArgs(networkNode));
                    CalculateNodeNetworkStatus(networkNode, GetCurrentNetworkStatus(networkNode));
                    break;
                case ActivityType.NodeRemoved:
                    DanteFacade.Browsing.Browser.Trace.TraceEvent(TraceEventType.Information, 0, $"NodeRemoved: {networkNode}");
                    NodeRemoved?.Invoke(this, new NodeEventArgs(networkNode));
                    // A removed node is treated as disconnected. With the network available this
                    // starts the 15 s offline timer instead of reporting offline at once.
                    CalculateNodeNetworkStatus(networkNode, DisconnectedNetwork());
                    break;
                case ActivityType.NetworkChanged:
                    DanteFacade.Browsing.Browser.Trace.TraceEvent(TraceEventType.Verbose, 0, "NetworkChanged");
                    NetworkChanged?.Invoke(this, EventArgs.Empty);
                    break;
                case ActivityType.PingFailed:
                    DanteFacade.Browsing.Browser.Trace.TraceEvent(TraceEventType.Information, 0, $"PingFailed: {networkNode}");
                    // A failed ping only asks for a reconfirm for devices in an unmanaged domain;
                    // other nodes and domains ignore it.
                    if (networkNode is Device device)
                        if (DanteAPI.DomainHandler.IsInUnmanagedDomain())
                            RequestReconfirm(new ReconfirmRequest(device));
                    break;
            }
        }

        /// <summary>calculate the overall network status for the node</summary>
        /// <param name="networkNode"></param>
        /// <param name="currentNetworkStatus"></param>
        /// <param name="delay">the delay to apply before notifying</param>
        private void CalculateNodeNetworkStatus(DanteFacade.Browsing.NetworkNode networkNode, NodeNetworkStatus currentNetworkStatus, int delay = OfflineDelay)
        {
            bool raiseEvent = false;
            lock (networkStatuses)
            {
                // The first status seen for a node is raised at once with no delay, and both the
                // pending and raised values start equal.
                if (!networkStatuses.TryGetValue(networkNode.NetworkNodeId, out NodeNetworkStatusEntry networkStatus))
                {
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "Initialising {0} network status with {1}", networkNode, currentNetworkStatus);
                    networkStatus = new NodeNetworkStatusEntry()
                                    {
                                        NetworkNode = networkNode,
                                        NodeNetworkStatus = currentNetworkStatus,
                                        NodeNetworkStatusRaised = currentNetworkStatus,
                                        DeferTimer = null
                                    };
                    networkStatuses.Add(networkNode.NetworkNodeId, networkStatus);
                    raiseEvent = true;
                }
                else if (currentNetworkStatus != networkStatus.NodeNetworkStatus)
                {
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "Updating {0} network status with {1}", networkNode, currentNetworkStatus);
                    // Any pending timer is disposed before a new one starts, so each entry has at
                    // most one timer and only the latest status change can be raised.
                    if (networkStatus.DeferTimer != null)
                    {
                        networkStatus.DeferTimer.Dispose();
                        networkStatus.DeferTimer = null;
                    }

                    // Going offline waits the caller's delay (15000 ms by default, 60000 ms after
                    // a network availability change), while any other status waits only
                    // OnlineDelay (1000 ms). So a node that drops out and returns within 15 s
                    // never raises Offline, because the return restarts the timer and the callback
                    // then finds the raised value unchanged.
                    int time = currentNetworkStatus == NodeNetworkStatus.Offline ? delay : OnlineDelay;
                    // The timer is one-shot (period -1), and its state is the node id rather than
                    // the entry. The callback therefore looks the entry up again and sees whatever
                    // status is current when it fires.
                    networkStatus.DeferTimer = new Timer(ApplyNetworkNodeStatusCallback, networkNode.NetworkNodeId, time, -1);

                    // Only the pending status is updated here; NodeNetworkStatusRaised keeps the
                    // last reported value until the timer fires.
                    networkStatus.NodeNetworkStatus = currentNetworkStatus;
                }
            }

            // The event is raised outside the lock, so handlers that call
            // GetNetworkNodeNetworkStatus or otherwise take the lock cannot deadlock against this
            // thread.
            if (raiseEvent)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "Raising event for {0} {1}", networkNode, currentNetworkStatus);
                RaiseNodeNetworkStatusChanged(new NodeNetworkStatusEventArgs(networkNode, currentNetworkStatus));
            }
        }


        private void ApplyNetworkNodeStatusCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName($"{nameof(Browser)}.{nameof(ApplyNetworkNodeStatusCallback)}");
                DanteFacade.Browsing.NetworkNode networkNode = null;
                NodeNetworkStatus nodeNetworkStatus = NodeNetworkStatus.Unknown;
                lock (networkStatuses)
                {
                    uint networkNodeId = (uint)state;
                    // A null DeferTimer means the timer was cancelled or replaced after it had
                    // already queued this callback. The check stops a stale callback from raising
                    // an event.
                    if (networkStatuses.TryGetValue(networkNodeId, out NodeNetworkStatusEntry networkStatus) && networkStatus.DeferTimer != null)
                    {
                        networkStatus.DeferTimer.Dispose();
                        networkStatus.DeferTimer = null;
                        // If the status flipped back to the value already raised, nothing is
                        // reported, and a short dropout stays invisible to subscribers.
                        if (networkStatus.NodeNetworkStatusRaised != networkStatus.NodeNetworkStatus)
                        {
                            networkNode = networkStatus.NetworkNode;
                            nodeNetworkStatus = networkStatus.NodeNetworkStatus;
                            networkStatus.NodeNetworkStatusRaised = networkStatus.NodeNetworkStatus;
                        }
                    }
                }

                if (networkNode != null)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "Raising event for {0} {1}", networkNode, nodeNetworkStatus);
                    RaiseNodeNetworkStatusChanged(new NodeNetworkStatusEventArgs(networkNode, nodeNetworkStatus));
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, $"ApplyNetworkNodeStatusCallback failed with {ex}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private NodeNetworkStatus GetCurrentNetworkStatus(DanteFacade.Browsing.NetworkNode networkNode)
        {
            NodeNetworkStatus nodeNetworkStatus = NodeNetworkStatus.Unknown;
            if (networkNode is Device device)
            {
                // Invalidated or lost contact counts as disconnected before InContact is checked.
                // A device that matches neither gives Unknown.
                if (device.IsInvalidated || device.LostContact)
                {
                    nodeNetworkStatus = DisconnectedNetwork();
                }
                else if (device.InContact)
                {
                    nodeNetworkStatus = NodeNetworkStatus.Online;
                }
            }
            else if (networkNode is Sdp sdp)
            {
                // Sdps don't do 'contactless' so use the invalidated flag instead
                nodeNetworkStatus = sdp.IsInvalidated ? DisconnectedNetwork() : NodeNetworkStatus.Online;
            }

            if (nodeNetworkStatus == NodeNetworkStatus.Unknown)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "Unable to determine network status for {0}", networkNode);
            }

            return nodeNetworkStatus;
        }

        private NodeNetworkStatus DisconnectedNetwork()
        {
            // When the network itself is unavailable, a lost node is reported as Unknown rather
            // than Offline, since its absence says nothing about the node.
            return networkAvailable ? NodeNetworkStatus.Offline : NodeNetworkStatus.Unknown;
        }

        private void OnNetworkAvailabilityChanged(object sender, EventArgs e)
        {
            bool available = DanteAPI.NetworkInterfaceManager.ListDeployment;
            // Repeated notifications with the same availability are ignored, so nodes are not
            // re-evaluated and timers are not restarted for no change.
            if (networkAvailable == available) return;
            networkAvailable = available;
            Trace.TraceEvent(TraceEventType.Information, "Updating network node status due to Dante network connection availability change ({0})", available ? "available" : "not available");
            lock (networkStatuses)
            {
                // This loop calls CalculateNodeNetworkStatus while holding the same lock. That is
                // fine because Monitor locks are reentrant, but it only works while this
                // enumeration adds no entries. Each existing node is already present, so only
                // timers and pending status change.
                foreach (DanteFacade.Browsing.NetworkNode networkNode in networkStatuses.Values.Select<NodeNetworkStatusEntry, DanteFacade.Browsing.NetworkNode>(t => t.NetworkNode))
                {
                    // The longer unplugged delay gives the interface time to come back before
                    // every node is reported offline.
                    CalculateNodeNetworkStatus(networkNode, GetCurrentNetworkStatus(networkNode), UnpluggedOfflineDelay);
                }
            }
        }

        private void RaiseNodeNetworkStatusChanged(NodeNetworkStatusEventArgs e)
        {
            NodeNetworkStatusChanged?.Invoke(this, e);
        }

        internal enum ActivityType
        {
            NodeAdded,
            NodeModified,
            NodeRemoved,
            NetworkChanged,
            PingFailed,
        }

        // new class to package up data from the thread safe server data update, to the thread created UI updates.
        private class BrowserActivity
        {
            private readonly ActivityType activityType;
            private readonly DanteFacade.Browsing.NetworkNode node;

            public BrowserActivity(ActivityType activityType, DanteFacade.Browsing.NetworkNode node)
            {
                this.activityType = activityType;
                this.node = node;
            }

            public ActivityType Event => activityType;
            public DanteFacade.Browsing.NetworkNode Node => node;
        }

        private class NodeNetworkStatusEntry
        {
            // stored in Browser.networkStatuses[x]
            private DanteFacade.Browsing.NetworkNode networkNode;
            private NodeNetworkStatus nodeNetworkStatus;
            private NodeNetworkStatus nodeNetworkStatusRaised;
            private Timer deferTimer;

            public DanteFacade.Browsing.NetworkNode NetworkNode
            {
                get => networkNode;
                set => networkNode = value;
            }

            public NodeNetworkStatus NodeNetworkStatus
            {
                get => nodeNetworkStatus;
                set => nodeNetworkStatus = value;
            }

            public NodeNetworkStatus NodeNetworkStatusRaised
            {
                get => nodeNetworkStatusRaised;
                set => nodeNetworkStatusRaised = value;
            }

            public Timer DeferTimer
            {
                get => deferTimer;
                set => deferTimer = value;
            }
        }
    }
}
