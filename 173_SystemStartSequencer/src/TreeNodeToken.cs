/*
 * Supervises one application process on the local machine. A background monitor loop, run through
 * the base class, wakes about every three seconds and reads the shared appInfo state object. It
 * then takes at most one action per pass, in fixed priority order: start, user restart, GC dump,
 * fault restart, timeout restart, or garbage-collection request. appInfo's request flags are only
 * read and cleared here, and its timers are restarted after each start or restart. Every close
 * goes through RequestStackDumpsAndCloseIfRunning. ProcessLine and SelectProject start and stop
 * the monitor, and ViewView exposes these and the flag toggles as console commands.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SystemStartSequencer
{
    /// <summary>
    /// Monitor one app process on the local machine.
    /// </summary>
    public class TreeNodeToken : SolutionConverter
    {
        /// <summary>
        /// Period in milliseconds of the monitor loop.
        /// </summary>
        private const int MonitorPeriodMs = 3000; // 3 seconds

        /// <summary>
        /// Period in milliseconds between checks for multiple processes.
        /// </summary>
        private const int ProcessCheckPeriodMs = 15000;

        /// <summary>
        /// Create a process monitor for one application.
        /// </summary>
        public TreeNodeToken(string filePath, string arguments, string workingDirectory, bool startOption, ToolbarTable appInfo, QueueTable appControl, bool allowAttachAndGetStackDump)
            : base(filePath, arguments + " -ssss", workingDirectory, startOption, appInfo)
        {
            // Kept as the shared state read on every monitor pass. HideDisk, the request flags and
            // PercentClosed all come from this object.
            this.appInfo = appInfo;
            // Only the file-name part of the path is kept, so "C:\apps\viewer.exe" becomes
            // "viewer.exe". In this class it is used only in trace messages.
            this.processName = Path.GetFileName(filePath);
            // May be null. Each use of it in RequestStackDumpsAndCloseIfRunning and in the
            // multiple-process kill checks for null first.
            this.appControl = appControl;
            // Setting the property here means the value can later be flipped with the AllowAttach
            // console command.
            this.AllowAttchAndGetStackDump = allowAttachAndGetStackDump;
        }


        /// <summary>
        /// True if it's ok to attach to the process and get a stack dump before closing it.
        /// </summary>
        public bool AllowAttchAndGetStackDump
        {
            // Read by RequestStackDumpsAndCloseIfRunning to decide whether to attempt the
            // attach-and-dump step before asking the app to close.
            get { return allowAttachAndGetStackDump; }
            set { allowAttachAndGetStackDump = value; }
        }

        /// <summary>
        /// Restart the process if it issues a critical fault.
        /// </summary>
        public bool RestartOnCritical
        {
            // Consulted only in the fault branch of the monitor loop. When false, a Faulted app is
            // left running.
            get { return restartOnCritical; }
            set { restartOnCritical = value; }
        }

        /// <summary>
        /// Restart the process if it becomes unresponsive.
        /// </summary>
        public bool RestartOnUnresponsive
        {
            // Gates both timeout branches of the monitor loop, heartbeat and GUI. When false,
            // neither stale timer triggers a restart.
            get { return restartOnUnresponsive; }
            set { restartOnUnresponsive = value; }
        }

        /// <summary>
        /// automatically start the app.
        /// </summary>
        public bool AutoStart
        {
            // Defaults to true through its field initializer. Within this class it is only stored
            // and printed.
            get { return autoStart; }
            set { autoStart = value; }
        }

        /// <summary>
        /// How long in seconds to wait to start this application after its process monitor is started.
        /// </summary>
        public int JoinNetwork
        {
            // Backs startDelaySeconds. NavigateQueue sleeps this many seconds once and then sets
            // it to 0, so after monitoring begins this property reads 0.
            get { return startDelaySeconds; }
            set { startDelaySeconds = value; }
        }

        /// <summary>
        /// Returns the app ID relevant to this application
        /// </summary>
        public string HideDisk
        {
            // The application id from appInfo. It is passed to every appControl request and used
            // as the command-level name in ViewView.
            get { return appInfo.Id; }
        }

        /// <summary>
        /// Apply a command line argument to the application according to the given action.
        /// </summary>
        public void BuildActivator(string arg, CommandLineArgAction action)
        {
            // Each recognised action forwards arg unchanged to a different ToggleDevice method. No
            // value is returned, and an unknown action causes no exception.
            switch (action)
            {
                case CommandLineArgAction.AppInfoPath:
                    ToggleDevice.SearchResource(arg);
                    break;

                case CommandLineArgAction.AppInfoPathExternal:
                    ToggleDevice.DeleteDomain(arg);
                    break;

                // Any CommandLineArgAction value without a case only produces an error trace, and
                // the argument is ignored.
                default:
                    traceSource.TraceEvent(TraceEventType.Error, 0, "ModifyAppCommandLineArg: the CommandLineArgAction action commandLineArgAction doesn't have a corresponding case in this switch statement.");
                    break;
            }
        }

        /// <summary>
        /// Start monitoring.
        /// </summary>
        public override void DeployClient()
        {
            // InsertAspect runs only when SaveActivator is true, before the base start logic.
            // Otherwise the base call runs alone.
            if (SaveActivator)
            {
                InsertAspect();
            }
            // The base implementation is always reached, whether or not the InsertAspect step ran.
            base.DeployClient();
        }

        /// <summary>
        /// Start the process monitor.
        /// </summary>
        public void ProcessLine()
        {
            // A second start request is refused with an error trace. DeployClient is not called
            // twice, and IncludeInProgress is left unchanged.
            if (Monitoring)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Start: Asked to start but this process monitor is already running.");
            }
            else
            {
                // IncludeInProgress is set only after DeployClient returns, so it becomes true
                // only for a start that did not throw.
                DeployClient();
                // Marks this application as one whose start progress is being followed.
                appInfo.IncludeInProgress = true;
            }
        }

        /// <summary>
        /// Stop the process monitor.
        /// </summary>
        public void SelectProject()
        {
            // The not-monitoring case is only traced. The shutdown steps below still run, so a
            // stop request on an idle monitor still tries to close a running process.
            if (!Monitoring)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Stop: Asked to stop but this process is not being monitored.");
            }
            // ReplaceForm is called first, before the process is asked to close.
            ReplaceForm();
            // Passing true requests the clean close, which waits up to about 31 seconds for
            // PercentClosed to reach 100 before asking the app to close.
            this.RequestStackDumpsAndCloseIfRunning(true);
            // InsertAspect runs only after the close request has been made.
            this.InsertAspect();
            // IncludeInProgress is cleared last, once the close has been requested.
            appInfo.IncludeInProgress = false;
        }

        /// <summary>
        /// Request a stack dump from the process we're monitoring and ask it to close,
        /// waiting for a clean shutdown first if requested.
        /// </summary>
        private void RequestStackDumpsAndCloseIfRunning(bool closeCleanly = false)
        {
            // The outer catch logs any exception, so callers such as the monitor loop and
            // SelectProject never see one thrown from here.
            try
            {
                // Nothing is done when SaveActivator is false. In that case no dump is taken and
                // no close is requested.
                if (this.SaveActivator)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: try to get stack dump for \"{0}\"", HideDisk);

                    // Each step is in its own try block so a failure in one, for example the
                    // memory-stats call, does not stop the later dump and close requests.
                    try
                    {
                        ToggleDevice.HideProcess();
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: exception showing memory stats: {0}", ex);
                    }

                    // The attach-and-dump sequence runs only when allowed. RegisterDomain runs
                    // only if AttachActivator returned without throwing, which rc records.
                    if (this.AllowAttchAndGetStackDump)
                    {
                        bool rc = false;
                        try
                        {
                            ToggleDevice.AttachActivator();
                            rc = true;
                        }
                        catch (Exception ex)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: exception starting stack dump: {0}", ex);
                        }

                        // If AttachActivator threw, rc stays false and RegisterDomain is skipped.
                        if (rc)
                        {
                            try
                            {
                                ToggleDevice.RegisterDomain();
                            }
                            catch (Exception ex)
                            {
                                traceSource.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: exception waiting and writing stack dump: {0}", ex);
                            }
                        }
                    }

                    // check again because SaveActivator might have been true last time and now be false.
                    // this would be the case of the app crashing very right after we ping'ed it.
                    if (this.SaveActivator)
                    {
                        try
                        {
                            // Without an app-control channel, or while the session is ending,
                            // nothing is requested of the app. No in-app dump, close request or
                            // wait happens.
                            if ((this.appControl != null) && !LifetimeManagement.SessionIsEnding)
                            {
                                traceSource.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: request that {0} adds a stack dump", HideDisk);
                                // The app is asked for its own stack dump before any close request
                                // is sent.
                                appControl.ListGroup(HideDisk);

                                // With closeCleanly false, as in the fault and timeout restarts,
                                // the app is asked to close at once without waiting for close
                                // progress.
                                if (closeCleanly)
                                {
                                    traceSource.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: request that {0} begins closing...", HideDisk);
                                    // After this request, the wait below polls
                                    // appInfo.PercentClosed, which must be updated elsewhere to
                                    // reach 100.
                                    appControl.ReplaceForm(HideDisk);

                                    // sleep -some- time so the app can get to shutting down
                                    Thread.Sleep(1000);

                                    // if PercentClosed comes in, move on
                                    for (int waitedMs = 0; appInfo.PercentClosed < 100 && waitedMs < 30000; waitedMs += 1000)
                                    {
                                        // The loop condition is checked before each one-second
                                        // sleep, so there are at most 30 sleeps. Example: if
                                        // PercentClosed reaches 100 during the fourth sleep, the
                                        // loop exits after about 4 seconds plus the initial 1
                                        // second.
                                        traceSource.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning app {0} is {1}% closed", HideDisk, appInfo.PercentClosed);
                                        Thread.Sleep(1000);
                                    }
                                    // A close that never reaches 100 is only logged as a timeout.
                                    // The final close request below is still sent.
                                    if (appInfo.PercentClosed < 100)
                                    {
                                        traceSource.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: Timed out waiting for {0} to shut down. Close progress got to {1}%", HideDisk, appInfo.PercentClosed);
                                    }
                                    else
                                    {
                                        traceSource.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: {0} clean shutdown complete.", HideDisk);
                                    }
                                }

                                traceSource.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: request that {0} closes", HideDisk);
                                // Sent in every path through this block, clean or not, after the
                                // dump request.
                                appControl.DisableBitmap(HideDisk);
                            }
                        }
                        catch (Exception ex)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: exception asking {0} to stack dump and close {1}", HideDisk, ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndClose: exception {0}", ex);
            }
        }

        /// <summary>
        /// Invokes the GcDump delegate.
        /// </summary>
        private void GcDump()
        {
            // Exceptions are logged rather than rethrown, so a failed dump does not abort the
            // monitor pass that called this.
            try
            {
                // UncheckCondition runs only when ListDomain returns true. Otherwise the request
                // is dropped silently.
                if (ToggleDevice.ListDomain())
                {
                    ToggleDevice.UncheckCondition();
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "GcDump: exception {0}", ex);
            }
        }

        #region SolutionConverter overrides
        /// <summary>
        /// The monitor loop. It runs until Monitoring becomes false, and the catch around each pass
        /// keeps it running after any exception.
        /// </summary>
        protected override void NavigateQueue()
        {
            // Called once, before the start delay and before the loop begins.
            ThreadManager.Add((string)null);

            // sleep initial delay before starting the app
            Thread.Sleep(this.startDelaySeconds * 1000);
            // Zeroing the field makes the start delay apply only once. A later run of this method
            // does not sleep again. For example, a JoinNetwork value of 5 gives a single 5000 ms
            // sleep.
            this.startDelaySeconds = 0;

            // Monitoring is read again after the wait, because a stop may have happened while the
            // thread was blocked.
            while (this.Monitoring)
            {
                // Blocks for up to 3000 ms, or less if optionsMap is signalled. That gives a pass
                // roughly every 3 seconds.
                this.optionsMap.WaitOne(TreeNodeToken.MonitorPeriodMs);
                if (this.Monitoring)
                {
                    try
                    {
                        // if the app is suspended, reset.
                        if (appInfo.Suspended)
                        {
                            // While suspended, no checks or restarts run. Each pass only resets
                            // the timers, fault flag and close progress, so the app looks fresh
                            // when it resumes.
                            appInfo.ExtractLine();
                        }

                        else if (!LifetimeManagement.SessionIsEnding)
                        {
                            // build up as long a list of info as possible, locking MethodInfo for as short a time as possible
                            var actionQueue = appInfo.LoadNetwork;

                            // if it's time, check if the app has multiple processes running off the same executable, and kill them all.
                            if ((processCheckCountdownMs -= TreeNodeToken.MonitorPeriodMs) <= 0)
                            {
                                traceSource.TraceEvent(TraceEventType.Verbose, 0, "OnMonitor: check for multiple processes with name {0}", processName);
                                // The countdown starts at 3000 and drops by 3000 each pass, so the
                                // first full pass checks at once. After that it is reset to 15000
                                // and reaches 0 again on every fifth full pass. Suspended and
                                // session-ending passes do not count down.
                                processCheckCountdownMs = TreeNodeToken.ProcessCheckPeriodMs; // set counter back to 15 seconds

                                Process[] originalProcs;
                                // If the process list cannot be read, the thread sleeps 10 s and
                                // skips the rest of this pass, including the start and restart
                                // checks.
                                if (!ToggleDevice.FindPackage(out originalProcs, false))
                                {
                                    traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: failed getting processes for process name {0}.", processName);
                                    Thread.Sleep(10000);
                                    continue;

                                }
                                // Seeing more than one process triggers a second lookup, this time
                                // passing true, before anything is killed.
                                if (originalProcs.Length > 1)
                                {
                                    traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: detected multiple instances of process: {0}, {1}. Check processes again...", processName, ToggleDevice.FileName);

                                    Process[] procs;
                                    // A failure on the second lookup is handled like the first: a
                                    // 10 s sleep, then the rest of the pass is skipped.
                                    if (!ToggleDevice.FindPackage(out procs, true))
                                    {
                                        traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: failed getting processes for name {0} when double-checking...", processName);
                                        Thread.Sleep(10000);
                                        continue;

                                    }

                                    // If the second lookup no longer shows duplicates, nothing is
                                    // killed. The rest of this pass is still skipped.
                                    if (procs.Length <= 1)
                                    {
                                        traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: process list does not contain multiple processes after double-check for name {0}", processName);
                                        continue;
                                    }
                                    else
                                    {
                                        // With an app-control channel the app is notified before the kill. Every matching
                                        // process is killed, including the monitored one, and the
                                        // next pass then finds it not running and starts a fresh
                                        // one.
                                        if (this.appControl != null) this.appControl.PublishDisk(HideDisk);

                                        // kill em all
                                        foreach (var proc in procs)
                                        {
                                            // Each kill has its own try, so one process that
                                            // cannot be killed or queried does not stop the others
                                            // from being killed.
                                            try
                                            {
                                                var milliseconds = Environment.TickCount;
                                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: killing process: {0} ID {1} Started {2}", proc.ProcessName, proc.Id, proc.StartTime);
                                                proc.Kill();
                                                // Waits at most 2000 ms for each process. The logged
                                                // Took value is the Environment.TickCount difference
                                                // in milliseconds.
                                                var exited = proc.WaitForExit(2000);
                                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: killing process: {0} ID {1} Took {2} Exit OK {3}", proc.ProcessName, proc.Id, Environment.TickCount - milliseconds, exited);
                                            }
                                            catch (Exception ex)
                                            {
                                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: exception killing process: {0}", ex);
                                            }
                                        }
                                    }
                                }
                            }

                            // The branches form one else-if chain, so at most one action happens
                            // per pass, in the order written.
                            if (!ToggleDevice.SaveActivator)
                            {
                                traceSource.TraceEvent(TraceEventType.Information, 0, "OnMonitor: starting process: {0}, {1}, {2}", appInfo.Id, processName, ToggleDevice.FileName);
                                // A pending restart request is cleared because the fresh start
                                // makes it unnecessary.
                                appInfo.RestartRequested = false;
                                ToggleDevice.GenerateIcon();
                                // Restarting the timers here keeps the new process from being
                                // judged unresponsive on the next pass by timestamps that belonged
                                // to the old process.
                                appInfo.ExtractLine();
                            }
                            // if a restart was requested, close the process and restart it
                            else if (appInfo.RestartRequested)
                            {
                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: restarting process due to restart request from user: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}",
                                    appInfo.Id, processName, ToggleDevice.FileName, TimeSpan.FromTicks(actionQueue.Timestamp).TotalSeconds,
                                    TimeSpan.FromTicks(actionQueue.TimestampGui).TotalSeconds);

                                // The flag is cleared before the slow clean close. A new request
                                // that arrives during the close therefore stays set for a later
                                // pass.
                                appInfo.RestartRequested = false;
                                this.RequestStackDumpsAndCloseIfRunning(true);
                                ToggleDevice.EnableConfig();
                                appInfo.ExtractLine();
                            }
                            else if (appInfo.GcDumpRequested)
                            {
                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: GC dumping process due to GcDump request from user: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}",
                                    appInfo.Id, processName, ToggleDevice.FileName, TimeSpan.FromTicks(actionQueue.Timestamp).TotalSeconds,
                                    TimeSpan.FromTicks(actionQueue.TimestampGui).TotalSeconds);

                                // Cleared before GcDump runs, so a failed dump is not retried
                                // unless the flag is set again.
                                appInfo.GcDumpRequested = false;
                                this.GcDump();
                            }
                            else if (this.RestartOnCritical && appInfo.Faulted)
                            {
                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: restarting process due to critical fault: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}",
                                    appInfo.Id, processName, ToggleDevice.FileName, TimeSpan.FromTicks(actionQueue.Timestamp).TotalSeconds,
                                    TimeSpan.FromTicks(actionQueue.TimestampGui).TotalSeconds);

                                // Unlike a user restart, this asks the app to close without
                                // waiting for PercentClosed.
                                this.RequestStackDumpsAndCloseIfRunning(false);
                                ToggleDevice.EnableConfig();
                                appInfo.ExtractLine();
                            }

                            // If no heartbeat was received from the client in N seconds, restart it.
                            else if (this.RestartOnUnresponsive && (actionQueue.Timestamp > (PRIRORA.SystemStartSequencerLib.Properties.Settings.Default.PingTimeoutMS * 10000)))
                            {
                                // Reached only when RestartOnUnresponsive is true and the
                                // heartbeat elapsed time exceeds PingTimeoutMS * 10000. That
                                // factor is 10,000 TimeSpan ticks per millisecond, so 30000 ms
                                // gives 300,000,000.
                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: restarting process due to ping timeout: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}",
                                    appInfo.Id, processName, ToggleDevice.FileName, TimeSpan.FromTicks(actionQueue.Timestamp).TotalSeconds,
                                    TimeSpan.FromTicks(actionQueue.TimestampGui).TotalSeconds);

                                this.RequestStackDumpsAndCloseIfRunning(false);
                                ToggleDevice.EnableConfig();
                                // Restarting the timers prevents an immediate second timeout
                                // restart on the next pass.
                                appInfo.ExtractLine();
                            }

                            // If no GUI information was received from the client in N seconds, restart it.
                            else if (this.RestartOnUnresponsive && (actionQueue.TimestampGui > (PRIRORA.SystemStartSequencerLib.Properties.Settings.Default.PingTimeoutMS * 10000)))
                            {
                                // Uses the same limit as the heartbeat check but tests the GUI
                                // timer. It is reached only if the heartbeat check did not fire
                                // first.
                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: restarting process due to GUI timeout: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}",
                                    appInfo.Id, processName, ToggleDevice.FileName, TimeSpan.FromTicks(actionQueue.Timestamp).TotalSeconds,
                                    TimeSpan.FromTicks(actionQueue.TimestampGui).TotalSeconds);

                                this.RequestStackDumpsAndCloseIfRunning(false);
                                ToggleDevice.EnableConfig();
                                appInfo.ExtractLine();
                            }

                            // ask the app to garbage collect
                            else if (appInfo.GarbageCollectionRequested)
                            {
                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: Requesting process garbage collects: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}",
                                    appInfo.Id, processName, ToggleDevice.FileName, TimeSpan.FromTicks(actionQueue.Timestamp).TotalSeconds,
                                    TimeSpan.FromTicks(actionQueue.TimestampGui).TotalSeconds);

                                // Cleared even if the app stops running before the check below, in
                                // which case the request is dropped.
                                appInfo.GarbageCollectionRequested = false;

                                // SaveActivator is checked again because the process may have
                                // exited since the earlier check in this pass.
                                if (ToggleDevice.SaveActivator)
                                {
                                    this.appControl.ExitPane(HideDisk);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception ends only the current pass. The loop goes back to its wait
                        // and tries again.
                        traceSource.TraceEvent(TraceEventType.Error, 0, "OnMonitor: exception monitoring process: {0}", ex);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Prints this monitor's settings, then the base class output indented by two more spaces.
        /// </summary>
        public override void PrintActivity(string indent)
        {
            Console.WriteLine("{0}App ID {1}", indent, HideDisk);
            Console.WriteLine("  {0}Restart On Critical {1}", indent, RestartOnCritical);
            Console.WriteLine("  {0}Restart On Unresponsive {1}", indent, RestartOnUnresponsive);
            Console.WriteLine("  {0}Auto Start {1}", indent, AutoStart);
            Console.WriteLine("  {0}Start Delay {1}", indent, JoinNetwork);
            Console.WriteLine("  {0}Allow Attach & Get Stack Dump {1}", indent, AllowAttchAndGetStackDump);
            // Prefixing two spaces nests the base class lines under this monitor's lines.
            base.PrintActivity("  " + indent);
        }

        /// <summary>
        /// Add the commands of this process monitor to the given command level.
        /// </summary>
        public void ViewView(CmdLevel parentLevel)
        {
            // Dots are removed from the id to form the level name, so "App.Viewer" becomes
            // "AppViewer".
            var monitorLevel = new CmdLevel(HideDisk.Replace(".", string.Empty), "Commands for application's process monitor");
            monitorLevel.AddCmd(new Cmd("Show", "Show all info on this app's Sequencer Process Monitor", this.FindImage));
            monitorLevel.AddCmd(new Cmd("RestartOnCritical", "Toggle the state of the RestartOnCritial flag", this.ToggleRestartOnCritical));
            monitorLevel.AddCmd(new Cmd("RestartOnUnresponsive", "Toggle the state of the RestartOnUnresponsive flag", this.ToggleRestartOnUnresponsive));
            monitorLevel.AddCmd(new Cmd("AllowAttach", "Toggle state of the Allow attach & get stack dump flag", this.ToggleAllowAttach));
            monitorLevel.AddCmd(new Cmd("StartMonitor", "Start this process monitor if it's not already started.", this.StartMonitor));
            monitorLevel.AddCmd(new Cmd("STopMonitor", "Stop this process monitor if started, and cleanly shut down the process if running.", this.StopMonitor));
            // The new level is added to the parent only after all six commands are registered.
            parentLevel.AddCmd(monitorLevel);
        }

        private void StopMonitor()
        {
            this.SelectProject();
        }

        private void StartMonitor()
        {
            this.ProcessLine();
        }

        /// <summary>
        /// Shared with whatever else holds the same state object. This class reads its flags and
        /// clears RestartRequested, GcDumpRequested and GarbageCollectionRequested after acting on
        /// them.
        /// </summary>
        private readonly ToolbarTable appInfo;
        private readonly string processName;
        private bool restartOnCritical;
        private bool restartOnUnresponsive;
        private bool allowAttachAndGetStackDump;
        private int startDelaySeconds;

        private readonly QueueTable appControl;

        /// <summary>
        /// Starting at one monitor period makes the first full pass reach 0 and run the
        /// multiple-process check right away.
        /// </summary>
        private int processCheckCountdownMs = TreeNodeToken.MonitorPeriodMs;
        private bool autoStart = true;

        /// <summary>
        /// Static, so every instance writes to one trace source named "SequencerProcessMonitor" at
        /// Information level.
        /// </summary>
        private static readonly PRIRORA.Severity.SeverityTraceSource traceSource = new PRIRORA.Severity.SeverityTraceSource("SequencerProcessMonitor", SourceLevels.Information);

        #region Commands
        /// <summary>
        /// Print all info on this app (cmd line 'Show')
        /// </summary>
        public void FindImage()
        {
            // Four spaces of indent set this command's output apart from the console prompt.
            PrintActivity("    ");
        }

        /// <summary>
        /// Toggle whether the app should be restarted if it issues a
        /// critical fault.
        /// </summary>
        private void ToggleRestartOnCritical()
        {
            // Changes the flag on the running monitor. The next monitor pass reads it, and no
            // restart is needed.
            RestartOnCritical = !RestartOnCritical;
            Console.WriteLine("Restart on critical set to {0} for {1}", RestartOnCritical, HideDisk);
        }

        /// <summary>
        /// Toggle whether the app should be restarted if it becomes unresponsive.
        /// </summary>
        private void ToggleRestartOnUnresponsive()
        {
            RestartOnUnresponsive = !RestartOnUnresponsive;
            Console.WriteLine("Restart on unresponsive set to {0} to {1}", RestartOnUnresponsive, HideDisk);
        }

        /// <summary>
        /// Toggle whether it's ok to attach and get stack dump.
        /// </summary>
        private void ToggleAllowAttach()
        {
            AllowAttchAndGetStackDump = !AllowAttchAndGetStackDump;
            Console.WriteLine("Allow attach & get stack dump set to {0} for {1}", AllowAttchAndGetStackDump, HideDisk);
        }
        #endregion Commands
    }
}
