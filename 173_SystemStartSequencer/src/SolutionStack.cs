/*
 * Acts as the single WCF service object that client applications call to report start and close
 * progress, register a duplex callback channel, and ask for stack dumps, garbage collection,
 * restarts, exits and actions on other apps. Each client is tracked by app ID in two locked
 * dictionaries. One holds per-app MethodInfo records with progress percentages and request flags;
 * the other holds callback channels captured from the current operation context. Progress reports
 * are queued on chained tasks so they run one at a time in arrival order. Each report becomes an
 * averaged percentage, raised through events and pushed to every registered callback. After
 * AddEmulator sets the stopping flag, start reports are refused and close reports feed the
 * close-progress events instead of the detailed broadcast.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel;

using PRIRORA.CmdInterp;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.SystemStartSequencerSynergyLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace SystemStartSequencer
{
    /// <summary>
    /// One instance serves every client and WCF admits one call at a time. With no synchronization
    /// context, calls are not marshalled onto a UI thread. Because only one call runs at a time,
    /// most handlers below push their work to Task.Run and return at once, leaving the instance
    /// free for the next call.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public abstract class SolutionStack : ISystemStartSequencer
    {
        public const int idToken = 30000;

        /// <summary>
        /// Per-app records keyed by app ID, guarded by locking the dictionary itself. Entries are
        /// added only through GetOrAddAppInfo and nothing in this class removes them.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> appInfos = new Dictionary<string, MethodInfo>();
        /// <summary>
        /// Callback channels keyed by app ID, guarded by locking the dictionary itself. A later
        /// registration for the same ID replaces the earlier channel, and PublishDisk drops an
        /// entry.
        /// </summary>
        private readonly Dictionary<string, ISystemStartSequencerCallback> callbacks = new Dictionary<string, ISystemStartSequencerCallback>();

        /// <summary>
        /// Set only by AddEmulator and never cleared in this class. Once true, start reports are
        /// refused, detailed progress and local-endpoint replies are suppressed, and close reports
        /// switch to the averaging events.
        /// </summary>
        private bool isStopping;
        private static readonly SeverityTraceSource            severityTraceSource = new SeverityTraceSource("SystemStartSequencer", SourceLevels.Information);
        private string localEndpoint;
        /// <summary>
        /// Static, so every instance shares it, yet each constructor call assigns it. All calls
        /// through it use the null-conditional operator, so a null value makes them do nothing.
        /// </summary>
        private static SystemStartSequencerSynergy synergy;
        /// <summary>
        /// Guards startProgressTask, which is the tail of the chain of queued start reports; each
        /// new report is appended as a continuation of it.
        /// </summary>
        private readonly object startProgressLock = new object();
        private Task startProgressTask;

        /// <summary>
        /// Guards closeProgressTask, the tail of a separate chain, so close reports queue
        /// independently of start reports.
        /// </summary>
        private readonly object closeProgressLock = new object();
        private Task closeProgressTask;

        /// <summary>
        /// Raised with the averaged start percentage of included apps, but only when the reporting
        /// app is itself included in progress.
        /// </summary>
        public event PartitionStream nextColor;
        /// <summary>
        /// Raised while stopping with the averaged close percentage, and only when the reporting
        /// app is included in progress.
        /// </summary>
        public event PartitionStream activeUri;
        /// <summary>
        /// Raised while stopping with the same close average, whether or not the reporting app is
        /// included.
        /// </summary>
        public event DatabaseLoader nextUri;
        /// <summary>
        /// Raised with a StubLayout whose ShutdownAfterExit flag tells handlers whether a shutdown
        /// should follow the exit.
        /// </summary>
        public event EventHandler<StubLayout> captionCount;

        /// <summary>
        /// Inside this constructor the parameter named idToken hides the class constant of that
        /// name, so the synergy object is what gets stored. The endpoint handler is attached before
        /// local discovery starts, so any delivery request raised once discovery runs already finds
        /// it. Commands are registered last.
        /// </summary>
        protected SolutionStack(SystemStartSequencerSynergy idToken, string logInitialized)
        {
            localEndpoint  = logInitialized;
            synergy = idToken;
            NetworkDatabase.Instance.DeliverLocalEndpoints += OnDeliverLocalEndpoints;
            NetworkDatabase.Instance.StartLocalDiscovery();
            RegisterCommands();
        }

        /// <summary>
        /// The null-conditional call skips the raise when no handler is attached. Otherwise
        /// handlers run on the calling thread, which for RequestExitTask and
        /// RequestExitAndShutdownTask is a pool thread.
        /// </summary>
        private void RaiseExitRequested(bool shutdownAfterExit)
        {
            captionCount?.Invoke(this, new StubLayout(shutdownAfterExit));
        }

        /// <summary>
        /// One-way switch into the stopping state; isStopping describes what changes afterwards.
        /// </summary>
        public void AddEmulator()
        {
            isStopping = true;
        }

        /// <summary>
        /// Looks up the callback under the lock but calls it outside the lock. StackDumping is set
        /// before the call so BatchBuildDeployment can wait on it. It is cleared again if the call
        /// throws, so a waiter does not spin until its timeout. An unknown ID is only logged. An
        /// app with a callback but no record still gets the request, just without the flag.
        /// </summary>
        public void ListGroup(string idToken)
        {
            severityTraceSource.TraceEvent(TraceEventType.Information, 0, "AskAppToDumpStack: App '{0}' Dumping Stack info.", idToken);
            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(idToken, out callback);
            }

            var info = FindAppInfo(idToken);

            if (callback != null)
                try
                {
                    if (info != null)
                        info.StackDumping = true;
                    callback.PrintStacktraceToLogfile();
                }
                catch (Exception ex)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        $"AskAppToDumpStack: failed to call PrintStacktraceToLogfile because {ex}");
                    if (info != null)
                        info.StackDumping = false;
                }
            else
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "AskAppToDumpStack: failed to find app with App ID {0}", idToken);
        }


        /// <summary>
        /// Blocks the caller, polling every 100 ms, until the app's StackDumping flag clears or
        /// logInitialized milliseconds have passed. An unknown app returns at once. For example,
        /// with 2000 the loop checks about 20 times before giving up.
        /// </summary>
        public void BatchBuildDeployment(string idToken, int logInitialized)
        {
            var info = FindAppInfo(idToken);
            if (info != null)
            {
                var tickCount = Environment.TickCount;
                // Subtracting tick counts keeps the elapsed time correct across the wrap of
                // Environment.TickCount in the default unchecked context.
                while (info.StackDumping && Environment.TickCount - tickCount < logInitialized)
                    Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Asks one app to force a garbage collection through its callback. Failures and unknown
        /// IDs are only logged and never rethrown to the WCF caller.
        /// </summary>
        public void ExitPane(string idToken)
        {
            severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                "AskAppToGarbageCollect: App '{0}' Performing Garbage Collect.", idToken);
            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(idToken, out callback);
            }

            if (callback != null)
                try
                {
                    callback.ForceGarbageCollection();
                }
                catch (Exception ex)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        $"AskAppToGarbageCollect: failed to call ForceGarbageCollection because {ex}");
                }
            else
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "AskAppToGarbageCollect: failed to find app with App ID {0}", idToken);
        }

        /// <summary>
        /// Returns the existing record for the ID or creates one under the lock, so two concurrent
        /// first calls still end up sharing one record. Every report handler goes through here, so
        /// any message from a new ID creates its record.
        /// </summary>
        private MethodInfo GetOrAddAppInfo(string appId)
        {
            MethodInfo info;
            lock (appInfos)
            {
                if (!appInfos.TryGetValue(appId, out info))
                {
                    info = new MethodInfo(appId);
                    appInfos.Add(appId, info);
                }
            }

            return info;
        }

        /// <summary>
        /// Unlike GetOrAddAppInfo this never creates a record. Callers must handle null for IDs
        /// never seen before.
        /// </summary>
        private MethodInfo FindAppInfo(string appId)
        {
            MethodInfo info;
            lock (appInfos)
            {
                appInfos.TryGetValue(appId, out info);
            }

            return info;
        }

        /// <summary>
        /// Captures the duplex channel of the WCF call being served on the current thread; with no
        /// operation context nothing is registered. The latest channel for an ID replaces any
        /// earlier one, so later calls reach the client on the channel it used most recently.
        /// </summary>
        private void RegisterCallback(string appId)
        {
            lock (callbacks)
            {
                if (OperationContext.Current != null)
                {
                    var callback = OperationContext.Current.GetCallbackChannel<ISystemStartSequencerCallback>();
                    if (callback != null)
                    {
                        if (callbacks.ContainsKey(appId))
                            callbacks[appId] = callback;
                        else
                            callbacks.Add(appId, callback);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the app's callback so later broadcasts and lookups skip it; its per-app record
        /// stays. Removing an ID that is not present does nothing.
        /// </summary>
        public void PublishDisk(string idToken)
        {
            lock (callbacks)
            {
                callbacks.Remove(idToken);
            }
        }

        /// <summary>
        /// Registers the caller's callback, creates its record if needed and stores its bitness
        /// from the flag. Any exception is logged rather than returned to the client.
        /// </summary>
        public void Ping(string appId, bool is64BitProcess)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.Ping");
                RegisterCallback(appId);
                var info = GetOrAddAppInfo(appId);
                info.ProcessBitness = is64BitProcess ? CommandAttribute.Win64 : CommandAttribute.Win32;
                info.AddEmulator();
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Ping: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// The GUI variant of Ping. It registers the callback and calls ListGroup on the record
        /// instead of setting bitness.
        /// </summary>
        public void PingGui(string appId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.PingGui");
                RegisterCallback(appId);
                var info = GetOrAddAppInfo(appId);
                info.ListGroup();
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "PingGui: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Runs on the start-report chain, never directly on the service thread.
        /// </summary>
        private void StartProgressAsync(string appId, bool is64BitProcess, int percent)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.StartProgressAsync");

                // The record is created before the stopping check, so even a refused report leaves
                // the app known.
                GetOrAddAppInfo(appId);

                if (isStopping)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        "StartProgress: Received start progress of {0}% from {1} whilst stopping!",
                        percent, appId);
                    return;
                }

                AllocatePartition(appId, is64BitProcess ? CommandAttribute.Win64 : CommandAttribute.Win32,
                    percent);
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"StartProgressAsync: Encountered exception {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }


        /// <summary>
        /// Each report is appended as a continuation of the previous task, so reports run one at a
        /// time in arrival order and an earlier percentage cannot overtake a later one.
        /// ContinueWith with default options runs whether the previous task succeeded or failed.
        /// StartProgressAsync catches its own exceptions, so one bad report does not halt the
        /// chain. TaskScheduler.Default keeps continuations on the thread pool.
        /// </summary>
        public void StartProgress(string appId, bool is64BitProcess, int percent)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.StartProgress");
                RegisterCallback(appId);
                lock (startProgressLock)
                {
                    if (startProgressTask == null)
                        startProgressTask = Task.Run(() => StartProgressAsync(appId, is64BitProcess, percent));
                    else
                        startProgressTask = startProgressTask.ContinueWith(task => StartProgressAsync(appId, is64BitProcess, percent),
                            TaskScheduler.Default);
                }
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "StartProgress: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Marks the app faulted, registers its callback and logs the message text. If the text
        /// mentions System.OutOfMemoryException, a background task asks every other known app to
        /// collect garbage. It does this by setting each app's GarbageCollectionRequested flag and
        /// passing its ID to SolutionSite.DeleteOptions.JoinEditor. The faulting app itself is
        /// skipped.
        /// </summary>
        public void FlagError(string appId, string ex)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.FlagError");
                GetOrAddAppInfo(appId).Faulted = true;
                RegisterCallback(appId);
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Critical Error in application {0}: {1}",
                    appId,
                    ex);

                // A plain case-sensitive substring test on the exception text the client sent.
                if (ex.Contains("System.OutOfMemoryException"))
                    Task.Run(() =>
                    {
                        try
                        {
                            ThreadManager.AddAndSetDebugName("SystemStartSequencer.FlagError.GC2");
                            // GetAppInfos returns a copy, so the loop runs without holding the
                            // appInfos lock while it calls out.
                            var other = GetAppInfos();
                            if (other != null)
                            {
                                foreach (var item in other)
                                {
                                    if (item.Id != appId)
                                    {
                                        severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                                            "FlagError: send garbage collection request for app with ID \"{0}\"",
                                            item.Id);
                                        item.GarbageCollectionRequested = true;
                                        SolutionSite.DeleteOptions.JoinEditor(item.Id);
                                    }
                                }
                            }
                            else
                            {
                                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                    "FlagError: no applications found.");
                            }
                        }
                        catch (Exception e)
                        {
                            severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                "Failed to ask apps to perform GC2 because {0}", e);
                        }
                        finally
                        {
                            ThreadManager.ClearDebugName();
                        }
                    });
            }
            catch (Exception e)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "FlagError: Encountered exception: {0}", e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }


        /// <summary>
        /// Stores the reported percentage on the record. Bitness is overwritten only when a
        /// non-zero value was given.
        /// </summary>
        internal void AllocatePartition(string appId, CommandAttribute bitness, int percent)
        {
            var info = GetOrAddAppInfo(appId);
            info.PercentStarted = percent;
            severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                "Application {0} reports {1}% started{2}", appId, percent,
                info.IncludeInProgress ? "" : " (but is excluded from progress)");
            if (bitness != 0)
                info.ProcessBitness = bitness;

            // The total is the integer mean of PercentStarted over apps with IncludeInProgress.
            // For apps at 100, 50 and 25 it is 175 / 3 = 58. If no app is included, the zero count
            // makes the division throw DivideByZeroException; when called from StartProgressAsync,
            // its catch logs it.
            var other = GetAppInfos().Where(x => x.IncludeInProgress).ToList();
            var totalPercent = other.Sum(x => x.PercentStarted) /
                                 other.Count;
            // nextColor fires only for included reporters, but the total is still sent to every
            // callback, followed by the per-app detail.
            if (nextColor != null && info.IncludeInProgress)
                nextColor(totalPercent);
            SendTotalStartupProgress(totalPercent);
            SendDetailedProgress();
        }

        /// <summary>
        /// Calls each callback while holding the callbacks lock. A failing callback is logged and
        /// the others still receive the value.
        /// </summary>
        private void SendTotalStartupProgress(int percent)
        {
            lock (callbacks)
            {
                foreach (var callback in callbacks)
                    try
                    {
                        callback.Value.TotalStartupProgress(percent);
                    }
                    catch (Exception e)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"SendTotalStartupProgress: failed to call TotalStartupProgress for callback ID {callback.Key} because {e}");
                    }
            }
        }

        /// <summary>
        /// Has the (object, EventArgs) shape of an event handler and ignores both arguments. It
        /// only queues a detailed-progress broadcast on the thread pool so the raiser is not held
        /// up.
        /// </summary>
        public void RebuildConnection(object idToken, EventArgs logInitialized)
        {
            Task.Run(() => SendDetailedProgressAfterAppClosed());
        }

        /// <summary>
        /// Builds a status snapshot of every app under the appInfos lock, then sends it to each
        /// callback under the callbacks lock. Nothing is sent while stopping.
        /// </summary>
        private void SendDetailedProgress()
        {
            try
            {
                if (isStopping)
                    return;

                Dictionary<string, Progress> progresses;
                lock (appInfos)
                {
                    progresses = new Dictionary<string, Progress>(appInfos.Count);
                    foreach (var p in appInfos)
                    {
                        // If SolutionSite.DeleteOptions.AllocatePlugin is true for the ID, the app
                        // is FullyStarted at exactly 100 and Starting below that; otherwise
                        // SearchResource chooses between Closing and Unstarted. For example, an
                        // app at 40 percent with AllocatePlugin true is Starting.
                        var ps = SolutionSite.DeleteOptions.AllocatePlugin(p.Value.Id)
                            ? p.Value.PercentStarted == 100 ? ProgressStatus.FullyStarted : ProgressStatus.Starting
                            : SolutionSite.DeleteOptions.SearchResource(p.Value.Id) ? ProgressStatus.Closing : ProgressStatus.Unstarted;

                        // Starting and FullyStarted carry PercentStarted; Closing and Unstarted
                        // carry PercentClosed, so an app closing at 30 shows 30.
                        var progress = new Progress(ps, ps == ProgressStatus.Starting || ps == ProgressStatus.FullyStarted ? p.Value.PercentStarted : p.Value.PercentClosed);
                        progresses.Add(p.Key, progress);
                    }
                }

                lock (callbacks)
                {
                    foreach (var e in callbacks)
                    {
                        try
                        {
                            // Each callback gets a new DetailedProgressEventArgs, but all of them
                            // wrap the same progresses dictionary.
                            e.Value.DetailedProgress(new DetailedProgressEventArgs(progresses));
                        }
                        catch (Exception ex)
                        {
                            severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                $"SendDetailedProgress: failed to call DetailedProgress for callback ID {e.Key} because {ex}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"SendDetailedProgress: Encountered exception {ex}");
            }
        }

        /// <summary>
        /// Runs on the close-report chain, and registers the callback from inside the queued task
        /// rather than on the service thread.
        /// </summary>
        private void CloseProgressAsync(string appId, int percent)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.CloseProgressAsync");
                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Application {0} reports {1}% closed",
                    appId,
                    percent);

                RegisterCallback(appId);


                var info = GetOrAddAppInfo(appId);

                // The stored close percentage only rises. A report of 20 after 60 keeps 60 and
                // logs a warning, but the lower report still triggers the updates below.
                if (percent >= info.PercentClosed)
                {
                    info.PercentClosed = percent;
                }
                else
                {
                    severityTraceSource.TraceEvent(TraceEventType.Warning, 0,
                        "Application {0} sent progress which was less than before.", appId);
                }

                if (isStopping)
                {
                    // While stopping, the integer mean of PercentClosed over included apps is
                    // raised; for example, 100 and 45 give 145 / 2 = 72. With no included apps the
                    // zero divisor throws, and the catch below logs it.
                    var other = GetAppInfos().Where(x => x.IncludeInProgress).ToList();
                    var totalPercent = other.Sum(x => x.PercentClosed) /
                                         other.Count;
                    if (activeUri != null && info.IncludeInProgress)
                        activeUri(totalPercent);

                    // Fires for every report while stopping, unlike activeUri just above, which
                    // needs the reporter to be included.
                    nextUri?.Invoke(totalPercent);
                }
                else
                {
                    // When not stopping, only the per-app detailed broadcast is sent and no close
                    // events are raised.
                    SendDetailedProgress();
                }
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, $"CloseProgressAsync: Got exception: {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Uses the same chaining pattern as StartProgress, but with its own lock and task, so
        /// close reports keep their own arrival order.
        /// </summary>
        public void CloseProgress(string appId, bool is64BitProcess, int percent)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.CloseProgress");
                severityTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                    $"Got close progress of {percent}% from \"{appId}\"");

                lock (closeProgressLock)
                {
                    if (closeProgressTask == null)
                        closeProgressTask = Task.Run(() =>
                            this.CloseProgressAsync(appId, percent));
                    else
                        closeProgressTask = closeProgressTask.ContinueWith(task => this.CloseProgressAsync(appId, percent),
                            TaskScheduler.Default);
                }
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "CloseProgress: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }


        /// <summary>
        /// Returns the stored close percentage, or 0 with a logged error for an unknown ID. Callers
        /// therefore cannot tell an unknown app from one at 0 percent.
        /// </summary>
        public int AttachEmulator(string idToken)
        {
            var info = FindAppInfo(idToken);
            if (info != null)
                return info.PercentClosed;

            severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                "GetCloseProgress: ASked about close progress for app with ID \"{0}\" which can't be found.", idToken);
            return 0;
        }

        /// <summary>
        /// Stores the endpoint the app reports. GetLocalEndpoints later collects these for
        /// discovery and for RequestLocalEndpoints replies.
        /// </summary>
        public void InformLocalInformationEndpoint(string appId, string localInformationEndpoint)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.InformLocalInformationEndpoint");
                severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                    "Application {0} informs local information endpoint \"{1}\"", appId, localInformationEndpoint);
                RegisterCallback(appId);
                GetOrAddAppInfo(appId).LocalInformationEndpoint = localInformationEndpoint;
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "InformLocalInformationEndpoint: Failed with: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Collects every non-blank endpoint reported by apps from a snapshot of the records. It
        /// then appends this sequencer's own endpoint last, when one is set.
        /// </summary>
        private List<string> GetLocalEndpoints()
        {
            var list = GetAppInfos().Where(x => !string.IsNullOrWhiteSpace(x.LocalInformationEndpoint)).Select(x => x.LocalInformationEndpoint).ToList();
            if (!string.IsNullOrWhiteSpace(localEndpoint))
                list.Add(localEndpoint);
            return list;
        }

        /// <summary>
        /// Ignored once stopping. The endpoint list is built now on the service thread and sent
        /// from a background task. That task looks up the caller's callback at send time. Nothing
        /// is sent when the list is empty, and failures only reach the log.
        /// </summary>
        public void RequestLocalEndpoints(string appId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestLocalEndpoints");
                if (!isStopping)
                {
                    RegisterCallback(appId);

                    var localEndpoints = GetLocalEndpoints();
                    if (localEndpoints.Any())
                        Task.Run(() =>
                        {
                            try
                            {
                                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestLocalEndpoints");
                                ISystemStartSequencerCallback callback;
                                    lock (callbacks) { callbacks.TryGetValue(appId, out callback); }
                                    if (callback != null)
                                        callback.InformLocalEndpoints(localEndpoints);
                                    else
                                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                            "RequestLocalEndpoints: failed to find app with App ID \"{0}\"", appId);
                            }
                            catch (Exception e)
                            {
                                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                    "RequestLocalEndpoints: Failed calling client: {0}", e);
                            }
                            finally
                            {
                                ThreadManager.ClearDebugName();
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "RequestLocalEndpoints: Failed with: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Answers the network database's delivery event with the current local endpoint list; the
        /// handler is attached in the constructor.
        /// </summary>
        private void OnDeliverLocalEndpoints(object sender, EventArgs e)
        {
            NetworkDatabase.Instance.InformLocalEndpoints(GetLocalEndpoints());
        }

        /// <summary>
        /// Replaces this sequencer's own endpoint, which GetLocalEndpoints appends to every list it
        /// builds.
        /// </summary>
        public void SaveActivator(string idToken)
        {
            localEndpoint = idToken;
        }

        /// <summary>
        /// Honoured only on a console or when PretendOnAConsole is set; otherwise it logs and
        /// returns. For a known app it sets GcDumpRequested and passes the ID to
        /// SolutionSite.DeleteOptions.JoinEditor. Unknown IDs are only logged.
        /// </summary>
        public virtual void RequestGcDump(string appId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestGcDump");

                if (!ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                        "RequestGcDump: GC dump request for app with ID \"{0}\" ignored as not on a console.", appId);
                    return;
                }

                var info = FindAppInfo(appId);
                if (info != null)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                        @"RequestGcDump: GC dump request for app with ID ""{0}"" received.", appId);
                    info.GcDumpRequested = true;
                    SolutionSite.DeleteOptions.JoinEditor(appId);
                }
                else
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        @"RequestGcDump: no application with ID ""{0}"" was found.", appId);
                }
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, @"RequestGcDump: Encountered exception: {0}",
                    ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Private wrapper through which RequestCompleteStackDumpTask asks each app for its stack.
        /// </summary>
        private void AskAppToDumpStack(string appId)
        {
            ListGroup(appId);
        }

        /// <summary>
        /// Returns at once; the dump requests are made by RequestCompleteStackDumpTask on a pool
        /// thread.
        /// </summary>
        public virtual void RequestCompleteStackDump()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestCompleteStackDump");
                Task.Run(() => RequestCompleteStackDumpTask());
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "RequestCompleteStackDump: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// isRemote is only logged. The exit event is raised from a pool thread with
        /// ShutdownAfterExit false.
        /// </summary>
        public void RequestExit(bool isRemote)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestExit");
                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "RequestExit: isRemote {0}", isRemote);
                Task.Run(() => RequestExitTask());
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "RequestExit: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Event data for captionCount; its flag cannot change after construction.
        /// </summary>
        public class StubLayout : EventArgs
        {
            private readonly bool shutdownAfterExit;

            public StubLayout(bool idToken)
            {
                this.shutdownAfterExit = idToken;
            }

            public bool ShutdownAfterExit => shutdownAfterExit;
        }

        /// <summary>
        /// Same as RequestExit, but the raised event carries ShutdownAfterExit true.
        /// </summary>
        public void RequestExitAndShutdown(bool isRemote)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestExitAndShutdown");
                severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                    "RequestExitAndShutdown: isRemote {0}", isRemote);
                Task.Run(() => RequestExitAndShutdownTask());
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "RequestExitAndShutdown: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Flags a known app with RestartRequested and passes its ID to
        /// SolutionSite.DeleteOptions.JoinEditor, the same call used for GC requests. The reason is
        /// only logged, and unknown IDs are only logged.
        /// </summary>
        public void RequestRestart(string appIdToRestart, string reason)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestRestart");
                var info = FindAppInfo(appIdToRestart);

                if (info != null)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                        @"RequestRestart: restart request for app with ID ""{0}"" Reason ""{1}"" received.",
                        appIdToRestart, reason);

                    info.RestartRequested = true;
                    SolutionSite.DeleteOptions.JoinEditor(appIdToRestart);
                }
                else
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        @"RequestRestart: no application with ID ""{0}"" was found.", appIdToRestart);
                }
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "RequestRestart: Encountered exception: {0}",
                    ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Forwards the address and slot to synergy on a pool thread so the WCF call returns at
        /// once. Without a synergy object it does nothing.
        /// </summary>
        public void AddConnectedRemoteClient(string ipAddress, int slot)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.AddConnectedRemoteClient");
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.AddConnectedRemoteClient");
                        synergy?.AddRemoteClientIpAddressAndSlot(ipAddress, slot);
                    }
                    catch (Exception e)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"AddConnectedRemoteClient: Encountered exception {e}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "AddConnectedClient: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Counterpart of AddConnectedRemoteClient; it removes the address through synergy on a
        /// pool thread.
        /// </summary>
        public void RemoveConnectedRemoteClient(string ipAddress)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RemoveConnectedRemoteClient");
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.RemoveConnectedRemoteClient");
                        synergy?.RemoveRemoteClientIpAddress(ipAddress);
                    }
                    catch (Exception e)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"RemoveConnectedRemoteClient: Encountered exception {e}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "RemoveConnectedClient: Encountered exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Registers the caller, then hands the target, argument and action to
        /// SolutionSite.DeleteOptions.DisableBitmap on a pool thread. Errors there are logged, not
        /// returned to the caller.
        /// </summary>
        public void ModifyAppCommandLineArg(string callingAppId, string targetedAppId, string commandLineArg, CommandLineArgAction commandLineArgAction)
        {
            try
            {
                severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                    "ModifyAppCommandLineArg: Request app '" + targetedAppId + "' take the action '" + commandLineArgAction + "' on its command line arg '" + commandLineArg + "'");
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.ModifyAppCommandLineArg");
                RegisterCallback(callingAppId);
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.ModifyAppCommandLineArg");
                        SolutionSite.DeleteOptions.DisableBitmap(targetedAppId, commandLineArg, commandLineArgAction);
                    }
                    catch (Exception ex)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"{nameof(ModifyAppCommandLineArg)}: Background thread failed because {ex}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"{nameof(ModifyAppCommandLineArg)}: Failed because {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Only the caller is registered here, but the callback looked up and called is the
        /// target's. Call failures and unknown targets are logged at Information level.
        /// </summary>
        public void ResetWindowAttributes(string callingAppId, string targetedAppId)
        {
            try
            {
                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "ResetWindowAttributes: " + callingAppId + " requests that app " + targetedAppId + " reset it's window attributes.");
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.ResetWindowAttributes");
                RegisterCallback(callingAppId);
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.ResetWindowAttributes");
                        ISystemStartSequencerCallback targetedCallback;
                        lock (callbacks)
                        {
                            callbacks.TryGetValue(targetedAppId, out targetedCallback); 
                        }

                        if (targetedCallback != null)
                        {
                            try
                            {
                                targetedCallback.ResetWindowAttributes();
                            }
                            catch (Exception ex)
                            {
                                severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                                $"{nameof(ResetWindowAttributes)}: Failed to call {nameof(ISystemStartSequencerCallback.ResetWindowAttributes)} because {ex}");
                            }
                        }
                        else
                        {
                            severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                                $"{nameof(ResetWindowAttributes)}: Failed to find app with App ID {targetedAppId} ");
                        }
                    }
                    catch (Exception ex)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"{nameof(ResetWindowAttributes)}: Background thread failed because {ex}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"{nameof(ResetWindowAttributes)}: Failed because {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Client-side counterpart to ListGroup: it sets or clears StackDumping, and clearing it
        /// ends a BatchBuildDeployment wait. The update runs on a pool thread, so it may land just
        /// after this call returns. Unknown IDs are ignored without logging.
        /// </summary>
        public void InformStackDumping(string callingAppId, bool dumping)
        {
            try
            {
                severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                $"{nameof(InformStackDumping)}: App{callingAppId} indicates dumping {dumping}.");
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.InformStackDumping");
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.InformStackDumping");
                        var info = FindAppInfo(callingAppId);
                        if (info != null)
                            info.StackDumping = dumping;
                    }
                    catch (Exception ex)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"{nameof(InformStackDumping)}: Background thread failed because {ex}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"{nameof(InformStackDumping)}: Failed because {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Registers the caller and passes the target ID and launch arguments to
        /// SolutionSite.DeleteOptions.ToggleDevice on a pool thread.
        /// </summary>
        public void StartApp(string callingAppId, string appIdToStart, List<CommandLineArgAndActionPair> launchArgs)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.StartApp");
                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "StartApp: " + callingAppId + " requests that app " + appIdToStart + " starts.");
                ThreadManager.Add(null);
                RegisterCallback(callingAppId);
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.StartApp");
                        SolutionSite.DeleteOptions.ToggleDevice(appIdToStart, launchArgs);
                    }
                    catch (Exception ex)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"{nameof(StartApp)}: Background thread failed because {ex}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"{nameof(StartApp)}: Failed because {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Registers the caller and passes the target ID to SolutionSite.DeleteOptions.ReplaceForm
        /// on a pool thread; this is not the ReplaceForm method of this class.
        /// </summary>
        public void StopApp(string callingAppId, string appIdToStop)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.StopApp");
                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "StopApp: " + callingAppId + " requests that " + appIdToStop + " stops.");
                ThreadManager.Add(null);
                RegisterCallback(callingAppId);
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.StopApp");
                        SolutionSite.DeleteOptions.ReplaceForm(appIdToStop);
                    }
                    catch (Exception ex)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"{nameof(StopApp)}: Background thread failed because {ex}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"{nameof(StopApp)}: Failed because {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Registers the caller, then on a pool thread looks up the target's callback and calls
        /// BringToFront. Failures and unknown IDs are logged.
        /// </summary>
        public void BringAppToFront(string callingAppId, string appIdToBringToFront)
        {
            try
            {
                severityTraceSource.TraceEvent(TraceEventType.Information, 0, "BringAppToFront: " + callingAppId + " requests that " + appIdToBringToFront + " is brought to front.");
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.BringAppToFront");
                RegisterCallback(callingAppId);
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.BringAppToFront");
                        ISystemStartSequencerCallback callback;
                        lock (callbacks)
                        {
                            callbacks.TryGetValue(appIdToBringToFront, out callback); 
                        }

                        if (callback != null)
                        {
                            try
                            {
                                callback.BringToFront();
                            }
                            catch (Exception ex)
                            {
                                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                    $"BringAppToFront: failed to call BeginClose because {ex}");
                            }
                        }
                        else
                        {
                            severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                                "BringAppToFront: failed to find app with App ID \"{0}\"", appIdToBringToFront);
                        }
                    }
                    catch (Exception ex)
                    {
                        severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                            $"{nameof(BringAppToFront)}Task: Failed because {ex}");
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"{nameof(BringAppToFront)}: Failed because {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Returns the app's record as a ToolbarTable, creating it when the ID is new, so the
        /// caller holds the same object this class updates.
        /// </summary>
        public ToolbarTable InsertAspect(string idToken)
        {
            return GetOrAddAppInfo(idToken);
        }

        /// <summary>
        /// Copies the records under the lock and returns the copy, so callers can iterate without
        /// the lock. The record objects themselves are still shared.
        /// </summary>
        private List<MethodInfo> GetAppInfos()
        {
            var list = new List<MethodInfo>();
            lock (appInfos)
            {
                list.AddRange(appInfos.Values);
            }

            return list;
        }

        public void JoinEditor()
        {
            // Calls BatchBuildDeployment on each record in a snapshot. That is the record's own
            // method, not this class's waiting method.
            foreach (var p in GetAppInfos()) p.BatchBuildDeployment();
        }

        public void ToggleDevice()
        {
            // Calls ExitPane on each record in a snapshot of the app records.
            foreach (var p in GetAppInfos()) p.ExitPane();
        }

        /// <summary>
        /// Asks the app to close through its callback, then always drops its registration via
        /// PublishDisk, even when the call failed or no callback was found.
        /// </summary>
        public void DisableBitmap(string idToken)
        {
            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(idToken, out callback);
            }

            if (callback != null)
                try
                {
                    callback.Close();
                }
                catch (Exception e)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        $"NotifyClose: failed to call Close because {e}");
                }
            else
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "NotifyClose: failed to find app with App ID {0}", idToken);

            PublishDisk(idToken);
        }

        /// <summary>
        /// Sends BeginClose but leaves the registration in place, so later broadcasts still reach
        /// the app.
        /// </summary>
        public void ReplaceForm(string idToken)
        {
            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(idToken, out callback);
            }

            if (callback != null)
                try
                {
                    callback.BeginClose();
                }
                catch (Exception e)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        $"NotifyBeginClose: failed to call BeginClose because {e}");
                }
            else
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "NotifyBeginClose: failed to find app with App ID \"{0}\"", idToken);
        }

        /// <summary>
        /// Backs the Reply console command by sending the app its own ID through its callback;
        /// failures and unknown IDs are logged.
        /// </summary>
        private void SendReply(string appId)
        {
            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(appId, out callback);
            }

            if (callback != null)
                try
                {
                    callback.Reply(appId);
                }
                catch (Exception e)
                {
                    severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                        $"SendReply: failed to call BeginClose because {e}");
                }
            else
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    "SendReply: failed to find app with App ID \"" + appId + "\"");
        }

        /// <summary>
        /// Adds a SystemStartSequencer level under the interpreter's StartSequencer level, which is
        /// created if missing, with four commands. Dump and Reply require an appid argument.
        /// </summary>
        private void RegisterCommands()
        {
            var parentLevel = Singleton<Interp>.Instance.FindOrAddLevel("StartSequencer");

            var level = new CmdLevel("SystemStartSequencer", "System Start Sequencer Commands");
            parentLevel.AddCmd(level);

            level.AddCmd(new Cmd("Callbacks", "List all the App IDs we have callbacks for",
                ListCallbacksCommand));

            level.AddCmd(new Cmd("Metrics", "List the metrics for each App ID",
                MetricsCommand));

            level.AddCmd(new Cmd("Dump", "<appId> Ask app to dump its stack to its log file", DumpCommand,
                new MandatoryArgument("appid", "Application ID")));

            level.AddCmd(new Cmd("Reply", "<appId> Send a test reply to the client", ReplyCommand,
                new MandatoryArgument("appid", "Application ID")));
        }

        /// <summary>
        /// Reads the appid argument and sends that app a test reply through SendReply.
        /// </summary>
        private void ReplyCommand(UserArgumentValues args)
        {
            string appId;
            args.GetValueForArgument("appid", out appId);
            SendReply(appId);
        }

        /// <summary>
        /// Prints while holding the callbacks lock, so the list cannot change partway through.
        /// </summary>
        private void ListCallbacksCommand()
        {
            Console.WriteLine("Callbacks available for the following App ID's:");
            lock (callbacks)
            {
                foreach (var p in callbacks) Console.WriteLine("  App ID {0}", p.Key);
            }
        }

        /// <summary>
        /// Calls FindContext with a two-space string on each record in a snapshot, writing a blank
        /// line after each app.
        /// </summary>
        private void MetricsCommand()
        {
            foreach (var p in GetAppInfos())
            {
                p.FindContext("  ");
                Console.WriteLine();
            }
        }

        /// <summary>
        /// Takes the same path as a client-requested dump, including setting StackDumping on the
        /// app's record.
        /// </summary>
        private void DumpCommand(UserArgumentValues args)
        {
            string appId;
            args.GetValueForArgument("appid", out appId);
            ListGroup(appId);
        }

        /// <summary>
        /// Pool-thread body queued by RebuildConnection. It names the thread and logs anything
        /// SendDetailedProgress lets escape.
        /// </summary>
        private void SendDetailedProgressAfterAppClosed()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("AppClosed - SendDetailedProgress");
                SendDetailedProgress();
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"AppClosed: Got exception {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Holds the appInfos lock while asking each included app to dump. ListGroup's FindAppInfo
        /// takes the same lock again, which works because Monitor locks are reentrant on the owning
        /// thread. Afterwards it asks other sequencers through synergy, if one is set.
        /// </summary>
        private void RequestCompleteStackDumpTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestCompleteStackDump");
                lock (appInfos)
                {
                    foreach (var p in appInfos.Values)
                    {
                        if (p.IncludeInProgress)
                            AskAppToDumpStack(p.Id);
                    }
                }

                synergy?.RequestStackDumpOfOtherSystemStartSequencers();
            }
            catch (Exception ex)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0,
                    $"RequestCompleteStackDump: Background thread encountered an exception {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Raises the exit event without shutdown; exceptions from handlers are logged here instead
        /// of escaping the pool thread.
        /// </summary>
        private void RequestExitTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestExit");
                RaiseExitRequested(false);
            }
            catch (Exception e)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "RequestExit: exception: {0}", e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Raises the exit event with shutdown requested; handler exceptions are logged here.
        /// </summary>
        private void RequestExitAndShutdownTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestExitAndShutdown");
                RaiseExitRequested(true);
            }
            catch (Exception e)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "RequestExitAndShutdown: exception: {0}",
                    e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Handler type of nextUri; receives the averaged close percentage computed in
        /// CloseProgressAsync.
        /// </summary>
        public delegate void DatabaseLoader(int closePercent);
    }
}
