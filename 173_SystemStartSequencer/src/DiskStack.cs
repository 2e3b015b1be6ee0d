/*
 * Keeps a shared record of each started application and the callback channel it last called in on,
 * and relays start and close progress, diagnostic requests and control requests between those
 * apps, the StartSequencer.SearchQueue object and local listeners. One instance serves every
 * client and WCF runs one call on it at a time, so incoming calls record the caller's callback and
 * hand slower work to Task.Run. Start and close progress reports are each chained onto a single
 * task, so each kind is handled in arrival order. The apps and callbacks dictionaries are shared
 * with those tasks and guarded by their own locks. Once SearchAssembly sets stopping, start
 * reports are dropped and close reports feed the close events instead of client progress.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.SystemStartSequencerSynergyLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

#endregion

namespace SystemStartSequencer
{
    /// <summary>
    /// One object serves all clients, so every field here is shared across sessions. WCF dispatches
    /// one call at a time to it, but the Task.Run work started by those calls still runs alongside
    /// later calls, which is why apps and callbacks are locked. With UseSynchronizationContext
    /// false, calls are not sent back to the host's synchronization context.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public abstract class DiskStack : ISystemStartSequencer
    {
        /// <summary>
        /// Public constant equal to 30000 (30 times 1000).
        /// </summary>
        public const int optionsDisposed = 30*1000;
        /// <summary>
        /// Shared by every instance. At the Information level, the Verbose event that CloseProgress
        /// writes is filtered out.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SystemStartSequencer", SourceLevels.Information);
        /// <summary>
        /// Per app id, the live ApplicationState that progress and request methods update.
        /// GetOrAddApp adds entries and nothing in this class removes them. Always access it under
        /// lock (apps), or through GetApps for a snapshot.
        /// </summary>
        private readonly Dictionary<string, ApplicationState> apps = new Dictionary<string, ApplicationState>();
        /// <summary>
        /// Per app id, the duplex channel from that app's most recent call that went through
        /// StoreCallback. A newer call replaces it, and only DetachActivity removes it. Every
        /// lookup and every loop takes lock (callbacks).
        /// </summary>
        private readonly Dictionary<string, ISystemStartSequencerCallback> callbacks = new Dictionary<string, ISystemStartSequencerCallback>();
        /// <summary>
        /// Guards only the swap of startProgressTask, so two concurrent StartProgress calls can't
        /// both chain onto the same tail and run out of order.
        /// </summary>
        private readonly object startProgressLock = new object();
        /// <summary>
        /// Guards the swap of closeProgressTask in the same way for CloseProgress.
        /// </summary>
        private readonly object closeProgressLock = new object();
        /// <summary>
        /// Set once by SearchAssembly and never cleared here. It is read without a lock by service
        /// calls and background tasks.
        /// </summary>
        private bool stopping;
        /// <summary>
        /// This sequencer's own endpoint. GetLocalEndpoints appends it after the apps' endpoints,
        /// and BuildClient replaces it.
        /// </summary>
        private string localEndpoint;
        /// <summary>
        /// Static, so the most recently constructed instance's synergy is used by every instance.
        /// Callers use ?. so that a null value turns remote-client and cross-sequencer stack-dump
        /// requests into no-ops.
        /// </summary>
        private static SystemStartSequencerSynergy synergy;
        /// <summary>
        /// Tail of the chain of start-progress tasks. Each new report is continued from it and then
        /// replaces it.
        /// </summary>
        private Task startProgressTask;
        /// <summary>
        /// Tail of the chain of close-progress tasks, handled the same way as startProgressTask.
        /// </summary>
        private Task closeProgressTask;

        /// <summary>
        /// Stores the endpoint and the shared synergy first, then attaches the endpoint-delivery
        /// handler before discovery starts, so a delivery request raised as discovery begins finds
        /// the handler. Console commands are registered last.
        /// </summary>
        protected DiskStack(SystemStartSequencerSynergy synergy, string localEndpoint)
        {
            this.localEndpoint = localEndpoint;
            DiskStack.synergy = synergy;
            NetworkDatabase.Instance.DeliverLocalEndpoints += OnDeliverLocalEndpoints;
            NetworkDatabase.Instance.StartLocalDiscovery();
            RegisterCommands();
        }

        /// <summary>
        /// Raised from ClearDevice with the mean start percent of included apps, and only when the
        /// reporting app is itself included.
        /// </summary>
        public event SymbolList version;
        /// <summary>
        /// Raised while stopping with the mean close percent of included apps, and only when the
        /// reporting app is included.
        /// </summary>
        public event SymbolList firstCancel;
        /// <summary>
        /// Raised while stopping with the mean close percent on every close report, whether or not
        /// the reporting app is included.
        /// </summary>
        public event IconSet pathCollection;
        /// <summary>
        /// Raised from a background task by RequestExit (ShutdownAfterExit false) and
        /// RequestExitAndShutdown (true).
        /// </summary>
        public event EventHandler<RequestExitEventArgs> sessionDisposed;

        /// <summary>
        /// Invoking through ?. means an exit request with no subscriber does nothing.
        /// </summary>
        private void RaiseExitRequested(bool shutdownAfterExit)
        {
            sessionDisposed?.Invoke(this, new RequestExitEventArgs(shutdownAfterExit));
        }

        /// <summary>
        /// Switches to shutdown mode. After this, StartProgressAsync drops reports,
        /// SendDetailedProgress sends nothing, RequestLocalEndpoints is ignored, and
        /// CloseProgressAsync raises the close events instead.
        /// </summary>
        public void SearchAssembly()
        {
            stopping = true;
        }

        /// <summary>
        /// Asks an app to write its stack trace to its log through its callback. StackDumping is
        /// set before the call so that DisposeOptions can wait on it. It is cleared again only if
        /// the call throws. After a successful call it stays set until InformStackDumping reports
        /// otherwise. With no stored callback the flag is left untouched and the failure is only
        /// logged.
        /// </summary>
        public void HideTemplate(string appId)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "AskAppToDumpStack: App '{0}' Dumping Stack info.", appId);

            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(appId, out callback);
            }

            var app = FindApp(appId);
            if (callback != null)
            {
                try
                {
                    if (app != null)
                    {
                        app.StackDumping = true;
                    }
                    callback.PrintStacktraceToLogfile();
                }
                catch (Exception exception)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, string.Format("AskAppToDumpStack: failed to call PrintStacktraceToLogfile because {0}", exception));
                    if (app != null)
                    {
                        app.StackDumping = false;
                    }
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "AskAppToDumpStack: failed to find app with App ID {0}", appId);
            }
        }

        /// <summary>
        /// Blocks the caller, polling every 100 ms, until the app clears StackDumping or timeout
        /// milliseconds pass. With timeout 30000 that is at most about 300 polls. The elapsed time
        /// uses int subtraction of TickCount values, which still gives the right difference when
        /// TickCount wraps to negative. An unknown app id returns at once.
        /// </summary>
        public void DisposeOptions(string appId, int timeout)
        {
            var app = FindApp(appId);
            if (app != null)
            {
                int startTime = Environment.TickCount;
                while (app.StackDumping && Environment.TickCount - startTime < timeout)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Asks the app to force a garbage collection through its callback. A missing callback or a
        /// failing call is only logged.
        /// </summary>
        public void HideTextFile(string appId)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "AskAppToGarbageCollect: App '{0}' Performing Garbage Collect.", appId);

            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(appId, out callback);
            }

            if (callback != null)
            {
                try
                {
                    callback.ForceGarbageCollection();
                }
                catch (Exception exception)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, string.Format("AskAppToGarbageCollect: failed to call ForceGarbageCollection because {0}", exception));
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "AskAppToGarbageCollect: failed to find app with App ID {0}", appId);
            }
        }

        /// <summary>
        /// The lookup and the insert happen under one lock, so two callers racing on a new id get
        /// the same ApplicationState. The object is returned and then changed outside the lock.
        /// </summary>
        private ApplicationState GetOrAddApp(string appId)
        {
            ApplicationState app;
            lock (apps)
            {
                if (!apps.TryGetValue(appId, out app))
                {
                    app = new ApplicationState(appId);
                    apps.Add(appId, app);
                }
            }
            return app;
        }

        /// <summary>
        /// Returns null for an id that no call has registered yet. Unlike GetOrAddApp, it never
        /// creates an entry.
        /// </summary>
        private ApplicationState FindApp(string appId)
        {
            ApplicationState app;
            lock (apps)
            {
                apps.TryGetValue(appId, out app);
            }
            return app;
        }

        /// <summary>
        /// Captures the duplex channel of the WCF call currently running. When there is no current
        /// operation context, or no channel, nothing is stored and any existing entry stays. An
        /// existing entry is overwritten so the newest channel wins, for example after an app
        /// reconnects.
        /// </summary>
        private void StoreCallback(string appId)
        {
            lock (callbacks)
            {
                if (OperationContext.Current != null)
                {
                    var callback = OperationContext.Current.GetCallbackChannel<ISystemStartSequencerCallback>();
                    if (callback != null)
                    {
                        if (callbacks.ContainsKey(appId))
                        {
                            callbacks[appId] = callback;
                        }
                        else
                        {
                            callbacks.Add(appId, callback);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removing an id that has no entry does nothing.
        /// </summary>
        private void RemoveCallback(string appId)
        {
            lock (callbacks)
            {
                callbacks.Remove(appId);
            }
        }

        /// <summary>
        /// Records the caller's callback, creates its state if needed, and sets bitness from the
        /// flag before calling the state's SearchAssembly. Exceptions are logged and never reach
        /// the client.
        /// </summary>
        public void Ping(string appId, bool is64BitProcess)
        {
            try
            {
                ThreadManager.Add();
                StoreCallback(appId);
                var app = GetOrAddApp(appId);
                app.ProcessBitness = is64BitProcess ? ProcessBitness.X64 : ProcessBitness.X86;
                app.SearchAssembly();
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Ping: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Same as Ping but leaves bitness unchanged and calls the state's HideTemplate instead.
        /// </summary>
        public void PingGui(string appId)
        {
            try
            {
                ThreadManager.Add();
                StoreCallback(appId);
                var app = GetOrAddApp(appId);
                app.HideTemplate();
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "PingGui: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Runs as one link of the start-progress chain. The app entry is created even while
        /// stopping, so a late reporter still appears in later lists, but its percent is not
        /// recorded. The flag maps to X64 or X86 only, so ClearDevice always overwrites the stored
        /// bitness from here.
        /// </summary>
        private void StartProgressAsync(string appId, bool is64BitProcess, int percent)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.StartProgressAsync");
                GetOrAddApp(appId);
                if (stopping)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "StartProgress: Received start progress of {0}% from {1} whilst stopping!", percent, appId);
                    return;
                }
                ClearDevice(appId, is64BitProcess ? ProcessBitness.X64 : ProcessBitness.X86, percent);
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("StartProgressAsync: Encountered exception {0}", exception));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Each report is continued from the previous one on the default scheduler. ContinueWith
        /// without options runs whatever the previous task's outcome was, and StartProgressAsync
        /// catches its own exceptions, so one failure doesn't stop later reports. Reports are
        /// processed one at a time in the order they took the lock.
        /// </summary>
        public void StartProgress(string appId, bool is64BitProcess, int percent)
        {
            try
            {
                ThreadManager.Add();
                StoreCallback(appId);

                lock (startProgressLock)
                {
                    if (startProgressTask == null)
                    {
                        startProgressTask = Task.Run(() => StartProgressAsync(appId, is64BitProcess, percent));
                    }
                    else
                    {
                        startProgressTask = startProgressTask.ContinueWith((previous) => StartProgressAsync(appId, is64BitProcess, percent), TaskScheduler.Default);
                    }
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "StartProgress: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Marks the app faulted and logs the error text. A null ex throws at Contains and is
        /// logged by the outer catch after Faulted is already set.
        /// </summary>
        public void FlagError(string appId, string ex)
        {
            try
            {
                ThreadManager.Add();
                GetOrAddApp(appId).Faulted = true;
                StoreCallback(appId);
                trace.TraceEvent(TraceEventType.Error, 0, "Critical Error in application {0}: {1}", appId, ex);
                // An out-of-memory report makes a background task ask every other known app to
                // collect garbage. The reporting app is skipped.
                if (ex.Contains("System.OutOfMemoryException"))
                {
                    Task.Run(() =>
                    {
                        try
                        {
                            ThreadManager.AddAndSetDebugName("FlagError.GC2");
                            var allApps = GetApps();
                            if (allApps != null)
                            {
                                foreach (var app in allApps)
                                {
                                    if (app.Id != appId)
                                    {
                                        trace.TraceEvent(TraceEventType.Information, 0, "FlagError: send garbage collection request for app with ID \"{0}\"", app.Id);
                                        // The flag is set before the id is handed to
                                        // SearchQueue.BuildClient, the same pattern that
                                        // RequestGcDump and RequestRestart use.
                                        app.GarbageCollectionRequested = true;
                                        StartSequencer.SearchQueue.BuildClient(app.Id);
                                    }
                                }
                            }
                            else
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "FlagError: no applications found.");
                            }
                        }
                        catch (Exception exception)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "Failed to ask apps to perform GC2 because {0}", exception);
                        }
                        finally
                        {
                            ThreadManager.ClearDebugName();
                        }
                    });
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "FlagError: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Records the app's start percent, then updates every client with the overall figure. The
        /// total is the integer mean of PercentStarted over apps with IncludeInProgress. For
        /// example, 100, 50 and 0 give 150/3 = 50, and 100 and 33 give 133/2 = 66, with the
        /// fraction dropped.
        /// </summary>
        internal void ClearDevice(string appId, ProcessBitness bitness, int percent)
        {
            var app = GetOrAddApp(appId);
            app.PercentStarted = percent;

            trace.TraceEvent(TraceEventType.Information, 0, "Application {0} reports {1}% started{2}", appId, percent, app.IncludeInProgress ? "" : " (but is excluded from progress)");
            // AnyCpu leaves the stored bitness as it is, so a caller can report a percent without
            // overwriting known bitness.
            if (bitness != ProcessBitness.AnyCpu)
            {
                app.ProcessBitness = bitness;
            }

            var includedApps = GetApps().Where((included) => included.IncludeInProgress).ToList();
            int totalPercent = includedApps.Sum((included) => included.PercentStarted)/includedApps.Count;
            if (version != null && app.IncludeInProgress)
            {
                version(totalPercent);
            }

            // Clients get the total and the per-app breakdown even when this app is excluded. Only
            // the version event is held back for excluded apps.
            SendTotalStartupProgress(totalPercent);
            SendDetailedProgress();
        }

        /// <summary>
        /// Sends the total to every stored callback under the lock. A callback that throws is
        /// logged and the rest are still called. Other callback lookups wait until every remote
        /// call here returns.
        /// </summary>
        private void SendTotalStartupProgress(int percent)
        {
            lock (callbacks)
            {
                foreach (var entry in callbacks)
                {
                    try
                    {
                        entry.Value.TotalStartupProgress(percent);
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("SendTotalStartupProgress: failed to call TotalStartupProgress for callback ID {0} because {1}", entry.Key, exception));
                    }
                }
            }
        }

        /// <summary>
        /// Has an event-handler signature and pushes the refresh onto a background task, so the
        /// raiser is not held up by callback calls.
        /// </summary>
        public void RegisterPackage(object sender, EventArgs e)
        {
            Task.Run(() => AppClosed());
        }

        /// <summary>
        /// Builds a per-app status snapshot under the apps lock and sends that one dictionary to
        /// every callback. It sends nothing once stopping is set. Exceptions are logged.
        /// </summary>
        private void SendDetailedProgress()
        {
            if (stopping)
            {
                return;
            }

            try
            {
                Dictionary<string, Progress> progress;
                lock (apps)
                {
                    progress = new Dictionary<string, Progress>(apps.Count);
                    foreach (var entry in apps)
                    {
                        // If SearchQueue.NavigateDeployment(id) is true, the status is Complete at
                        // exactly 100 percent started and Starting otherwise. If it is false, the
                        // status is Stopping when SearchQueue.CheckFile(id) is true and PreQuit
                        // otherwise.
                        var status = StartSequencer.SearchQueue.NavigateDeployment(entry.Value.Id) ? entry.Value.PercentStarted == 100 ? ProgressStatus.Complete : ProgressStatus.Starting : StartSequencer.SearchQueue.CheckFile(entry.Value.Id) ? ProgressStatus.Stopping : ProgressStatus.PreQuit;
                        // Starting and Complete carry PercentStarted, and the other statuses carry
                        // PercentClosed. For example, a false NavigateDeployment, a true CheckFile
                        // and PercentClosed 70 give Stopping with 70.
                        var appProgress = new Progress(status, status == ProgressStatus.Starting || status == ProgressStatus.Complete ? entry.Value.PercentStarted : entry.Value.PercentClosed);
                        progress.Add(entry.Key, appProgress);
                    }
                }

                lock (callbacks)
                {
                    foreach (var entry in callbacks)
                    {
                        try
                        {
                            entry.Value.DetailedProgress(new DetailedProgressEventArgs(progress));
                        }
                        catch (Exception exception)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, string.Format("SendDetailedProgress: failed to call DetailedProgress for callback ID {0} because {1}", entry.Key, exception));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("SendDetailedProgress: Encountered exception {0}", exception));
            }
        }

        /// <summary>
        /// Runs as one link of the close-progress chain. PercentClosed only rises. An equal value
        /// is accepted and a lower one is logged and ignored, so 60 then 40 leaves 60.
        /// </summary>
        private void CloseProgressAsync(string appId, int percent)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.CloseProgressAsync");
                trace.TraceEvent(TraceEventType.Information, 0, "Application {0} reports {1}% closed", appId, percent);
                StoreCallback(appId);
                var app = GetOrAddApp(appId);
                if (percent >= app.PercentClosed)
                {
                    app.PercentClosed = percent;
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "Application {0} sent progress which was less than before.", appId);
                }

                // While stopping, the mean close percent of included apps (an integer mean, as in
                // ClearDevice) drives the close events. Before stopping, the report only refreshes
                // the clients' detailed progress.
                if (stopping)
                {
                    var includedApps = GetApps().Where((included) => included.IncludeInProgress).ToList();
                    int totalPercent = includedApps.Sum((included) => included.PercentClosed)/includedApps.Count;
                    if (firstCancel != null && app.IncludeInProgress)
                    {
                        firstCancel(totalPercent);
                    }

                    pathCollection?.Invoke(totalPercent);
                }
                else
                {
                    SendDetailedProgress();
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("CloseProgressAsync: Got exception: {0}", exception));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Chains CloseProgressAsync the same way StartProgress does, so close reports are applied
        /// in the order they arrive. The bitness flag is only in the signature and is not used.
        /// </summary>
        public void CloseProgress(string appId, bool is64BitProcess, int percent)
        {
            try
            {
                ThreadManager.Add();
                trace.TraceEvent(TraceEventType.Verbose, 0, $"Got close progress of {percent}% from \"{appId}\"");

                lock (closeProgressLock)
                {
                    if (closeProgressTask == null)
                    {
                        closeProgressTask = Task.Run(() => CloseProgressAsync(appId, percent));
                    }
                    else
                    {
                        closeProgressTask = closeProgressTask.ContinueWith(previous => CloseProgressAsync(appId, percent), TaskScheduler.Default);
                    }
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "CloseProgress: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Returns 0 for an unknown id, which looks the same as a known app that has not started
        /// closing. The log line is the only difference.
        /// </summary>
        public int OpenMemory(string appId)
        {
            var app = FindApp(appId);
            if (app != null)
            {
                return app.PercentClosed;
            }
            trace.TraceEvent(TraceEventType.Error, 0, "GetCloseProgress: ASked about close progress for app with ID \"{0}\" which can't be found.", appId);
            return 0;
        }

        /// <summary>
        /// The endpoint stored here is what GetLocalEndpoints later collects for
        /// RequestLocalEndpoints and NetworkDatabase.
        /// </summary>
        public void InformLocalInformationEndpoint(string appId, string localInformationEndpoint)
        {
            try
            {
                ThreadManager.Add();
                trace.TraceEvent(TraceEventType.Information, 0, "Application {0} informs local information endpoint \"{1}\"", appId, localInformationEndpoint);
                StoreCallback(appId);
                GetOrAddApp(appId).LocalInformationEndpoint = localInformationEndpoint;
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "InformLocalInformationEndpoint: Failed with: {0}", exception);
            }
        }

        /// <summary>
        /// Collects the apps' endpoints from a snapshot, skipping null, empty or whitespace ones,
        /// then appends this sequencer's own endpoint if it has one. Duplicates are kept and the
        /// order follows the snapshot. A new list is built on every call.
        /// </summary>
        private List<string> GetLocalEndpoints()
        {
            List<string> endpoints = GetApps().Where(app => !string.IsNullOrWhiteSpace(app.LocalInformationEndpoint)).Select(app => app.LocalInformationEndpoint).ToList();
            if (!string.IsNullOrWhiteSpace(localEndpoint))
            {
                endpoints.Add(localEndpoint);
            }

            return endpoints;
        }

        /// <summary>
        /// Ignored while stopping. The list is built on the service thread, but the reply goes out
        /// on a background task that looks up the callback at send time, so a channel replaced
        /// meanwhile gets it. An empty list produces no reply.
        /// </summary>
        public void RequestLocalEndpoints(string appId)
        {
            try
            {
                ThreadManager.Add();
                if (!stopping)
                {
                    StoreCallback(appId);
                    var endpoints = GetLocalEndpoints();
                    if (endpoints.Any())
                    {
                        Task.Run(() =>
                        {
                            try
                            {
                                ThreadManager.AddAndSetDebugName("RequestLocalEndpoints");
                                ISystemStartSequencerCallback callback;
                                lock (callbacks)
                                {
                                    callbacks.TryGetValue(appId, out callback);
                                }

                                if (callback != null)
                                {
                                    callback.InformLocalEndpoints(endpoints);
                                }
                                else
                                {
                                    trace.TraceEvent(TraceEventType.Error, 0, "RequestLocalEndpoints: failed to find app with App ID \"{0}\"", appId);
                                }
                            }
                            catch (Exception exception)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "RequestLocalEndpoints: Failed calling client: {0}", exception);
                            }
                            finally
                            {
                                ThreadManager.ClearDebugName();
                            }
                        });
                    }
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestLocalEndpoints: Failed with: {0}", exception);
            }
        }

        /// <summary>
        /// Handles the NetworkDatabase request attached in the constructor by giving it the current
        /// endpoint list.
        /// </summary>
        private void OnDeliverLocalEndpoints(object sender, EventArgs e)
        {
            NetworkDatabase.Instance.InformLocalEndpoints(GetLocalEndpoints());
        }

        /// <summary>
        /// Replaces this sequencer's own endpoint for every later endpoint list. No lock is taken.
        /// </summary>
        public void BuildClient(string endpoint)
        {
            localEndpoint = endpoint;
        }

        /// <summary>
        /// Honoured only on a console, or when ProcessUtil.PretendOnAConsole is set. Otherwise the
        /// request is logged and dropped. For a known app it sets GcDumpRequested and passes the id
        /// to SearchQueue.BuildClient.
        /// </summary>
        public virtual void RequestGcDump(string appId)
        {
            try
            {
                ThreadManager.Add();
                if (!ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "RequestGcDump: GC dump request for app with ID \"{0}\" ignored as not on a console.", appId);
                    return;
                }

                var app = FindApp(appId);
                if (app != null)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "RequestGcDump: GC dump request for app with ID \"{0}\" received.", appId);
                    app.GcDumpRequested = true;
                    StartSequencer.SearchQueue.BuildClient(appId);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "RequestGcDump: no application with ID \"{0}\" was found.", appId);
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestGcDump: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Thin wrapper so that RequestCompleteStackDumpTask uses the same path as a single
        /// stack-dump request.
        /// </summary>
        private void AskAppToDumpStack(string appId)
        {
            HideTemplate(appId);
        }

        /// <summary>
        /// Returns at once and lets RequestCompleteStackDumpTask do the work on a background task.
        /// </summary>
        public virtual void RequestCompleteStackDump()
        {
            try
            {
                ThreadManager.Add();
                Task.Run(() => RequestCompleteStackDumpTask());
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestCompleteStackDump: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// The event is raised on a background task so that the caller's WCF call returns first.
        /// isRemote is only logged.
        /// </summary>
        public void RequestExit(bool isRemote)
        {
            try
            {
                ThreadManager.Add();
                trace.TraceEvent(TraceEventType.Information, 0, "RequestExit: isRemote {0}", isRemote);
                Task.Run(() => RequestExitTask());
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestExit: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Same as RequestExit, but the event carries ShutdownAfterExit true.
        /// </summary>
        public void RequestExitAndShutdown(bool isRemote)
        {
            try
            {
                ThreadManager.Add();
                trace.TraceEvent(TraceEventType.Information, 0, "RequestExitAndShutdown: isRemote {0}", isRemote);
                Task.Run(() => RequestExitAndShutdownTask());
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestExitAndShutdown: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// For a known app, marks RestartRequested and passes the id to SearchQueue.BuildClient.
        /// Unknown ids are only logged.
        /// </summary>
        public void RequestRestart(string appIdToRestart, string reason)
        {
            try
            {
                ThreadManager.Add();
                var app = FindApp(appIdToRestart);
                if (app != null)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "RequestRestart: restart request for app with ID \"{0}\" Reason \"{1}\" received.", appIdToRestart, reason);
                    app.RestartRequested = true;
                    StartSequencer.SearchQueue.BuildClient(appIdToRestart);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "RequestRestart: no application with ID \"{0}\" was found.", appIdToRestart);
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestRestart: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Forwards the address and slot to synergy on a background task. With no synergy nothing
        /// happens.
        /// </summary>
        public void AddConnectedRemoteClient(string ipAddress, int slot)
        {
            try
            {
                ThreadManager.Add();
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.AddConnectedRemoteClient");
                        synergy?.AddRemoteClientIpAddressAndSlot(ipAddress, slot);
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("AddConnectedRemoteClient: Encountered exception {0}", exception));
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "AddConnectedClient: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Forwards the removal to synergy on a background task. With no synergy nothing happens.
        /// </summary>
        public void RemoveConnectedRemoteClient(string ipAddress)
        {
            try
            {
                ThreadManager.Add();
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.RemoveConnectedRemoteClient");
                        synergy?.RemoveRemoteClientIpAddress(ipAddress);
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("RemoveConnectedRemoteClient: Encountered exception {0}", exception));
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RemoveConnectedClient: Encountered exception: {0}", exception);
            }
        }

        /// <summary>
        /// Records the caller's callback, then passes the target id, argument and action to
        /// SearchQueue.UpdateMethod on a background task. Failures there are logged and not
        /// returned.
        /// </summary>
        public void ModifyAppCommandLineArg(string callingAppId, string targetedAppId, string commandLineArg, CommandLineArgAction commandLineArgAction)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "ModifyAppCommandLineArg: Request app '" + targetedAppId + "' take the action '" + commandLineArgAction.ToString() + "' on its command line arg '" + commandLineArg + "'");
                ThreadManager.Add();
                StoreCallback(callingAppId);
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("ModifyAppCommandLineArg");
                        StartSequencer.SearchQueue.UpdateMethod(targetedAppId, commandLineArg, commandLineArgAction);
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("{0}: Background thread failed because {1}", "ModifyAppCommandLineArg", exception));
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("{0}: Failed because {1}", "ModifyAppCommandLineArg", exception));
            }
        }

        /// <summary>
        /// The target's callback is looked up on the background task, not the caller's. A missing
        /// target or a failing call is logged at Information level.
        /// </summary>
        public void ResetWindowAttributes(string callingAppId, string targetedAppId)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "ResetWindowAttributes: " + callingAppId + " requests that app " + targetedAppId + " reset it's window attributes.");

                ThreadManager.Add();
                StoreCallback(callingAppId);

                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.ResetWindowAttributes");

                        ISystemStartSequencerCallback appCallback;
                        lock (callbacks)
                        {
                            callbacks.TryGetValue(targetedAppId, out appCallback);
                        }


                        if (appCallback != null)
                        {
                            try
                            {
                                appCallback.ResetWindowAttributes();
                            }
                            catch (Exception exception)
                            {
                                trace.TraceEvent(TraceEventType.Information, 0, $"{"ResetWindowAttributes"}: Failed to call {"ResetWindowAttributes"} because {exception}");
                            }
                        }
                        else
                        {
                            trace.TraceEvent(TraceEventType.Information, 0,
                                "ResetWindowAttributes: Failed to find app with App ID " + targetedAppId + " ");
                        }
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("{0}: Background thread failed because {1}", "ResetWindowAttributes", exception));
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("{0}: Failed because {1}", "ResetWindowAttributes", exception));
            }
        }

        /// <summary>
        /// Updates the StackDumping flag that DisposeOptions polls. The update happens on a
        /// background task, so it lands shortly after this call returns. An unknown app is ignored
        /// without a log line.
        /// </summary>
        public void InformStackDumping(string callingAppId, bool dumping)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, string.Format("InformStackDumping: App{0} indicates dumping {1}.", callingAppId, dumping));
                ThreadManager.Add();
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.InformStackDumping");
                        var app = FindApp(callingAppId);
                        if (app != null)
                        {
                            app.StackDumping = dumping;
                        }
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("InformStackDumping: Background thread failed because {0}", exception));
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("InformStackDumping: Failed because {0}", exception));
            }
        }

        /// <summary>
        /// Records the caller's callback and passes the target id and its launch arguments to
        /// SearchQueue.GenerateGroup on a background task.
        /// </summary>
        public void StartApp(string callingAppId, string appIdToStart, List<CommandLineArgAndActionPair> launchArgs)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "StartApp: " + callingAppId + " requests that app " + appIdToStart + " starts.");

                ThreadManager.Add();
                StoreCallback(callingAppId);

                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.StartApp");
                        StartSequencer.SearchQueue.GenerateGroup(appIdToStart, launchArgs);
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("StartApp: Background thread failed because {0}", exception));
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("StartApp: Failed because {0}", exception));
            }
        }

        /// <summary>
        /// Records the caller's callback and passes the target id to SearchQueue.OrderAction on a
        /// background task.
        /// </summary>
        public void StopApp(string callingAppId, string appIdToStop)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "StopApp: " + callingAppId + " requests that " + appIdToStop + " stops.");

                ThreadManager.Add();
                StoreCallback(callingAppId);

                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.StopApp");
                        StartSequencer.SearchQueue.OrderAction(appIdToStop);
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("StopApp: Background thread failed because {0}", exception));
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("StopApp: Failed because {0}", exception));
            }
        }

        /// <summary>
        /// Looks up the target's callback on a background task and asks it to come to the front. A
        /// missing target or a failing call is logged.
        /// </summary>
        public void BringAppToFront(string callingAppId, string appIdToBringToFront)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "BringAppToFront: " + callingAppId + " requests that " + appIdToBringToFront + " is brought to front.");

                ThreadManager.Add();
                StoreCallback(callingAppId);

                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SystemStartSequencer.BringAppToFront");

                        ISystemStartSequencerCallback appCallback;
                        lock (callbacks)
                        {
                            callbacks.TryGetValue(appIdToBringToFront, out appCallback);
                        }

                        if (appCallback != null)
                        {
                            try
                            {
                                appCallback.BringToFront();
                            }
                            catch (Exception exception)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, string.Format("BringAppToFront: failed to call BeginClose because {0}", exception));
                            }
                        }
                        else
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "BringAppToFront: failed to find app with App ID \"{0}\"", appIdToBringToFront);
                        }
                    }
                    catch (Exception exception)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("BringAppToFrontTask: Failed because {0}", exception));
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("BringAppToFront: Failed because {0}", exception));
            }
        }

        /// <summary>
        /// Returns the live shared state, creating it if absent, so a caller's changes to it are
        /// seen by every method here.
        /// </summary>
        public IApplicationState UpdateMethod(string appId)
        {
            return GetOrAddApp(appId);
        }

        /// <summary>
        /// Copies the values under the lock so callers can loop without holding it. The list is new
        /// but its items are the shared live objects. It is never null.
        /// </summary>
        private List<ApplicationState> GetApps()
        {
            List<ApplicationState> result = new List<ApplicationState>();
            lock (apps)
            {
                result.AddRange(apps.Values);
            }
            return result;
        }

        /// <summary>
        /// Calls DisposeOptions on each app's state over a snapshot. That is ApplicationState's own
        /// member, not this class's method of the same name.
        /// </summary>
        public void NavigateDeployment()
        {
            foreach (var app in GetApps())
            {
                app.DisposeOptions();
            }
        }

        /// <summary>
        /// Calls each app state's own HideTextFile over a snapshot.
        /// </summary>
        public void CheckFile()
        {
            foreach (var app in GetApps())
            {
                app.HideTextFile();
            }
        }

        /// <summary>
        /// Tells the app its channel is closing, then drops the stored callback even if Close
        /// threw, so later lookups for the id find nothing until it calls in again.
        /// </summary>
        public void DetachActivity(string appId)
        {
            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(appId, out callback);
            }

            if (callback != null)
            {
                try
                {
                    callback.Close();
                }
                catch (Exception exception)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, string.Format("NotifyClose: failed to call Close because {0}", exception));
                }

                RemoveCallback(appId);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "NotifyClose: failed to find app with App ID {0}", appId);
            }
        }

        /// <summary>
        /// Calls BeginClose on the app's callback but keeps the callback, so close progress and
        /// later requests can still reach the app.
        /// </summary>
        public void SortStore(string appId)
        {
            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(appId, out callback);
            }

            if (callback != null)
            {
                try
                {
                    callback.BeginClose();
                }
                catch (Exception exception)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, string.Format("NotifyBeginClose: failed to call BeginClose because {0}", exception));
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "NotifyBeginClose: failed to find app with App ID \"{0}\"", appId);
            }
        }

        /// <summary>
        /// Used by the Reply console command to send a test call to an app's callback.
        /// </summary>
        private void SendReply(string appId)
        {
            ISystemStartSequencerCallback callback;
            lock (callbacks)
            {
                callbacks.TryGetValue(appId, out callback);
            }

            if (callback != null)
            {
                try
                {
                    callback.Reply(appId);
                }
                catch (Exception exception)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, string.Format("SendReply: failed to call BeginClose because {0}", exception));
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "SendReply: failed to find app with App ID \"" + appId + "\"");
            }
        }

        /// <summary>
        /// Adds a SystemStartSequencer sublevel with four commands under the StartSequencer level,
        /// which is found or created first. The Dump and Reply commands require an appid argument.
        /// </summary>
        private void RegisterCommands()
        {
            var parentLevel = Singleton<Interp>.Instance.FindOrAddLevel("StartSequencer");
            var level = new CmdLevel("SystemStartSequencer", "System Start Sequencer Commands");
            parentLevel.AddCmd(level);
            level.AddCmd(new Cmd("Callbacks", "List all the App IDs we have callbacks for", CallbacksCommand));
            level.AddCmd(new Cmd("Metrics", "List the metrics for each App ID", MetricsCommand));
            level.AddCmd(new Cmd("Dump", "<appId> Ask app to dump its stack to its log file", DumpCommand, new MandatoryArgument("appid", "Application ID")));
            level.AddCmd(new Cmd("Reply", "<appId> Send a test reply to the client", ReplyCommand, new MandatoryArgument("appid", "Application ID")));
        }

        /// <summary>
        /// Reads the mandatory appid argument and sends that app a test reply.
        /// </summary>
        private void ReplyCommand(UserArgumentValues arguments)
        {
            arguments.GetValueForArgument("appid", out string appId);
            SendReply(appId);
        }

        /// <summary>
        /// Prints the ids under the callbacks lock, so the list is consistent at one moment.
        /// </summary>
        private void CallbacksCommand()
        {
            Console.WriteLine("Callbacks available for the following App ID's:");
            lock (callbacks)
            {
                foreach (var entry in callbacks)
                {
                    Console.WriteLine("  App ID {0}", entry.Key);
                }
            }
        }

        /// <summary>
        /// Prints each app's metrics from a snapshot, indented by two spaces and followed by a
        /// blank line.
        /// </summary>
        private void MetricsCommand()
        {
            foreach (var app in GetApps())
            {
                app.AllocateMethod("  ");
                Console.WriteLine();
            }
        }

        /// <summary>
        /// Runs the same stack-dump request as HideTemplate for the app named in the appid
        /// argument.
        /// </summary>
        private void DumpCommand(UserArgumentValues arguments)
        {
            arguments.GetValueForArgument("appid", out string appId);
            HideTemplate(appId);
        }

        /// <summary>
        /// Background body for RegisterPackage. It refreshes detailed progress and logs any
        /// exception.
        /// </summary>
        private void AppClosed()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("AppClosed - SendDetailedProgress");
                SendDetailedProgress();
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("AppClosed: Got exception {0}", exception));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Holds the apps lock while asking each included app to dump its stack. FindApp inside
        /// HideTemplate takes the same lock again on this thread, which C# lock allows. Other
        /// sequencers are then asked through synergy, if one is set.
        /// </summary>
        private void RequestCompleteStackDumpTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SystemStartSequencer.RequestCompleteStackDump");

                lock (apps)
                {
                    foreach (var app in apps.Values)
                    {
                        if (app.IncludeInProgress)
                        {
                            AskAppToDumpStack(app.Id);
                        }
                    }
                }

                synergy?.RequestStackDumpOfOtherSystemStartSequencers();
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, string.Format("RequestCompleteStackDump: Background thread encountered an exception {0}", exception));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Background body for RequestExit. It raises the exit event without shutdown and logs any
        /// subscriber exception.
        /// </summary>
        private void RequestExitTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("RequestExit");
                RaiseExitRequested(false);
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestExit: exception: {0}", exception);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Background body for RequestExitAndShutdown. It raises the exit event with shutdown and
        /// logs any subscriber exception.
        /// </summary>
        private void RequestExitAndShutdownTask()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("RequestExitAndShutdown");
                RaiseExitRequested(true);
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestExitAndShutdown: exception: {0}", exception);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Signature of pathCollection, whose argument is the integer mean close percent of the
        /// included apps.
        /// </summary>
        public delegate void IconSet(int closePercent);

        /// <summary>
        /// Tells sessionDisposed handlers whether to shut down after exiting. The value is fixed at
        /// construction.
        /// </summary>
        public class RequestExitEventArgs : EventArgs
        {
            private readonly bool shutdownAfterExit;

            public RequestExitEventArgs(bool shutdownAfterExit)
            {
                this.shutdownAfterExit = shutdownAfterExit;
            }

            public bool ShutdownAfterExit => shutdownAfterExit;
        }
    }
}
