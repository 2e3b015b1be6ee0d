/*
 * Queues routing work for the Dante API and drains it on the runtime's routing work callback
 * within a time budget; it also tracks browsed network nodes as routing devices. Callers add
 * request, resubmit or cancel items to concurrent queues. Each callback first refreshes timed-out
 * device images, then runs cancel actions, then runs resubmit and request actions while the
 * in-flight DAPI request count is below RequestLimit. Browser node events look up or open a
 * RoutingDevice keyed by network node id and pass the event on to it. Per-phase timing and queue
 * statistics build up until ResetStats and are printed by DisplayStats.
 */
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Browsing;
using Device = DanteFacade.Browsing.Device;
using PRIRORA.Severity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class Devices : DanteFacade.Routing.Devices
    {
        //-------------------------------------------------------------------------------
        #region Private - datatypes 

        private class WorkItem
        {
            /// <summary>
            /// The action to run on the work callback, and the device it belongs to. The device id
            /// lets RemoveWorkForDevice find this item.
            /// </summary>
            private readonly Action _workRequest;
            private readonly IntPtr _deviceResourceId;
            private readonly bool _flushRuntime;
            /// <summary>
            /// Set by RemoveWorkForDevice while the item is still queued. GetNextWorkRequest then
            /// dequeues the item and drops it without running it.
            /// </summary>
            private bool _isObsolete; 

            internal WorkItem(IntPtr deviceResourceId, Action workRequest, bool flushRuntime = false)
            {
                this._deviceResourceId = deviceResourceId;
                this._workRequest = workRequest;
                this._flushRuntime = flushRuntime;
                this.IsObsolete = false;
            }
            internal Action WorkRequest { get { return this._workRequest; } }
            internal IntPtr DeviceResourceId { get { return this._deviceResourceId; } }
            internal bool RuntimeFlush { get { return this._flushRuntime; } }
            internal bool IsObsolete { get { return this._isObsolete; } set { this._isObsolete = value; } }
          }

        /// <summary>
        /// The value stored per network node id in _browserReferencedDevices, holding the
        /// RoutingDevice opened for that node.
        /// </summary>
        private class BrowserDeviceData
        {
            private readonly RoutingDevice _routingDevice;

            public BrowserDeviceData(RoutingDevice routingDevice)
            {
                _routingDevice = routingDevice;
            }
            public RoutingDevice RoutingDevice { get { return this._routingDevice; } }
            
        }


        #endregion

        //-------------------------------------------------------------------------------
        #region Public - construction

        public Devices(DapiEnvironment dapiEnvironment, DanteRuntime danteRuntime) :
            base(dapiEnvironment, ComponentId)
        {
            // The routing phase of the runtime's work calls RefreshTimedOutRequests with a
            // millisecond budget. WorkIsAvailable is registered as the runtime's check for pending
            // work.
            danteRuntime.AddWorkCallback(DanteRuntime.WorkComponent.Routing, RefreshTimedOutRequests); 
            danteRuntime.AddWorkChecker(this.WorkIsAvailable); 
        }

        /// <summary>
        /// Call this method once to initialise the routing devices component.
        /// </summary>
        public void Initialise()
        {
            // Event subscriptions add up, so a second call would make every browser event run its
            // handler twice.
            DanteAPI.Browser.NodeAdded += OnNodeAdded;
            DanteAPI.Browser.NodeModified += OnNodeModified;
            DanteAPI.Browser.NodeRemoved += OnNodeRemoved;
            DanteAPI.Browser.NodeNetworkStatusChanged += OnNodeNetworkStatusChanged;
        }
        #endregion

        //-------------------------------------------------------------------------------
        #region Public - operations

        public void EnqueueRequestWork(Action requestWork, IntPtr deviceResourceId = new IntPtr(), 
            bool flushRuntime = false)
        {
            // With the default IntPtr.Zero id the item can never be obsoleted, because
            // RemoveWorkForDevice rejects a zero id.
            _requestQueue.Enqueue(new WorkItem(deviceResourceId, requestWork, flushRuntime));
            _statsRequestsAdded++;
            // High-water mark of the request queue, shown by DisplayStats and cleared by
            // ResetStats.
            _statsRequestQMaxItems = Math.Max(_statsRequestQMaxItems, (uint)_requestQueue.Count);
            traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("EnqueueRequestWork for ID {0}. Request queue count: {1}. Flush: {2}", deviceResourceId, _requestQueue.Count, (flushRuntime)));
        }

        public void ResubmitRequestWork(Action requestWork, IntPtr deviceResourceId = new IntPtr())
        {
            // Resubmitted items take priority, because GetNextWorkRequest empties this queue
            // before it takes anything from the request queue.
            _resubmitQueue.Enqueue(new WorkItem(deviceResourceId, requestWork));
            _statsResubmitsAdded++;
            _statsResubmitQMaxItems = Math.Max(_statsResubmitQMaxItems, (uint)_resubmitQueue.Count);
            traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("ResubmitRequestWork for ID {0}. Resubmit queue count: {1}.", deviceResourceId, _resubmitQueue.Count));
        }

        public void EnqueueCancelWork(Action cancelWork)
        {
            // Cancel actions carry no device id, so RemoveWorkForDevice cannot withdraw them. Each
            // one runs in SubmitCancelWork before any request work in the same callback.
            _cancelQueue.Enqueue(cancelWork);
            _statsCancelsAdded++;
            _statsCancelQMaxItems = Math.Max(_statsCancelQMaxItems, (uint)_cancelQueue.Count);
            traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("EnqueueCancelWork. Cancel queue count: {0}.", _cancelQueue.Count));
        }

        /// <summary>
        /// Cancels all queued work for the specified device delivered by EnqueueRequestWork() call(s). Attempting to cancel work for 
        /// the device may be incomplete due to potential race issues. This is acceptable. The method checks all work to cover the unlikely
        /// situation where a resubmit is queued after the requests.
        /// </summary>
        /// <param name="debugName">Optional for debug purposes</param>
        public void RemoveWorkForDevice(IntPtr deviceResourceId, string debugName)
        {
            // A zero id would match every item queued without a device id, so it is refused.
            if (deviceResourceId == IntPtr.Zero)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Must have a valid deviceResource to cancel device work.");
                return;   
            }

            int nCancels = 0;
            // Enumerating a ConcurrentQueue walks a snapshot. Items queued after this point are
            // not marked, and items already dequeued are not affected. Nothing is removed here;
            // matching items are only flagged.
            foreach( WorkItem test in _requestQueue)
            {
                if (test.DeviceResourceId == deviceResourceId)
                {
                    nCancels++;
                    test.IsObsolete = true;
                }
            }
            foreach(WorkItem test in _resubmitQueue)
            {
                if (test.DeviceResourceId == deviceResourceId)
                {
                    nCancels++;
                    test.IsObsolete = true;
                }
            }
            traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("RemoveWorkForDevice for {0} ({1}) obsoleted {2} items.", debugName, deviceResourceId, nCancels));
        }

        /// <summary>
        /// Tests whether there is any work available pending submission.
        /// </summary>
        public bool WorkIsAvailable()
        {
            // Counts in-flight DAPI requests as well as queued items, so work is reported as
            // available while replies are still outstanding even when all queues are empty.
            return this.PendingRequestCount > 0 ||
                _cancelQueue.IsEmpty == false || 
                _resubmitQueue.IsEmpty == false || 
                _requestQueue.IsEmpty == false;
        }
        #endregion

        //-------------------------------------------------------------------------------
        #region Private - operations

        /// <summary>
        /// Refreshes requests which have been previously submitted to dDAPI that have timed out.
        /// </summary>
        /// <param name="msOkToProceed">number of milliseconds work can take before yielding</param>
        /// <returns>true if further milliseconds yielding is required - will wake up after specified ms</returns>
        private bool RefreshTimedOutRequests(uint msOkToProceed)
        {
            // check whether there are any requests in flight 
            uint pendingRequestCount = this.PendingRequestCount;
            if (pendingRequestCount > 0)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitPendingRequests: DAPI pending request count {0}", pendingRequestCount);
            }

            // within available time resolve the work 
            var stopwatch = Stopwatch.StartNew();
            // The phases share one budget: each later phase receives what is left. With 20 ms, if
            // refresh takes 12 ms, cancel work gets 8 ms. If cancel work then takes 10 ms, request
            // work gets -2 ms and runs no items at all.
            ResolveDeviceRefreshTimeouts(msOkToProceed);
            SubmitCancelWork(msOkToProceed - stopwatch.ElapsedMilliseconds);
            bool bYield = SubmitRequestWork(msOkToProceed - stopwatch.ElapsedMilliseconds);
            stopwatch.Stop();

            // have used the time we are allowed so the runtime can have remainder
            long elapsedMs = stopwatch.ElapsedMilliseconds;
            _statsRuntimeMs = Math.Max(elapsedMs, _statsRuntimeMs);

            // Returns true unless SubmitRequestWork stopped right after running an item that asked
            // for a runtime flush.
            return !bYield;
        }
       private void ResolveDeviceRefreshTimeouts(long msOkToProceed)
        {

            var stopwatch = Stopwatch.StartNew();

            uint count = 0;
            uint retryTotal = 0;
            // The budget is checked before each device, so with a budget of 0 the first device is
            // still checked. The loop stops as soon as the elapsed time exceeds the budget.
            foreach (RoutingDevice danteDevice in RoutingDevice.GetAllOpenRoutingDevices())
            {
                if (stopwatch.ElapsedMilliseconds > msOkToProceed)
                {
                    // yield control back to Dante runtime. This will force DAPI to spin and push requests into queue.
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "RefreshTimedOutRequests - yielding after {0} items in {1} ms",
                        count, stopwatch.ElapsedMilliseconds);
                    break;
                }

                uint retryCount = 0;
                // Retry counts are added for every device checked. The count only increments for
                // devices where CheckImage returns true.
                bool check = danteDevice.CheckImage(out retryCount);
                retryTotal += retryCount;
                if( check)
                {
                    count++;
                 }
            }

            stopwatch.Stop();
            long elapsedMs = stopwatch.ElapsedMilliseconds;
            // Fields ending in Ms or Count keep the largest single-call value, and fields with
            // Total keep running sums. DisplayStats divides the sums to get averages.
            _statsRefreshMs = Math.Max(elapsedMs, _statsRefreshMs);
            _statsRefreshCount = Math.Max(count, _statsRefreshCount);
            _statsRefreshTotalMs += elapsedMs;
            _statsRefreshTotalCount += (uint) count;
            _statsRefreshTotalRetries += retryTotal;
        }

        private void SubmitCancelWork(long msOkToProceed)
        {
            var stopwatch = Stopwatch.StartNew();

            // Logs only when the queue length differs from the last value logged, so an idle loop
            // does not repeat the same line.
            if (_cancelQueue.Count != _lastLoggedCancelWorkCount )
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitCancelWork started. {0} items currently queued. Timeout {1} ms.", _cancelQueue.Count, msOkToProceed);
                _lastLoggedCancelWorkCount = _cancelQueue.Count;
            }

            bool running = true;
            uint pendingCount = 0; 
            while (_cancelQueue.IsEmpty == false)
            {
                if (stopwatch.ElapsedMilliseconds > msOkToProceed)
                {
                    // yield control back to Dante runtime. This will force DAPI to spin and allow cancel requests to be submitted.
                    running = false; 
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitCancelWork - yielding after {0} items in {1} ms",
                        pendingCount, stopwatch.ElapsedMilliseconds);
                    break;
                }

                // submit request to cancel work.
                Action cancelWork;
                // Items are taken out in order, and each action runs once whether or not it
                // succeeds.
                _cancelQueue.TryDequeue(out cancelWork);
                try
                {
                    // A throwing action is logged and skipped, so the remaining cancels still run.
                    // It is still counted in pendingCount.
                    cancelWork();
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to invoke cancel work with {0}", e));
                }
               ++pendingCount;
            }

            stopwatch.Stop();
            long elapsedMs = stopwatch.ElapsedMilliseconds;
            if( pendingCount > 0)
            {
                // The trailing letter is C when the loop emptied the queue and A when it stopped
                // because the budget ran out.
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitCancelWork complete. {0,2} requests in {1,3} ms {2}", pendingCount, elapsedMs, (running) ? "C" : "A");
            }
            _statsCancelMs = Math.Max(elapsedMs, _statsCancelMs);
            _statsCancelCount = Math.Max(pendingCount, _statsCancelCount);
            _statsCancelTotalMs += elapsedMs;
            _statsCancelTotalCount += pendingCount;
        }

        private bool SubmitRequestWork(long msOkToProceed)
        {
            var stopwatch = Stopwatch.StartNew();


            if (_resubmitQueue.Count + _requestQueue.Count != _lastLoggedWorkItemCount)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork started. {0} items currently queued. Timeout {1} ms.",
                    _resubmitQueue.Count + _requestQueue.Count, msOkToProceed);
                _lastLoggedWorkItemCount = _resubmitQueue.Count + _requestQueue.Count;
            }

            bool flushRuntimeWork = false;
            uint pendingCount = 0; 
            // Throttles submission: with a RequestLimit of 4 and 4 requests already pending in
            // DAPI, nothing is dequeued until replies bring the pending count down.
            while (this.PendingRequestCount < this.RequestLimit && this.RequestAndResubmitQueuesAreEmpty == false)
            {
                if (stopwatch.ElapsedMilliseconds > msOkToProceed)
                {
                    // yield control back to Dante runtime. This may force DAPI to spin and submit queued work into device APIs.
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork - yielding after {0} requests in {1} ms",
                        pendingCount, stopwatch.ElapsedMilliseconds);
                    break;
                }

                long getMs = stopwatch.ElapsedMilliseconds;

                // get the next work request off the queues.
                Action workRequest;
                // Skips obsolete items and prefers the resubmit queue. A null result means the
                // queues emptied while this was waiting, for example because every remaining item
                // was obsolete.
                GetNextWorkRequest(out workRequest, out flushRuntimeWork); 

                long thisAcquireTimeMs = stopwatch.ElapsedMilliseconds - getMs;
                _statsWorkGetMs = Math.Max(thisAcquireTimeMs, _statsWorkGetMs);
                _statsWorkGetTotalMs += thisAcquireTimeMs;
                _statsWorkGetTotalCount += 1;

                if (workRequest == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "SubmitRequestWork got null work action.");
                    break;
                }

                // The Verbose check avoids formatting the delegate's Target and Method when
                // tracing is off.
                if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork - next item : {0} {1}",
                        workRequest.Target, workRequest.Method);
                }
                try
                {
                    long beforeWorkMs = stopwatch.ElapsedMilliseconds;
                    workRequest();

                    long thisWorkTimeMs = stopwatch.ElapsedMilliseconds - beforeWorkMs;
                    _statsWorkActionMs = Math.Max(thisWorkTimeMs, _statsWorkActionMs);
                    _statsWorkActionTotalMs += thisWorkTimeMs;
                    _statsWorkActionTotalCount += 1;

                    // An item queued with flushRuntime ends this pass right after it runs, so
                    // RefreshTimedOutRequests returns false. The break also skips the pendingCount
                    // increment, so that item is left out of the request counts.
                    if (flushRuntimeWork)
                    {
                        // Some work actions want the yield for runtime guarantee to be reset.
                        if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork - flushing runtime work after : {0} {1}",
                                workRequest.Target, workRequest.Method);
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    // An exception from one action does not stop the loop. The item is still
                    // counted, and the next item is tried.
                    traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to invoke work with {0}", e));
                }
                ++pendingCount;
            }

            stopwatch.Stop();
            long ms = stopwatch.ElapsedMilliseconds;
            _statsGetActionMs = Math.Max(ms, _statsGetActionMs);
            _statsGetActionCount = Math.Max(pendingCount, _statsGetActionCount);
            _statsGetActionTotalMs += ms;
            _statsGetActionTotalCount += pendingCount;

            if (pendingCount > 0)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "SubmitRequestWork complete. {0,2} requests in {1,3} ms.", pendingCount, ms);
            }

            // Holds the flag of the last item dequeued, whether or not the loop broke on it.
            return flushRuntimeWork;
        }
        private bool RequestAndResubmitQueuesAreEmpty { get { return _requestQueue.IsEmpty && _resubmitQueue.IsEmpty; } }
        private int PendingWorkCount { get { return _requestQueue.Count + _resubmitQueue.Count; } }
        /// <summary>
        /// Returns null and false when both queues are empty. For example, with an empty resubmit
        /// queue and a request queue of [A (obsolete), B], A is dequeued and dropped and B is
        /// returned.
        /// </summary>
        private void GetNextWorkRequest(out Action workRequest, out bool flushRuntimeWork)
        {
            workRequest = null;
            flushRuntimeWork = false;
            WorkItem nextWork;
            do
            {
                bool checkResubmit = _resubmitQueue.TryDequeue(out nextWork);
                if (checkResubmit == false)
                {
                    bool checkRequest = _requestQueue.TryDequeue(out nextWork);
                    if (checkRequest == false)
                    {
                        return;
                    }
                }
            } while (nextWork.IsObsolete);
            workRequest = nextWork.WorkRequest;
            flushRuntimeWork = nextWork.RuntimeFlush;
        }

        
        /// <summary>
        /// Queues a change of the DAPI request limit to be applied on the work thread.
        /// </summary>
        public void RequestSetRequestLimit(ValueRequest<uint> request)
        {
            // The limit change is queued like any other request, so it waits behind queued work
            // and behind the same PendingRequestCount < RequestLimit gate that it changes.
            EnqueueRequestWork(() => this.SetRequestLimit(request));
        }

        /// <summary>
        /// Averages use integer division and print 0 while a total count is zero. For example, 25
        /// ms over 4 refreshes shows 6.
        /// </summary>
        public void DisplayStats()
        {
            Console.WriteLine("            max ms    max count  total ms   total count   average ms"); 
            Console.WriteLine(string.Format("refresh   :   {0,4}          {1,3}  {2,8}      {3,8}          {4,3}", 
                _statsRefreshMs, _statsRefreshCount, _statsRefreshTotalMs, _statsRefreshTotalCount, 
                (_statsRefreshTotalCount > 0)?_statsRefreshTotalMs /_statsRefreshTotalCount : 0)); 
            Console.WriteLine(string.Format("cancel    :   {0,4}          {1,3}  {2,8}      {3,8}          {4,3}", 
                _statsCancelMs, _statsCancelCount, _statsCancelTotalMs, _statsCancelTotalCount,
                (_statsCancelTotalCount>0)?_statsCancelTotalMs / _statsCancelTotalCount : 0));
            Console.WriteLine(string.Format("request   :   {0,4}          {1,3}  {2,8}      {3,8}          {4,3}", 
                _statsGetActionMs, _statsGetActionCount, _statsGetActionTotalMs, _statsGetActionTotalCount,
                (_statsGetActionTotalCount> 0)? _statsGetActionTotalMs/ _statsGetActionTotalCount : 0));
            // The get and action rows have no per-call maximum count, so that column shows dashes.
            Console.WriteLine(string.Format(" - get    :   {0,4}          {1,3}  {2,8}      {3,8}          {4,3}", 
                _statsWorkGetMs, "---",_statsWorkGetTotalMs, _statsWorkGetTotalCount,
                (_statsWorkGetTotalCount>0)?_statsWorkGetTotalMs / _statsWorkGetTotalCount : 0));
            Console.WriteLine(string.Format(" - action :   {0,4}          {1,3}  {2,8}      {3,8}          {4,3}", 
                _statsWorkActionMs, "---", _statsWorkActionTotalMs, _statsWorkActionTotalCount,
                (_statsWorkActionTotalCount>0)?_statsWorkActionTotalMs / _statsWorkActionTotalCount : 0));
            Console.WriteLine(string.Format("request Q  current : {0,8} max : {1,8} total : {2,8}", _requestQueue.Count, _statsRequestQMaxItems, _statsRequestsAdded));
            Console.WriteLine(string.Format("resubmit Q current : {0,8} max : {1,8} total : {2,8}", _resubmitQueue.Count, _statsResubmitQMaxItems, _statsResubmitsAdded));
            Console.WriteLine(string.Format("cancel Q   current : {0,8} max : {1,8} total : {2,8} ", _cancelQueue.Count, _statsCancelQMaxItems, _statsCancelsAdded));
            Console.WriteLine(string.Format("DAPI pending count : {0,3}. Request limit : {1,3}", this.PendingRequestCount, this.RequestLimit));
            Console.WriteLine(string.Format("refresh cancellations : {0,6}", _statsRefreshTotalRetries));
        }
        /// <summary>
        /// Clears the statistics only; the queues and the last-logged counts used to avoid repeated
        /// trace lines are left as they are.
        /// </summary>
        public void ResetStats()
        {
            _statsRefreshMs = 0;
            _statsRefreshCount = 0;
            _statsRefreshTotalMs = 0;
            _statsRefreshTotalCount = 0 ;
            _statsCancelMs = 0;
            _statsCancelCount = 0;
            _statsCancelTotalMs = 0;
            _statsCancelTotalCount = 0;
            _statsGetActionMs = 0;
            _statsGetActionCount = 0;
            _statsGetActionTotalMs = 0;
            _statsGetActionTotalCount = 0;
            _statsWorkGetMs = 0;
            _statsWorkGetTotalMs = 0;
            _statsWorkGetTotalCount = 0;
            _statsWorkActionMs = 0;
            _statsWorkActionTotalMs = 0;
            _statsWorkActionTotalCount = 0;
            _statsRequestQMaxItems = 0;
            _statsResubmitQMaxItems = 0;
            _statsCancelQMaxItems = 0;
            _statsRequestsAdded = 0;
            _statsResubmitsAdded = 0;
            _statsCancelsAdded = 0;
            _statsRefreshTotalRetries = 0;
            _statsRuntimeMs = 0;
        }

        #endregion

        //-------------------------------------------------------------------------------
        #region Public sync operations

        /// <summary>
        /// Instantiates a RoutingDevice from a specified device name.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns>RoutingDevice object</returns>
        public RoutingDevice OpenRemoteDevice(string deviceName)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Opening remote routing device with name {0}", deviceName);
             // Returns the device at once, before the remote open finishes. The result comes later
             // through ResolveRemoteCallback.
             RoutingDevice routingDevice = new RoutingDevice(this);
            OpenRemoteRequest openRequest 
                = new OpenRemoteRequest(deviceName, DanteAPI.DomainHandler.IsInManagedDomain())
                {
                    Callback = request => this.ResolveRemoteCallback(routingDevice, request)
                }; 

            routingDevice.RequestOpenRemote(openRequest);
            return routingDevice;
        }
        #endregion

        //-------------------------------------------------------------------------------
        #region Private async operations

        private void ResolveRemoteCallback(RoutingDevice routingDevice, OpenRemoteRequest request)
        {
            // On failure nothing is done here. No DeviceCreated is raised, and the returned device
            // remains as it is.
            if (request.WasSuccessful)
            {
                // Runs on a thread-pool task, so DeviceCreated handlers run off the callback's
                // thread. Any exception, from the status lookup or from a handler, is logged and
                // not rethrown.
                Task.Run(() =>
                {
                    try 
                    { 
                        routingDevice.ApplyNetworkStatus(DanteAPI.Browser.GetDeviceNetworkStatus(request.Name));
                        // DeviceCreated is a public static delegate field rather than an event, so
                        // any code can replace it or invoke it directly.
                        if (DeviceCreated != null)
                        {
                            DeviceCreated(this, new RoutingDeviceEventArgs(routingDevice));
                        }
                    } 
                    catch (Exception e)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to initialise new routing device with {0}", e);        
                    }
                });
            }
        }
        #endregion

        //-------------------------------------------------------------------------------
        #region event handling

        public static EventHandler<RoutingDeviceEventArgs> DeviceCreated;
        public static EventHandler<RoutingDeviceEventArgs> DeviceDestroyed;

        private void OnNodeAdded(object sender, NodeEventArgs e)
        {
            // Nodes that are not Devices are ignored.
            Device device = e.Node as Device;
            if (device == null)
            {
                return;
            }
            // A node already tracked is reused. Otherwise CheckNewRoutingDevice may open one, but
            // only if the node meets its conditions.
            RoutingDevice routingDevice = CheckExistingRoutingDevice(device.NetworkNodeId);
            if (routingDevice == null)
            {
                // new device or device data just changed and device becomes available
                routingDevice = CheckNewRoutingDevice(device);
            }

            if (routingDevice != null)
            {
                routingDevice.UnregisterSolution(PRIRORA.DanteDotNet.Browsing.Browser.ActivityType.NodeAdded, device);
            }
        }

        private void OnNodeModified(object sender, NodeEventArgs e)
        {
            Device device = e.Node as Device;
            if (device == null)
            {
                return;
            }
            RoutingDevice routingDevice = CheckExistingRoutingDevice(device.NetworkNodeId);
            if (routingDevice == null)
            {
                // new device or device data just changed and device becomes compatible
                routingDevice = CheckNewRoutingDevice(device);
            }

            if (routingDevice != null)
            {
                routingDevice.UnregisterSolution(PRIRORA.DanteDotNet.Browsing.Browser.ActivityType.NodeModified, device);
            }
        }

        private void OnNodeRemoved(object sender, NodeEventArgs e)
        {
            Device device = e.Node as Device;
            if (device == null)
            {
                return;
            }
            // Removal only notifies a device that is already tracked and never opens one.
            RoutingDevice routingDevice = CheckExistingRoutingDevice(device.NetworkNodeId);
            if (routingDevice != null)
            {
                routingDevice.UnregisterSolution(PRIRORA.DanteDotNet.Browsing.Browser.ActivityType.NodeRemoved, device);
            }
        }

        private void OnNodeNetworkStatusChanged(object sender, NodeNetworkStatusEventArgs e)
        {
            // Status changes for nodes without a tracked device are dropped.
            RoutingDevice routingDevice = CheckExistingRoutingDevice(e.NetworkNode.NetworkNodeId);
            if (routingDevice != null)
            {
                routingDevice.ApplyNetworkStatus(e.NodeNetworkStatus);
            }
        }

        private RoutingDevice CheckExistingRoutingDevice(uint networkNodeId)
        {
            RoutingDevice routingDevice = null;
            // Dictionary is not thread-safe, so every lookup and insert on
            // _browserReferencedDevices takes this lock.
            lock (_browserReferencedDevices)
            {
                BrowserDeviceData danteDeviceData;
                if (_browserReferencedDevices.TryGetValue(networkNodeId, out danteDeviceData))
                {
                    routingDevice = danteDeviceData.RoutingDevice;
                }
            }
            return routingDevice;
        }

        private RoutingDevice CheckNewRoutingDevice(Device device)
        {
            RoutingDevice checkRoutingDevice = null;
            // A device is opened only when the node is Dante-enabled, in contact and reports a
            // device id; otherwise null is returned and nothing is tracked.
            if (device.IsDanteEnabled &&
                device.InContact &&
                device.SafelyGetDeviceId() != null)
            {
                checkRoutingDevice = this.OpenRemoteDevice(device.Name);
                if (checkRoutingDevice != null)
                {
                    BrowserDeviceData danteDeviceData = new BrowserDeviceData(checkRoutingDevice);
                    lock (_browserReferencedDevices)
                    {
                        // Dictionary.Add throws on a duplicate key, so this relies on
                        // CheckExistingRoutingDevice having found no entry for the node id first.
                        _browserReferencedDevices.Add(device.NetworkNodeId, danteDeviceData);
                    }
                }
            }
            return checkRoutingDevice;
        }

        #endregion

        //-----------------------------------------------------------------------------
        #region Private - dispose methods
        /// <summary>
        /// Called by the Dispose method.
        /// </summary>
        /// <param name="canDisposeManagedResources">True for finalisation (deterministic). False for garbage collection (non-deterministic).</param>
        /// <remarks>
        /// If disposing then it is safe (and essential) to access managed resources.
        /// </remarks>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            // Base disposal runs only on the runtime event loop thread. From any other thread, the
            // instance is handed to DestroyDevices instead.
            if (DanteAPI.DanteRuntime.IsCurrentThreadEventLoop())
            {
                base.Dispose(canDisposeManagedResources);
            }
            else
            {
                DanteAPI.DanteRuntime.DestroyDevices(this);
            }
        }
        #endregion

        //-------------------------------------------------------------------------------
        #region Private - constants
        private const uint ComponentId = 8; 
        #endregion
        //-------------------------------------------------------------------------------
        #region Private - trace

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("Routing.Devices", SourceLevels.Information);
        /// <summary>
        /// Hands this class's trace source to the base class once, before first use of the type.
        /// </summary>
        static Devices() { DanteFacade.Routing.Devices.SetTrace(traceSource); }

        #endregion

        //-------------------------------------------------------------------------------
        #region Private - data members

        private readonly Dictionary<uint, Devices.BrowserDeviceData> _browserReferencedDevices
             = new Dictionary<uint, Devices.BrowserDeviceData>();

        // describes the method for each request to submit to the Dante API .
        private readonly ConcurrentQueue<WorkItem> _requestQueue
            = new ConcurrentQueue<WorkItem>();

        // describes the method for each request to submit to the Dante API .
        private readonly ConcurrentQueue<WorkItem> _resubmitQueue
            = new ConcurrentQueue<WorkItem>();

        // describes the method for each cancel to submit 
        private readonly ConcurrentQueue<Action> _cancelQueue = new ConcurrentQueue<Action>();


        /// <summary>
        /// logging support - log only when the queued count changes
        /// </summary>
        private int _lastLoggedWorkItemCount;
        /// <summary>
        /// Same pattern for the cancel queue: SubmitCancelWork logs only when the queue length
        /// differs from this value.
        /// </summary>
        private int _lastLoggedCancelWorkCount;

        private long _statsRefreshMs;
        private uint _statsRefreshCount;
        private long _statsRefreshTotalMs;
        private uint _statsRefreshTotalCount;
        /// <summary>
        /// Sum of the retry counts reported by CheckImage, shown by DisplayStats as refresh
        /// cancellations.
        /// </summary>
        private uint _statsRefreshTotalRetries;


        /// <summary>
        /// Per-call maximum and running totals for the cancel phase, updated at the end of each
        /// SubmitCancelWork.
        /// </summary>
        private long _statsCancelMs;
        private uint _statsCancelCount;
        private long _statsCancelTotalMs;
        private uint _statsCancelTotalCount;

        /// <summary>
        /// Per-call maximum and running totals for each SubmitRequestWork pass.
        /// </summary>
        private long _statsGetActionMs;
        private uint _statsGetActionCount;
        private long _statsGetActionTotalMs;
        private uint _statsGetActionTotalCount;

        /// <summary>
        /// Time spent in GetNextWorkRequest, including dequeuing and dropping obsolete items.
        /// </summary>
        private long _statsWorkGetMs;
        private long _statsWorkGetTotalMs;
        private uint _statsWorkGetTotalCount;

        /// <summary>
        /// Time spent running the work actions themselves. Actions that throw are not timed.
        /// </summary>
        private long _statsWorkActionMs;
        private long _statsWorkActionTotalMs;
        private uint _statsWorkActionTotalCount;

        /// <summary>
        /// Largest queue lengths seen when items were added.
        /// </summary>
        private uint _statsRequestQMaxItems;
        private uint _statsResubmitQMaxItems;
        private uint _statsCancelQMaxItems;

        /// <summary>
        /// Number of items ever added to each queue since the last ResetStats.
        /// </summary>
        private uint _statsRequestsAdded;
        private uint _statsResubmitsAdded;
        private uint _statsCancelsAdded;

        /// <summary>
        /// Longest RefreshTimedOutRequests call, cleared by ResetStats.
        /// </summary>
        private long _statsRuntimeMs;
        #endregion
    }
}
