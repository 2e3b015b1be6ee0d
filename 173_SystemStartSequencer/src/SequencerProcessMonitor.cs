/*
 * Watches one application process from a background loop that runs every three seconds, and shares
 * an IApplicationState with the base ProcessMonitor. On each cycle UpdateMethod starts the process
 * if it is not running. Otherwise it takes at most one action: a user restart, a GC dump, a
 * restart on fault or on a stale heartbeat timer, or a garbage-collection request. Restarts first
 * run RequestStackDumpsAndCloseIfRunning, which gathers diagnostics and asks the app to close
 * through the service host. NavigateDeployment is then called to relaunch it. ExtractVector and
 * Disable start and stop monitoring, and ToggleServer exposes these and the flags as console
 * commands.
 */
using PRIRORA.CmdInterp;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerLib;
using PRIRORA.SystemStartSequencerLib.Properties;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using PRIRORA.NetworkUtils.Platform;
using LifetimeManagement = PRIRORA.UtilsLib.Platform.LifetimeManagement;

#pragma warning disable 1591


namespace SystemStartSequencer
{
    public class SequencerProcessMonitor : ProcessMonitor
    {
        /// <summary>
        /// Length of one monitor cycle. The same amount is subtracted from processCheckCountdown on
        /// each cycle.
        /// </summary>
        const int monitorIntervalMs = 3000;

        /// <summary>
        /// Spacing of duplicate-process checks. With a 3000 ms cycle the check runs every fifth
        /// cycle (15000 / 3000).
        /// </summary>
        const int processCheckIntervalMs = 15 * 1000;

        readonly IApplicationState appState;

        readonly string processName;

        /// <summary>
        /// Seconds UpdateMethod sleeps before its first cycle. It is exposed as SearchControl and
        /// zeroed after use, so a later run of the loop starts at once.
        /// </summary>
        int startDelay;

        readonly SystemStartSequencerServiceHost appControl;

        bool restartOnCritical;

        bool restartOnUnresponsive;

        bool allowAttachAndGetStackDump;

        /// <summary>
        /// Starts at one cycle, so the first decrement gives 3000 - 3000 = 0 and the duplicate
        /// check runs on the very first cycle.
        /// </summary>
        int processCheckCountdown = monitorIntervalMs;

        /// <summary>
        /// Within this class it is only printed by CloseTextFile.
        /// </summary>
        bool autoStart = true;
        
        static readonly SeverityTraceSource trace = new SeverityTraceSource("SequencerProcessMonitor", SourceLevels.Information);

        public bool RestartOnCritical
        {
            get { return restartOnCritical; }
            set { restartOnCritical = value; }
        }

        public bool RestartOnUnresponsive
        {
            get { return restartOnUnresponsive; }
            set { restartOnUnresponsive = value; }
        }

        public bool AutoStart
        {
            get { return autoStart; }
            set { autoStart = value; }
        }

        public int SearchControl
        {
            get { return startDelay; }
            set { startDelay = value; }
        }

        /// <summary>
        /// Application id used in every log line and as the key for each appControl request.
        /// </summary>
        public string DetachDeployment => appState.Id;

        public bool AllowAttchAndGetStackDump { get => allowAttachAndGetStackDump; set => allowAttachAndGetStackDump = value; }

        /// <summary>
        /// The second argument reaches the base class with " -ssss" appended. processName keeps
        /// only the file name of the first argument, so a full path ending in Viewer.exe gives
        /// "Viewer.exe", which is used in log messages.
        /// </summary>
        public SequencerProcessMonitor(string optionsDisposed, string filterID, string idDisposed, bool idToken, IApplicationState version, SystemStartSequencerServiceHost firstCancel, bool firstManager) : base(optionsDisposed, filterID + " -ssss", idDisposed, idToken, version)
        {
            appState = version;
            processName = Path.GetFileName(optionsDisposed);
            appControl = firstCancel;
            AllowAttchAndGetStackDump = firstManager;
        }

        /// <summary>
        /// Add goes to FormatClient and Remove goes to EnableXmlFile. Any other action value is
        /// only logged as an error and changes nothing.
        /// </summary>
        public void UpdateDeployment(string optionsDisposed, CommandLineArgAction filterID)
        {
            switch (filterID)
            {
                case CommandLineArgAction.Add:
                    NavigateDeployment.FormatClient(optionsDisposed);
                    break;

                case CommandLineArgAction.Remove:
                    NavigateDeployment.EnableXmlFile(optionsDisposed);
                    break;

                default:
                    trace.TraceEvent(TraceEventType.Error, 0, "ModifyAppCommandLineArg: the CommandLineArgAction action commandLineArgAction doesn't have a corresponding case in this switch statement.");
                    break;
            }
        }

        /// <summary>
        /// GenerateGroup is called first only when FreeAssistant is true. The base BuildClient runs
        /// in every case.
        /// </summary>
        public override void BuildClient()
        {
            if (FreeAssistant)
            {
                GenerateGroup();
            }

            base.BuildClient();
        }

        /// <summary>
        /// A second start while Monitoring is true is refused and only logged. Otherwise
        /// BuildClient runs and IncludeInProgress is set.
        /// </summary>
        public void ExtractVector()
        {
            if (Monitoring)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Start: Asked to start but this process monitor is already running.");
                return;
            }

            BuildClient();
            appState.IncludeInProgress = true;
        }

        /// <summary>
        /// Unlike ExtractVector, the not-monitoring case is only logged and the shutdown still
        /// runs. DetachActivity comes first, then a clean close with diagnostics, then
        /// GenerateGroup, and finally IncludeInProgress is cleared.
        /// </summary>
        public void Disable()
        {
            if (!Monitoring)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Stop: Asked to stop but this process is not being monitored.");
            }

            DetachActivity();
            RequestStackDumpsAndCloseIfRunning(true);
            GenerateGroup();
            appState.IncludeInProgress = false;
        }

        /// <summary>
        /// Does nothing unless FreeAssistant is true. Each diagnostic step sits in its own try, so
        /// a failure is logged and the next step still runs, and the outer catch keeps any
        /// exception from reaching the monitor loop. With closeCleanly set, the app is asked to
        /// close and PercentClosed is polled before the final close request.
        /// </summary>
        void RequestStackDumpsAndCloseIfRunning(bool closeCleanly = false)
        {
            try
            {
                if (FreeAssistant)
                {
                        trace.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: try to get stack dump for \"{0}\"", DetachDeployment);

                        try
                        {
                            NavigateDeployment.UnregisterSelection();
                        }
                        catch (Exception e)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: exception showing memory stats: {0}", e);
                        }

                        // Runs only when attaching is allowed. ConnectPlugin is called only if
                        // GenerateXmlFile returned without throwing, which attachStarted records.
                        if (AllowAttchAndGetStackDump)
                        {
                            var attachStarted = false;
                            
                            try
                            {
                                NavigateDeployment.GenerateXmlFile();
                                attachStarted = true;
                            }
                            catch (Exception e)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: exception starting stack dump: {0}", e);
                            }

                            if (attachStarted)
                            {

                                    try
                                    {
                                        NavigateDeployment.ConnectPlugin();
                                    }
                                    catch (Exception e)
                                    {
                                        trace.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: exception waiting and writing stack dump: {0}", e);
                                    }
                                
                            }

                        }

                        // FreeAssistant is checked again after the diagnostic steps. The requests
                        // below also need appControl and are skipped once the session is ending.
                        if (FreeAssistant)
                        {
                        try
                        {
                            if (appControl != null && !LifetimeManagement.SessionIsEnding)
                            {
                                trace.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: request that {0} adds a stack dump", DetachDeployment);
                                appControl.HideTemplate(DetachDeployment);
                                if (closeCleanly)
                                {
                                    trace.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: request that {0} begins closing...", DetachDeployment);
                                    appControl.SortStore(DetachDeployment);
                                    // Waits one second after SortStore, then up to 30 more
                                    // one-second polls while PercentClosed is below 100, so the
                                    // wait is at most about 31 s. If PercentClosed reaches 100
                                    // during the fourth poll, the loop ends after about 5 s.
                                    Thread.Sleep(1000);
                                    for (var waited = 0; appState.PercentClosed < 100 && waited < 30 * 1000; waited += 1000)
                                    {
                                        trace.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning app {0} is {1}% closed", DetachDeployment, appState.PercentClosed);
                                        Thread.Sleep(1000);
                                    }

                                    // A timeout is only logged, and the close request below is
                                    // sent either way.
                                    if (appState.PercentClosed < 100)
                                    {
                                        trace.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: Timed out waiting for {0} to shut down. Close progress got to {1}%", DetachDeployment, appState.PercentClosed);
                                    }
                                    else
                                    {
                                        trace.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: {0} clean shutdown complete.", DetachDeployment);
                                    }

                                }

                                trace.TraceEvent(TraceEventType.Information, 0, "RequestStackDumpsAndCloseIfRunning: request that {0} closes", DetachDeployment);
                                // Sent whether or not a clean close was asked for, and whether or
                                // not it finished.
                                appControl.DetachActivity(DetachDeployment);
                            }
                        }
                        catch (Exception e)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndCloseIfRunning: exception asking {0} to stack dump and close {1}", DetachDeployment, e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpsAndClose: exception {0}", e);
            }
        }

        /// <summary>
        /// OpenPartition runs only when RemoveActivator returns true. Any exception is logged so
        /// the monitor loop continues.
        /// </summary>
        void GcDump()
        {
            try
            {
                if (NavigateDeployment.RemoveActivator())
                {
                    NavigateDeployment.OpenPartition();
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "GcDump: exception {0}", e);
            }
        }

        /// <summary>
        /// Body of the monitor thread. The wait on _shutdownEvent ends early when that event is
        /// signalled, and Monitoring is checked again afterwards so a stop does not run one more
        /// cycle. An exception in a cycle is logged and the loop goes on.
        /// </summary>
        protected override void UpdateMethod()
        {
            ThreadManager.Add((string)null);

            // startDelay is in seconds, so a value of 5 sleeps 5000 ms once.
            Thread.Sleep(startDelay * 1000);
            startDelay = 0;

            while (Monitoring)
            {
                _shutdownEvent.WaitOne(monitorIntervalMs);

                if (Monitoring)
                {
                    try
                    {
                        // While suspended, FindForm restarts both heartbeat timers and clears
                        // Faulted on every cycle, and nothing else is done. Stale timers or an old
                        // fault therefore do not trigger a restart when suspension ends.
                        if (appState.Suspended)
                        {
                            appState.FindForm();
                            continue;
                        }

                        // All checks and actions are skipped while the session is ending.
                        if (!LifetimeManagement.SessionIsEnding)
                        {
                            // One timer snapshot serves every timeout test and log line in this
                            // cycle.
                            var tick = appState.PrintEditor;
                            // One cycle is subtracted each time. At zero or below, the countdown
                            // reloads 15000 ms and the duplicate check runs.
                            if ((processCheckCountdown = processCheckCountdown - monitorIntervalMs) <= 0)
                            {
                                trace.TraceEvent(TraceEventType.Verbose, 0, "OnMonitor: check for multiple processes with name {0}", processName);
                                processCheckCountdown = processCheckIntervalMs;

                                Process[] processes;

                                // If the process list cannot be read, the thread sleeps a further
                                // 10 s and the rest of the cycle is skipped, including the start
                                // and restart checks.
                                if (!NavigateDeployment.NavigateIcon(out processes, false))
                                {
                                    trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: failed getting processes.");
                                    Thread.Sleep(10000);
                                    continue;
                                }

                                // With more than one match, every listed process is killed and
                                // each is given up to 2 s to exit. A failed kill is logged and the
                                // rest are still tried.
                                if (processes.Length > 1)
                                {
                                    trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: detected multiple instances of process: {0}, {1}. Close them..", processName, NavigateDeployment.FileName);
                                    foreach (var process in processes)
                                    {
                                        try
                                        {
                                            process.Kill();
                                            process.WaitForExit(2 * 1000);
                                        }
                                        catch (Exception e)
                                        {
                                            trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: exception killing process: {0}", e);
                                        }
                                    }
                                }
                            }
                            
                            // Ordered by priority, with at most one branch per cycle: start when
                            // not running, then user restart, GC dump, critical fault, ping
                            // timeout, GUI timeout and garbage collection. A lower request left
                            // set, such as GcDumpRequested during a restart, is handled in a later
                            // cycle.
                            if (!NavigateDeployment.FreeAssistant)
                            {
                                trace.TraceEvent(TraceEventType.Information, 0, "OnMonitor: starting process: {0}, {1}, {2}", appState.Id, processName, NavigateDeployment.FileName);

                                // A pending restart request is dropped because the process is
                                // being started anyway.
                                appState.RestartRequested = false;
                                NavigateDeployment.SortMenuItem();
                                appState.FindForm();
                            }
                            else if (appState.RestartRequested)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: restarting process due to restart request from user: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}", appState.Id, processName, NavigateDeployment.FileName, TimeSpan.FromTicks(tick.Timestamp).TotalSeconds, TimeSpan.FromTicks(tick.TimestampGui).TotalSeconds);

                                // Cleared before acting so the request is served once. The close
                                // is clean, so the app gets up to about 31 s to finish closing
                                // before AttachMenu runs.
                                appState.RestartRequested = false;
                                RequestStackDumpsAndCloseIfRunning(true);
                                NavigateDeployment.AttachMenu();
                                appState.FindForm();
                            }
                            else if (appState.GcDumpRequested)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: GC dumping process due to GcDump request from user: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}", appState.Id, processName, NavigateDeployment.FileName, TimeSpan.FromTicks(tick.Timestamp).TotalSeconds, TimeSpan.FromTicks(tick.TimestampGui).TotalSeconds);

                                appState.GcDumpRequested = false;
                                GcDump();
                            }
                            else if (RestartOnCritical && appState.Faulted)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: restarting process due to critical fault: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}", appState.Id, processName, NavigateDeployment.FileName, TimeSpan.FromTicks(tick.Timestamp).TotalSeconds, TimeSpan.FromTicks(tick.TimestampGui).TotalSeconds);

                                // Fault and timeout restarts pass no closeCleanly argument, so
                                // they skip the clean-close wait and only gather diagnostics and
                                // send the close request.
                                RequestStackDumpsAndCloseIfRunning();
                                NavigateDeployment.AttachMenu();
                                appState.FindForm();
                            }
                            else if (RestartOnUnresponsive && tick.Timestamp > Settings.Default.PingTimeoutMS * 10000)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: restarting process due to ping timeout: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}", appState.Id, processName, NavigateDeployment.FileName, TimeSpan.FromTicks(tick.Timestamp).TotalSeconds, TimeSpan.FromTicks(tick.TimestampGui).TotalSeconds);

                                RequestStackDumpsAndCloseIfRunning();
                                NavigateDeployment.AttachMenu();
                                appState.FindForm();
                            }
                            else if (RestartOnUnresponsive && tick.TimestampGui > Settings.Default.PingTimeoutMS * 10000)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: restarting process due to GUI timeout: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}", appState.Id, processName, NavigateDeployment.FileName, TimeSpan.FromTicks(tick.Timestamp).TotalSeconds, TimeSpan.FromTicks(tick.TimestampGui).TotalSeconds);

                                RequestStackDumpsAndCloseIfRunning();
                                NavigateDeployment.AttachMenu();
                                appState.FindForm();
                            }
                            else if (appState.GarbageCollectionRequested)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: Requesting process garbage collects: {0}, {1}, {2}, Timestamp[sec] = {3}, TimestampGUI[sec] = {4}", appState.Id, processName, NavigateDeployment.FileName, TimeSpan.FromTicks(tick.Timestamp).TotalSeconds, TimeSpan.FromTicks(tick.TimestampGui).TotalSeconds);

                                // Cleared before FreeAssistant is checked again. If the process
                                // has stopped in between, the request is dropped.
                                appState.GarbageCollectionRequested = false;

                                if (NavigateDeployment.FreeAssistant)
                                {
                                    appControl.HideTextFile(DetachDeployment);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "OnMonitor: exception monitoring process: {0}", e);
                    }
                }
            }
        }

        /// <summary>
        /// Prints this monitor's settings, then the base class output with two more spaces of
        /// indent.
        /// </summary>
        public override void CloseTextFile(string optionsDisposed)
        {
            Console.WriteLine("{0}App ID {1}", optionsDisposed, DetachDeployment);
            Console.WriteLine("  {0}Restart On Critical {1}", optionsDisposed, RestartOnCritical);
            Console.WriteLine("  {0}Restart On Unresponsive {1}", optionsDisposed, RestartOnUnresponsive);
            Console.WriteLine("  {0}Auto Start {1}", optionsDisposed, AutoStart);
            Console.WriteLine("  {0}Start Delay {1}", optionsDisposed, SearchControl);
            Console.WriteLine("  {0}Allow Attach & Get Stack Dump {1}", optionsDisposed, AllowAttchAndGetStackDump);
            base.CloseTextFile("  " + optionsDisposed);
        }

        /// <summary>
        /// Creates a command level named after the app Id with every "." removed, so "A.B" gives
        /// "AB", and attaches it under the given level. Each command calls one method of this
        /// class.
        /// </summary>
        public void ToggleServer(CmdLevel optionsDisposed)
        {
            var appLevel = new CmdLevel(DetachDeployment.Replace(".", string.Empty), "Commands for application's process monitor");

            appLevel.AddCmd(new Cmd("Show", "Show all info on this app's Sequencer Process Monitor", SortLine));
            appLevel.AddCmd(new Cmd("RestartOnCritical", "Toggle the state of the RestartOnCritial flag", ToggleRestartOnCritical));
            appLevel.AddCmd(new Cmd("RestartOnUnresponsive", "Toggle the state of the RestartOnUnresponsive flag", ToggleRestartOnUnresponsive));
            appLevel.AddCmd(new Cmd("AllowAttach", "Toggle state of the Allow attach & get stack dump flag", ToggleAllowAttach));
            appLevel.AddCmd(new Cmd("StartMonitor", "Start this process monitor if it's not already started.", StartMonitor));
            appLevel.AddCmd(new Cmd("STopMonitor", "Stop this process monitor if started, and cleanly shut down the process if running.", StopMonitor));

            optionsDisposed.AddCmd(appLevel);
        }

        /// <summary>
        /// Show command, which prints with a four-space prefix.
        /// </summary>
        public void SortLine()
        {
            CloseTextFile("    ");
        }

        /// <summary>
        /// Each toggle flips one flag and echoes the new value. UpdateMethod reads the restart
        /// flags on its next cycle, and RequestStackDumpsAndCloseIfRunning reads the attach flag on
        /// its next run.
        /// </summary>
        void ToggleRestartOnCritical()
        {
            RestartOnCritical = !RestartOnCritical;
            Console.WriteLine("Restart on critical set to {0} for {1}", RestartOnCritical, DetachDeployment);
        }

        void ToggleRestartOnUnresponsive()
        {
            RestartOnUnresponsive = !RestartOnUnresponsive;
            Console.WriteLine("Restart on unresponsive set to {0} to {1}", RestartOnUnresponsive, DetachDeployment);
        }

        void ToggleAllowAttach()
        {
            AllowAttchAndGetStackDump = !AllowAttchAndGetStackDump;
            Console.WriteLine("Allow attach & get stack dump set to {0} for {1}", AllowAttchAndGetStackDump, DetachDeployment);
        }

        /// <summary>
        /// Stop command, which runs the full Disable shutdown, including the clean close.
        /// </summary>
        void StopMonitor()
        {
            Disable();
        }

        /// <summary>
        /// Start command, which only logs an error when the monitor is already running.
        /// </summary>
        void StartMonitor()
        {
            ExtractVector();
        }
    }
}
