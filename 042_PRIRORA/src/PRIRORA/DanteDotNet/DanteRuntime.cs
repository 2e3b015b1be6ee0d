/*
 * Runs the Dante event loop on one background thread and moves work from other threads onto it.
 * The Create and Destroy methods go through RunOnEventLoop, which queues a closure on workQueue
 * and blocks the caller for up to 15 s, or runs the closure directly when already on the loop
 * thread. The loop thread enters the base DanteEventLoop with runLoop as its continue condition.
 * RuntimeWorkIsAvailable polls the registered work checkers, and RuntimeSubmitExternalRequests
 * runs the per-component callbacks in WorkComponent order, sharing one time budget. The
 * constructor registers the queue's own checker and its drain callback, and Start must run before
 * queued calls can complete.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.ConMon;
using DanteFacade;

namespace PRIRORA.DanteDotNet
{
    /// <summary>
    /// DanteRuntime - manager of the event-loop.
    /// This is a layer on top of the Dante API.
    /// </summary>
    public sealed class DanteRuntime : DanteFacade.Runtime.DanteRuntime
    {
        static readonly Severity.SeverityTraceSource TraceSource = new Severity.SeverityTraceSource("DanteRuntime", SourceLevels.Information);

        /// <summary>
        /// The longest a calling thread waits in RunOnEventLoop before it logs a timeout and
        /// returns default(T).
        /// </summary>
        const int maxMsToBlockForWorkCompletion = 15000;
        const string eventLoopThreadName = "Dante Runtime Event Loop";

        /// <summary>
        /// Filled by RunOnEventLoop on caller threads and drained on the loop thread by
        /// SubmitMiscWorkRequests, so it has to be a concurrent queue.
        /// </summary>
        readonly ConcurrentQueue<Action> workQueue = new ConcurrentQueue<Action>();

        /// <summary>
        /// There is one slot per WorkComponent value below WorkComponentMax (six slots), indexed by
        /// the enum's integer value. The slot order is the order in which callbacks run on each
        /// pass.
        /// </summary>
        const int WorkComponentCount = (int) WorkComponent.WorkComponentMax;
        readonly Func<uint, bool>[] workCallbacks = new Func<uint, bool>[WorkComponentCount];

        /// <summary>
        /// These are polled by RuntimeWorkIsAvailable. Every access locks the list itself, because
        /// Add and Remove may come from any thread.
        /// </summary>
        readonly List<Func<bool>> activeWorkCheckers = new List<Func<bool>>();

        /// <summary>
        /// Start sets this flag and Stop clears it. The loop reads it through
        /// ShouldRunRuntimeEventLoop.
        /// </summary>
        private bool runLoop;

        /// <summary>
        /// This is null before Start and again after a successful Stop. IsCurrentThreadEventLoop
        /// also uses it to recognise the loop thread.
        /// </summary>
        private Thread thread;

        private DapiEnvironment DapiEnvironment
        {
            get { return dapiEnvironment; }
        }

        readonly DapiEnvironment dapiEnvironment;

        /// <summary>
        /// Create a Dante Runtime with the specified environment.
        /// </summary>
        /// <param name="dapiEnvironment">Constructed and initialised Dante environment.</param>
        public DanteRuntime(DapiEnvironment dapiEnvironment) : base(dapiEnvironment, TraceSource)
        {
            this.dapiEnvironment = dapiEnvironment;
            // Registering queue detection and draining here means closures queued by
            // RunOnEventLoop are picked up as soon as the loop runs.
            AddWorkChecker(IsWorkQueued);
            AddWorkCallback(WorkComponent.WorkEnqueued,  SubmitMiscWorkRequests);
       }

        internal void AddWorkCallback(WorkComponent workComponent, Func<uint, bool> workCallback)
        {
            // A slot may hold only one callback until RemoveWorkCallback clears it.
            PriroraAssert.Assert(workCallbacks[(int) workComponent] == null, "Must only set work callback once.");
            PriroraAssert.Assert((int) workComponent < WorkComponentCount, "Unhandled work component.");
            workCallbacks[(int) workComponent] = workCallback;
        }

        internal void RemoveWorkCallback(WorkComponent workComponent)
        {
            PriroraAssert.Assert(workCallbacks[(int)workComponent] != null, "Work callback not set.");
            PriroraAssert.Assert((int)workComponent < WorkComponentCount, "Unhandled work component.");
            workCallbacks[(int) workComponent] = null;
        }

        internal void AddWorkChecker(Func<bool> workChecker)
        {
            lock (activeWorkCheckers)
            {
                activeWorkCheckers.Add(workChecker);
            }
        }

        internal void RemoveWorkChecker(Func<bool> workChecker)
        {
            lock (activeWorkCheckers)
            {
                // List.Remove drops only the first equal delegate. A method group passed again
                // compares equal because it has the same target and method.
                activeWorkCheckers.Remove(workChecker);
            }
        }

        internal bool IsCurrentThreadEventLoop()
        {
            // If no thread exists, the null-conditional gives null and the comparison is false, so
            // before Start every caller counts as off the loop.
            return Thread.CurrentThread.ManagedThreadId == thread?.ManagedThreadId;
        }

        /// <summary>
        /// Start the event loop thread for processing the Dante API.
        /// </summary>
        /// <remarks>The event loop must be running in order to assure correct operation of the API.</remarks>
        public void Start()
        {
            // A second Start is logged and ignored. A fresh thread is created only after Stop has
            // cleared the field.
            if (thread != null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "Dante runtime thread already created.");
                return;
            }

            // The flag is set before the thread starts, so the loop's first check sees true.
            runLoop = true;
            thread = new Thread(RunRuntimeEventLoop) { Name = eventLoopThreadName, IsBackground = true };
            ThreadManager.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Stop the event loop thread. Blocks until the thread is stopped, or timeout.
        /// </summary>
        public bool Stop()
        {
            if (thread == null)
            {
                return true;
            }

            // Clearing the flag only asks the loop to exit, and this thread then polls IsAlive
            // every 100 ms.
            runLoop = false;
            int ticks = Environment.TickCount;
            while (thread.IsAlive)
            {
                Thread.Sleep(100);
                int elapsedMs = Environment.TickCount - ticks;
                // Stop gives up after 5000 ms and returns false with thread still set. A later
                // Start then logs "already created", and Stop can be called again.
                if (elapsedMs > 5000)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, "Failed to stop Dante runtime thread in {0} ms.", elapsedMs);
                    return false;
                }
            }

            thread = null;
            TraceSource.TraceEvent(TraceEventType.Information, "Dante runtime thread stopped in {0} ms.",
                                  Environment.TickCount - ticks);
            return true;
        }

        /// <summary>
        /// Query the current priority of the event loop.
        /// </summary>
        /// <returns>The current priority of the event loop.</returns>
        public ThreadPriority? GetEventLoopThreadPriority()
        {
            // Returns null when no loop thread exists.
            return thread?.Priority;
        }

        /// <summary>
        /// Set the thread priority for the Dante event loop.
        /// </summary>
        /// <param name="priority">Priority of the event loop.</param>
        public void SetEventLoopThreadPriority(ThreadPriority priority)
        {
            // Before Start this is silently ignored, and the priority is not kept for a later
            // thread.
            if (thread != null)
            {
                thread.Priority = priority;
            }
        }

        /// <summary>
        /// Print profiling data.
        /// </summary>
        public new void PrintProfileData()
        {
            base.PrintProfileData();
        }

        /// <summary>
        /// Create a new instance of <see cref="ConMonManagerClient"/>.
        /// </summary>
        /// <param name="processUuidHex">The unique ID of the client process</param>
        /// <returns>An instance of <see cref="ConMonManagerClient"/></returns>
        internal ConMonManagerClient CreateConMonManagerClient(string processUuidHex)
        {
            // Each Create/Destroy pair below builds or disposes its object on the loop thread
            // through RunOnEventLoop. If the wait times out, a Create call returns null while the
            // queued closure may still build the object later, unseen.
            return RunOnEventLoop(() =>
            {
                TraceSource.TraceInformation("Creating ConMonManager client");

                var conMonMgr = new ConMonManagerClient(DapiEnvironment, this, processUuidHex);
                return conMonMgr;
            }, "CreateConMonManagerClient");
        }

        internal void DestroyConMonManagerClient(ConMonManagerClient conMonMgr)
        {
            // On a timeout the caller returns before Dispose has necessarily run.
            RunOnEventLoop(() =>
            {
                conMonMgr.Dispose();
                TraceSource.TraceInformation("Destroyed ConMonManager client");

            }, "DestroyConMonManagerClient");
        }

        internal ClientConfig CreateConMonClientConfig(string name, VendorMessageHandlerCollection methodDictionary, DanteFacade.ConMon.AudinateVendorMessagesHandler methodInvocationHandler)
        {
            return RunOnEventLoop(() =>
            {
                TraceSource.TraceInformation("Creating ConMon client config");
                var clientConfig = new ClientConfig(name, methodDictionary, methodInvocationHandler);
                return clientConfig;
            }, "CreateConMonClientConfig");
        }

        internal void DestroyConMonClientConfig(ClientConfig clientConfig)
        {
            RunOnEventLoop(() =>
            {
                clientConfig.Dispose();
                TraceSource.TraceInformation("Destroyed ConMon client config");
            }, "DestroyConMonClientConfig");
        }

        internal ConMon.Client CreateConMonClient(ClientConfig clientConfig)
        {
            return RunOnEventLoop(() =>
            {
                TraceSource.TraceInformation("Creating ConMon client");
                var client = new ConMon.Client(clientConfig, DapiEnvironment, this);
                return client;
            }, "CreateConMonClient");
        }

        internal void DestroyConMonClient(ConMon.Client client)
        {
            RunOnEventLoop(() =>
            {
                client.Dispose();
                TraceSource.TraceInformation("Destroyed ConMon client");
            }, "DestroyConMonClient");
        }

        internal Domains.DomainHandler CreateDomainHandler()
        {
            return RunOnEventLoop(() =>
            {
                TraceSource.TraceInformation("Creating DomainHandler");
                var transportManager = new Domains.DomainHandler(DapiEnvironment, this);
                return transportManager;
            }, "CreateDomainHandler");
        }

        internal void DestroyDomainHandler(Domains.DomainHandler transportManager)
        {
            RunOnEventLoop(() =>
            {
                transportManager.Dispose();
                TraceSource.TraceInformation("Destroyed DomainHandler");
            }, "DestroyDomainHandler");
        }

        internal Browsing.Browser CreateBrowser(Browsing.BrowserConfig browserConfig)
        {
            return RunOnEventLoop(() =>
            {
                TraceSource.TraceInformation("Creating Browser");
                // Only BrowseForSdps is taken from the config.
                var browser = new Browsing.Browser(DapiEnvironment, browserConfig.BrowseForSdps, this);
                return browser;
            }, "CreateBrowser");
        }

        internal void DestroyBrowser(Browsing.Browser browser)
        {
            RunOnEventLoop(() =>
            {
                browser.Dispose();
                TraceSource.TraceInformation("Destroyed Browser");
            }, "DestroyBrowser");
        }

        internal Routing.Devices CreateDevices()
        {
            return RunOnEventLoop(() =>
            {
                TraceSource.TraceInformation("Creating Devices");
                var dm = new Routing.Devices(DapiEnvironment, this);
                return dm;
            }, "CreateDevices");
        }

        internal void DestroyDevices(Routing.Devices device)
        {
            RunOnEventLoop(() =>
            {
                device.Dispose();
                TraceSource.TraceInformation("Destroyed Devices");
            }, "DestroyDevices");
        }

        /// <summary>
        /// Thread entry point for the event loop.
        /// </summary>
        private void RunRuntimeEventLoop()
        {
            ThreadManager.Add();

            try
            {
                // This blocks for the thread's life. If the loop throws, the exception is logged
                // at Critical and the thread ends. Nothing drains workQueue after that, so later
                // queued calls time out, and Stop sees the thread dead and returns true.
                DanteEventLoop(ShouldRunRuntimeEventLoop);
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Critical, "{0}: exception processing event loop : {1}", eventLoopThreadName, ex);
            }
        }

        protected override bool RuntimeWorkIsAvailable()
        {
            lock (activeWorkCheckers)
            {
                // Any stops at the first checker that reports work. With only the constructor's
                // checker, the result is true exactly when workQueue is non-empty.
                return activeWorkCheckers.Any(checker => checker());
            }
        }

        protected override void RuntimeSubmitExternalRequests(uint remainingMs)
        {
            // A callback that returns false skips the remaining slots for this pass. Each callback
            // gets whatever budget earlier ones left: from 50 ms, if WorkEnqueued takes 20 ms,
            // ConMonManager gets 30. Once the elapsed time reaches the budget, later slots get 0
            // instead of an underflowed uint.
            bool shouldContinue = true;

            for (int i = 0; i < WorkComponentCount && shouldContinue; ++i)
            {
                // Empty slots are timed too, costing almost nothing.
                var stopWatch = Stopwatch.StartNew();

                if (workCallbacks[i] != null)
                {
                    shouldContinue = workCallbacks[i](remainingMs);
                }

                stopWatch.Stop();
                long elapsedMs = stopWatch.ElapsedMilliseconds;
                remainingMs = elapsedMs >= remainingMs ? 0u : remainingMs - (uint) elapsedMs;
            }
        }

        private bool IsWorkQueued()
        {
            return !workQueue.IsEmpty;
        }

        private bool SubmitMiscWorkRequests(uint maxTimeoutMs)
        {
            Stopwatch workStopwatch = Stopwatch.StartNew();

            bool allWorkCompleted = true;
            uint numWorkRequestsProcessed = 0;
            long elapsedMs;

            while (IsWorkQueued())
            {
                // The budget is checked only before each item, so one slow item can overrun
                // maxTimeoutMs. Items left in the queue wait for the next pass.
                if (workStopwatch.ElapsedMilliseconds > maxTimeoutMs)
                {
                    allWorkCompleted = false;
                    TraceSource.TraceEvent(TraceEventType.Verbose,
                        "ProcessQueuedWork - yielding after {0} requests in {1} ms",
                        numWorkRequestsProcessed, workStopwatch.ElapsedMilliseconds);
                    break;
                }

                Action work;
                // A failed dequeue or a null entry ends this pass without touching
                // allWorkCompleted.
                if (!workQueue.TryDequeue(out work) || (work == null))
                {
                    TraceSource.TraceEvent(TraceEventType.Error, "Unable to dequeue work action.");
                    break;
                }

                // Exceptions are logged and swallowed so later items still run. For closures from
                // RunOnEventLoop, the finally has already woken the caller, which receives
                // default(T).
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, string.Format("Failed to invoke work action with {0}", e));
                }

                ++numWorkRequestsProcessed;
            }

            workStopwatch.Stop();
            elapsedMs = workStopwatch.ElapsedMilliseconds;

            if (numWorkRequestsProcessed > 0)
            {
                // "C" marks a pass that emptied the queue, and "A" one that stopped on the time
                // budget.
                TraceSource.TraceEvent(TraceEventType.Verbose,
                    "ProcessQueuedWork ended. {0,2} requests in {1,3} ms {2}",
                    numWorkRequestsProcessed, elapsedMs, allWorkCompleted ? "C" : "A");
            }

            // This always returns true, so queued work never stops later components' callbacks.
            return true;
        }

        private void RunOnEventLoop(Action action, string annotation)
        {
            // Wrapping the action as a Func<bool> lets both overloads share one marshalling path,
            // and the true result is discarded.
            RunOnEventLoop(() =>
            {
                action();
                return true;
            }, annotation);
        }

        private T RunOnEventLoop<T>(Func<T> function, string annotation)
        {
            // On the loop thread the function runs inline. Queuing and waiting there would block
            // the only thread that drains the queue until the timeout.
            if (IsCurrentThreadEventLoop())
            {
                return function();
            }

            // The closure writes this on the loop thread, and it is read here only after the wait,
            // whether that succeeded or timed out.
            var returnValue = default(T);

            var actionComplete = new ManualResetEvent(false);

            workQueue.Enqueue(() =>
            {
                try
                {
                    returnValue = function();
                }
                finally
                {
                    // Set in finally so the caller wakes even if the function throws. That
                    // exception is caught by SubmitMiscWorkRequests and not rethrown to the
                    // caller.
                    actionComplete.Set();
                }
            });

            try
            {
                // On a timeout only an error is logged. The closure stays queued and may run
                // later, while the caller gets default(T).
                if (!actionComplete.WaitOne(maxMsToBlockForWorkCompletion))
                {
                    TraceSource.TraceEvent(TraceEventType.Error, "Timed out waiting for {0}", annotation);
                }
            }
            catch (Exception)
            {
                // Wait should not throw; any unexpected exception is ignored.
            }

            return returnValue;
        }

        private bool ShouldRunRuntimeEventLoop()
        {
            return runLoop;
        }

        /// <summary>
        /// Callback slot indices. Declaration order is the run order in
        /// RuntimeSubmitExternalRequests, and WorkComponentMax only sizes the array.
        /// </summary>
        internal enum WorkComponent
        {
            WorkEnqueued,
            ConMonManager,
            ConMon,
            Domains,
            Browsing,
            Routing,
            WorkComponentMax
        }
    }
}
