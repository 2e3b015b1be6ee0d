/*
 * Supervises a set of configured applications on this machine. It reads application entries from
 * configuration and creates a process monitor for each one that suits this machine's rank and
 * screens. It starts the ones marked to start, and later stops them in stages: stack dumps, close
 * requests, then disposal. A single lazily created instance is reached through DeleteOptions; its
 * constructor sets up Synergy remote control by machine rank, power-mode notifications, log
 * copying on disk arrival, and diagnostic commands. UpdateSelection must run first, because it
 * creates the QueueTable service that loading, stopping and forwarding all use, and InsertAspect
 * tears that service down again. Shutdown requests from the service or from Synergy reach callers
 * through the nextUri event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using System.IO;
using System.Linq;

using Microsoft.Win32;

using PRIRORA.NetworkDatabaseLib;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.SystemStartSequencerSynergyLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.CmdInterp;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.NetworkTypes;
using System.Threading;

namespace SystemStartSequencer
{
    /// <summary>
    /// Two locks are used. The instance itself serialises start, recheck, stop, power changes and
    /// service forwarding, while monitorsLock guards only the monitors dictionary. InsertAspect
    /// takes monitorsLock while already holding the instance lock, and the loops over monitors work
    /// on copies from GetMonitors rather than on the dictionary.
    /// </summary>
    public class SolutionSite : IDisposable
    {
        #region Constructor and Destructor
        
        // private constructor for singleton. Throw no exceptions.
        private SolutionSite()
        {
            // Each setup step sits in its own try block, so a failure in one, such as Synergy
            // setup, is traced and the later steps still run.
            try
            {
                // A Slave, or a Standalone machine that is neither on a console nor pretending to
                // be, hosts the Synergy service so it can be controlled. A Master, or a Standalone
                // on a console or pretending to be, runs the Synergy client. The two conditions
                // exclude each other, so at most one of the two Synergy fields gets set.
                MachineRank rank = NetworkGroupManager.Instance.GetMachineRank();

                // Machines that are controlled run the Synergy service.
                if (rank == MachineRank.Slave || (rank == MachineRank.Standalone && !PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole && !PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole))
                {
                    Trace(TraceEventType.Information, "Constructor: Start Synergy Service So We Can Be Controlled.");
                    synergyServiceManager = new SystemStartSequencerSynergyServiceManager();
                    // Exit requests from here are filtered by CanPerformRemoteShutdown in
                    // OnSynergyExitRequested, and stack-dump requests are acted on only while a
                    // QueueTable service exists.
                    synergyServiceManager.Service.ExitRequested += OnSynergyExitRequested;
                    synergyServiceManager.Service.StackDumpRequested += OnSynergyStackDumpRequested;
                }

                // Machines that control others run the Synergy client.
                if (rank == MachineRank.Master || (rank == MachineRank.Standalone && (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole)))
                {
                    Trace(TraceEventType.Information, "Constructor: Start Synergy So We Can Control.");
                    // Only this client lets InsertAspect tell other start sequencers to exit; it
                    // is also handed to QueueTable.IncreaseSelection in UpdateSelection.
                    synergy = new SystemStartSequencerSynergy();
                }
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "Constructor: Got exception setting up Synergy: {0}", e);
            }

            try
            {
                Trace(TraceEventType.Information, "Constructor: Current directory: " + System.IO.Directory.GetCurrentDirectory());
                Trace(TraceEventType.Information, "Constructor: Executable directory: " + PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory);

                // Register for notification of suspend / resume.
                SystemEvents.PowerModeChanged += this.OnPowerModeChanged;
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "Constructor: Got exception: {0}", e);
            }

            try
            {
                // DiskMgr raises DiskAddHandler with the new disk's path. CheckCopyCurrentRun then
                // copies the current logs to that disk if it carries the expected folder.
                DiskManager diskManager = FileSystemFuncs.DiskMgr;
                diskManager.DiskAddHandler += CheckCopyCurrentRun;
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "Constructor: Error registering with Disk Manager: {0}", e);
            }
            
            // This call has no try of its own, so it runs even when every step above failed, and
            // an exception here leaves the constructor. It must come before any ProcessXml pass,
            // which hands each new monitor the MONitor level created here.
            AddDiagnosticCommands();
        }

        // Our trace source.
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("StartSequencer", SourceLevels.Information);

        // We define a static property to give us a reference to our singleton instance, which
        // will be instantiated the first time 'DeleteOptions' is referenced.
        private static readonly Lazy<SolutionSite> instance = new Lazy<SolutionSite>(() => new SolutionSite());
        #endregion

        #region Data Members

        // To support synergy.
        private readonly SystemStartSequencerSynergyServiceManager synergyServiceManager;
        /// <summary>
        /// synergyServiceManager is set only when this machine can be controlled, and synergy only
        /// when it controls others. Both stay null if setup threw, which is why callers use null
        /// checks or null-conditional access on them.
        /// </summary>
        private readonly SystemStartSequencerSynergy synergy;

        // The sequencer service.
        private QueueTable service = null;

        // The monitor command level.
        private CmdLevel monitorCmdLevel;

        // Current progress amount.
        private int closeProgress;

        // Enable attach and stack dump.
        private bool allowAttachAndStackDump = false;

        // First process to be activated.
        private string firstProgName = null;

        // The one data member that's public.
        public event EventHandler<AspectList> nextUri;

        // We also maintain a list of our application monitors.
        private readonly Dictionary<string, TreeNodeToken> monitors = new();

        // Lock for the monitor list.
        private object monitorsLock = new();

        #endregion

        #region Public Methods

        // Instance getter.
        public static SolutionSite DeleteOptions
        {
            // The first read runs the private constructor through the Lazy wrapper, whose default
            // mode runs it once even when several threads read this at the same moment.
            get { return instance.Value; }
        }

        // Take the most recent clone of the monitor list for iteration.
        private TreeNodeToken[] GetMonitors()
        {
            // We periodically need to pull the current list of monitors.
            // We can't hold a lock while iterating because that leads to deadlocks so
            // we need to clone the current set under a lock each time we fetch the list.
            lock (monitorsLock)
            {
                // The array is a snapshot: monitors added or cleared after this call are not seen
                // by a loop that is already running over it.
                return monitors.Values.ToArray();
            }
        }

        /// <summary>
        /// Event data for nextUri. ShutdownAfterExit comes from the request's own shutdown flag,
        /// and RemoteShutdown is true only when the request arrived through Synergy rather than
        /// from the QueueTable service.
        /// </summary>
        public class AspectList : EventArgs
        {
            private readonly bool shutdownAfterExit;
            private readonly bool remoteShutdown;
            public AspectList(bool shutdownAfterExit, bool remoteShutdown)
            {
                this.shutdownAfterExit = shutdownAfterExit;
                this.remoteShutdown = remoteShutdown;
            }

            public bool ShutdownAfterExit => shutdownAfterExit;
            public bool RemoteShutdown => remoteShutdown;

        }

        #endregion

        #region Private Methods

        // Write to our trace source.
        private static void Trace(TraceEventType eventType, string format, params object[] args)
        {
            // With no arguments the text goes through the plain-message overload, so braces in
            // concatenated text such as directory paths are not read as format placeholders. With
            // arguments the text is formatted.
            if (args == null || args.Length == 0)
            {
                ((TraceSource)traceSource).TraceEvent(eventType, 0, format);
            }
            else
            {
                ((TraceSource)traceSource).TraceEvent(eventType, 0, format, args);
            }
        }

        // Attach to each application and get its stack dump.
        private void AttachAndGetStackDumps()
        {
            // First attach the applications so we don't get context switches while doing it.
            foreach (var item in GetMonitors())
            {
                // Each item has its own try block, so one failed attach does not stop the rest.
                // The second loop takes a fresh snapshot.
                try
                {
                    item.ToggleDevice.AttachActivator();
                }
                catch (Exception e)
                {
                    Trace(TraceEventType.Error, "AttachAndGetStackDumps: exception starting stack dump: {0}", e);
                }
            }
            
            // Now catch each of the stack dumps.
            foreach (var item in GetMonitors())
            {
                try
                {
                    // This runs even if the attach for the same item failed; any exception is
                    // traced and the loop moves on.
                    item.ToggleDevice.RegisterDomain();
                }
                catch (Exception e)
                {
                    Trace(TraceEventType.Error, "AttachAndGetStackDumps: exception waiting and writing stack dump: {0}", e);
                }
            }
        }

        // Tell applications to log their stack dumps.
        private void AskAppsToStackDump()
        {
            // The instance lock keeps start, stop and power handling from replacing or disposing
            // the service while requests and waits are in progress. When reached from
            // CheckCopyCurrentRun, this can hold those callers up for as long as the wait budget
            // below.
            lock (this)
            {
                TreeNodeToken[] apps = GetMonitors();
                Trace(TraceEventType.Information, "AskAppsToStackDump: Asking {0} apps to Dump Stack info.", apps.Length);

                foreach (var item in GetMonitors())
                {
                    try
                    {
                        // Only monitors reporting SaveActivator, shown as IsRunning by ListApps,
                        // are sent the ListGroup request through the service.
                        if (item.SaveActivator)
                        {
                            service.ListGroup(item.HideDisk);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace(TraceEventType.Error, "AskAppsToStackDump: exception waiting and writing stack dump: {0}", e);
                    }
                }

                // All apps share one 30000 ms budget. For example, if the first wait takes 12000
                // ms, the next gets at most 18000 ms. Once the budget reaches zero or less, the
                // remaining apps are skipped without a wait. The wait loop covers every app in the
                // snapshot, including ones that were not sent a request.
                int t1 = Environment.TickCount;
                int waitTimeout = 30000;
                foreach (var item in apps)
                {
                    if (waitTimeout > 0)
                    {
                        try
                        {
                            int tstart = Environment.TickCount;

                            service.BatchBuildDeployment(item.HideDisk, waitTimeout);

                            waitTimeout -= Environment.TickCount - tstart;
                        }
                        catch (Exception e)
                        {
                            Trace(TraceEventType.Error, "AskAppsToStackDump: exception waiting and writing stack dump: {0}", e);
                        }
                    }
                }

                Trace(TraceEventType.Information, $"AskAppsToStackDump: waited {Environment.TickCount - t1}ms for apps to stack dump.");
            }
        }

        // Copy our logging from the log directory if it's there.
        private void CheckCopyCurrentRun(string diskPath)
        {
            try
            {
                // The whole body is inside the outer try, so anything thrown here, including by
                // the directory checks, is traced instead of reaching the disk manager.
                Trace(TraceEventType.Information, "CheckCopyCurrentRun: disk \"{0}\" has been added.", diskPath);

                String pathToCheck = Path.Combine(diskPath, "Begbroke");
                // Only a disk with this folder at its root triggers the dumps and the log copy;
                // any other disk just produces the trace above.
                if (Directory.Exists(pathToCheck))
                {
                    Trace(TraceEventType.Information, "CheckCopyCurrentRun: found dir \"{0}\" on disk.", pathToCheck);
                    
                    // Get all stack dumps for SSS.
                    try
                    {
                        AskAppsToStackDump();
                    }
                    catch (Exception e)
                    {
                        Trace(TraceEventType.Error, "CheckCopyCurrentRun: error asking apps to stack dump: {0}", e);
                    }

                    // The attach-based dumps run only when the AllowAttach command has enabled
                    // them; the request-based dumps above are always asked for.
                    if (allowAttachAndStackDump)
                    {
                        // Get all dumps for managed processes.
                        try
                        {
                            AttachAndGetStackDumps();
                        }
                        catch (Exception e)
                        {
                            Trace(TraceEventType.Error, "CheckCopyCurrentRun: error attaching and stack dumping: {0}", e);
                        }
                    }

                    int tstart = Environment.TickCount;
                    
                    // Blocks for up to the 30000 ms passed in before any log file is copied, and
                    // the time actually spent is traced.
                    TelnetAndSeverityInit.WaitForOutputToComplete(30000);

                    int tend = Environment.TickCount;
                    Trace(TraceEventType.Information, "CheckCopyCurrentRun: Waited {0} for output to be output", tend - tstart);

                    // Get current log dir.
                    DirectoryInfo dir = new DirectoryInfo(SystemFilePaths.CurrentLogFileDir);
                    // If the current log directory is gone, the method returns after the dumps
                    // with nothing copied and no timestamped folder created.
                    if (!dir.Exists)
                    {
                        Trace(TraceEventType.Error, "CheckCopyCurrentRun: cannot find log files.");
                        return;    // Bad news we don't know where it is.
                    }

                    // Build new directory path.
                    pathToCheck = Path.Combine(pathToCheck, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));

                    // Create directory.
                    if (!Directory.Exists(pathToCheck))
                    {
                        // Each copy goes into a subfolder named from the local time in
                        // yyyy-MM-dd_HH-mm-ss form, so repeated insertions usually get separate
                        // folders. Two insertions in the same second share a folder, and files
                        // already in it are not overwritten.
                        Directory.CreateDirectory(pathToCheck);
                    }

                    // Copy the logs to the new directory.
                    foreach (var item in (from item in dir.EnumerateFiles()
                                          where IsLogFile(item)
                                          select item))
                    {
                        // Each file has its own try block, so a locked or unreadable log is traced
                        // as a warning and the others are still copied.
                        try
                        {
                            string pathTo = System.IO.Path.Combine(pathToCheck, item.Name);
                            if (!File.Exists(pathTo))
                            {
                                item.CopyTo(pathTo);
                            }
                        }
                        catch (Exception e)
                        {
                            Trace(TraceEventType.Warning, "CheckCopyCurrentRun: cannot move log file {0} with {1}", item.FullName, e);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "CheckCopyCurrentRun: error backing up current log files: {0}", e);
            }
        }
        private bool IsLogFile(FileInfo file)
        {
            // The comparison is exact and case-sensitive, so only names ending in lower-case .log
            // or .zip are copied; ".LOG" would be skipped.
            return file.Extension == ".log" || file.Extension == ".zip";
        }

        // Register our diagnostic commands with the command interpreter.
        private void AddDiagnosticCommands()
        {
            // The nested MONitor level is kept in monitorCmdLevel so that each monitor created
            // later in ProcessXml can be given it through ViewView.
            CmdLevel levelOne = new("StartSequencer", "Start Sequencer Diagnostics");
            levelOne.AddCmd(new Cmd("StackDump", "<appId> Use Stackdump.exe to dump app's stack to our logfile", StackDumpApp, new MandatoryArgument("appid", "Application ID")));
            levelOne.AddCmd(new Cmd("STats", "Show stats for all apps", ShowStats));
            levelOne.AddCmd(new Cmd("AllowAttach", "[allow t/f] Set/show if we're allowed to attach and get a stack dump using StackDump.exe", AllowAttach, new OptionalArgument("allow"
                    , "Are we allowed to attach and get a stack up using StackDump.exe?")));
            levelOne.AddCmd(new Cmd("List", "List the apps' IDs &c.", ListApps));
            levelOne.AddCmd(monitorCmdLevel = new CmdLevel("MONitor", "Process monitor commands - change how an individual app is managed."));
            Singleton<Interp>.Instance.AddCmd(levelOne);
        }
        

        // List all apps and their settings.
        private void ListApps()
        {
            // The listing comes from a snapshot taken at the call. StartDelay shows JoinNetwork
            // and IsRunning shows SaveActivator.
            Console.WriteLine("Listing all applications controlled by the System Start Sequencer:");
            foreach (var item in GetMonitors())
            {
                Console.WriteLine();
                Console.WriteLine("ID: {0}", item.HideDisk);
                Console.WriteLine("    AllowAttchAndGetStackDump: {0}", item.AllowAttchAndGetStackDump);
                Console.WriteLine("    RestartOnCritical: {0}", item.RestartOnCritical);
                Console.WriteLine("    RestartOnUnresponsive: {0}", item.RestartOnUnresponsive);
                Console.WriteLine("    StartDelay {0}", item.JoinNetwork);
                Console.WriteLine("    IsRunning {0}", item.SaveActivator);
            }
        }

        // Toggle whether all services are allowed to attach and get a cleanshutdown stack dump.
        private void AllowAttach(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("allow"))
            {
                // The flag is changed, and pushed to every existing monitor, only when the
                // argument is given; monitors created later by ProcessXml get the current flag in
                // their constructor. Without the argument the current value is only printed.
                args.GetBoolValueForArgument("allow", out allowAttachAndStackDump);

                foreach (var item in GetMonitors())
                {
                    item.AllowAttchAndGetStackDump = allowAttachAndStackDump;
                }
            }

            Console.WriteLine("Allow attach and stack dump is set to {0}", allowAttachAndStackDump);
        }

        // Stack dump a specific app.
        private void StackDumpApp(UserArgumentValues args)
        {
            // The service check comes first even though the dump itself goes through the monitor,
            // so this command does nothing before UpdateSelection or after a stop. It ignores the
            // AllowAttach flag and runs the attach and RegisterDomain for the named app directly.
            if (service == null)
            {
                Console.WriteLine("No System Start Sequencer Service.");
                return;
            }

            args.GetValueForArgument("appid", out string name);
            // FindMonitor gives null for an unknown ID, which is reported on the console instead
            // of throwing.
            TreeNodeToken App = FindMonitor(name);
            if (App != null)
            {
                App.ToggleDevice.AttachActivator();
                App.ToggleDevice.RegisterDomain();
            }
            else
            {
                Console.WriteLine("Cannot find monitor for app with ID {0}", name);
            }
        }

        // Let each item have a chance to tell us their stats.
        private void ShowAllMemoryStats()
        {
            // Show all apps.
            try
            {
                // A single try wraps the whole loop, so an exception from one monitor's
                // HideProcess ends the output for all monitors after it.
                foreach (var item in GetMonitors())
                {
                    item.ToggleDevice.HideProcess();
                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "ShowAllMemeoryStats: Failed with exception {0}", e);
            }
        }

        /// <summary>
        /// Used both by the STats command and at the start of every stop that finds monitors.
        /// </summary>
        private void ShowStats()
        {
            ShowAllMemoryStats();
        }

        // Tell the service about a change in power mode.
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs args)
        {
            lock (this)
            {
                // Suspend goes to the service's JoinEditor and Resume to its ToggleDevice. Other
                // modes, such as status changes, are ignored, and both calls are skipped while no
                // service exists.
                switch (args.Mode)
                {
                    case PowerModes.Suspend:
                        Trace(TraceEventType.Information, "SystemEvents_PowerModeChanged: Suspending ...");
                        service?.JoinEditor();
                        break;

                    case PowerModes.Resume:
                        Trace(TraceEventType.Information, "SystemEvents_PowerModeChanged: Resuming ...");
                        service?.ToggleDevice();
                        break;
                }
            }
        }

        // Handle callback from Subscriber to tell us how much of our exit progress has completed.
        private void OnExitProgress(int progress)
        {
            // Passed to QueueTable.IncreaseSelection as the exit-progress callback. The value
            // reaches the Synergy subscriber only on machines hosting the Synergy service and is
            // dropped elsewhere.
            synergyServiceManager?.Service.InformSubscriberOfExitProgress(progress);
        }

        // Copy into our dictionary.
        private void ProcessXml()
        {
            // Holding monitorsLock for the whole pass makes the duplicate check and the Add below
            // one atomic step. The pass also needs service to be set, because each accepted app is
            // registered with it.
            lock (monitorsLock)
            {
                foreach (XElement app in Singleton<FunctionAttribute>.Instance.ApplicationXElements)
                {
                    XAttribute appId = app.Attribute("id");
                    XAttribute appPath = app.Attribute("path");
                    // Entries without id or path are skipped with an error, and the rest of the
                    // list is still processed.
                    if (appId == null || appPath == null)
                    {
                        Trace(TraceEventType.Error, "ProcessXml: Could not parse 'id' and/or 'path' attribute for 'application' node.");
                        continue;
                    }

                    // IDs already present are skipped, so RebuildConnection can rerun this pass
                    // and add only new entries. An existing monitor's settings are not refreshed.
                    if (monitors.ContainsKey(appId.Value))
                    {
                        Trace(TraceEventType.Information, "ProcessXml: Application {0} has already been processed.", appId.Value);
                        continue;
                    }

                    // Format the full path of the program being monitored.
                    string path = appPath.Value;
                    if (!Path.IsPathRooted(path))
                    {
                        // A relative path is resolved against the executable's directory, not the
                        // current directory.
                        path = PRIRORA.UtilsLib.ProcessUtil.ExecutableRelativePathToAbsolute(path);
                    }

                    XAttribute args = app.Attribute("args");
                    XAttribute startDelay = app.Attribute("startdelay");
                    XAttribute progress = app.Attribute("progress");
                    XAttribute rsOnCritical = app.Attribute("restartoncritical");
                    XAttribute rsOnUnresponcive = app.Attribute("restartonunresponsive");
                    XAttribute onlyRanks = app.Attribute("onlyranks");
                    XAttribute maxScreensFitted = app.Attribute("ifscreenpresent");
                    XAttribute hasScreenId = app.Attribute("ifhasscreenid");
                    XAttribute autoStart = app.Attribute("autostart");

                    List<MachineRank> onlyRanksValue = new();
                    if (onlyRanks != null)
                    {
                        Trace(TraceEventType.Information, "ProcessXml: Found onlyranks attribute for AppID {0} \"{1}\"", appId.Value, onlyRanks.Value);

                        // onlyranks holds rank names separated by single spaces, each parsed as a
                        // MachineRank. Names that fail to parse are traced and dropped. If none
                        // survive, the list is empty and the app is allowed on every rank. For
                        // example, "Master Slave" allows both ranks, while "Mastr" alone allows
                        // all.
                        foreach (string rank in onlyRanks.Value.Split(' '))
                        {
                            if (Enum.TryParse(rank, out MachineRank genRank))
                            {
                                onlyRanksValue.Add(genRank);
                            }
                            else
                            {
                                Trace(TraceEventType.Error, "ProcessXml: Unrecognised Machine Rank for AppID {0} \"{1}\"", appId.Value, rank);
                            }
                        }
                    }

                    // With no onlyranks attribute, or no valid names in it, any rank passes;
                    // otherwise this machine's current rank must be in the list.
                    if (onlyRanksValue.Count == 0 || onlyRanksValue.Contains(NetworkGroupManager.Instance.GetMachineRank()))
                    {
                        string extraCmdLineOptions = null;

                        if (maxScreensFitted != null)
                        {
                            // ifscreenpresent acts as a minimum screen count: "2" passes when two
                            // or more screens are configured. A value that does not parse also
                            // skips the app.
                            if (!HasAtLeastNumberOfScreensFitted(maxScreensFitted.Value))
                            {
                                Trace(TraceEventType.Error, "ifscreenpresent " + maxScreensFitted.Value + " didn't find valid screen");
                                continue;
                            }
                        }

                        if (hasScreenId != null)
                        {
                            // ifhasscreenid names a ScreenID value, matched without regard to
                            // case. The app is skipped if that screen type is absent or the name
                            // does not parse.
                            if (!HasScreenIdFitted(hasScreenId.Value))
                            {
                                Trace(TraceEventType.Information, "ifhasscreenid " + hasScreenId.Value + " did not find valid screen.");
                                continue;
                            }
                        }

                        // autostart defaults to true when absent; otherwise only "true", in any
                        // letter case, turns it on.
                        bool autoStartSet = autoStart == null || (autoStart != null && autoStart.Value.ToLower() == "true");

                        ToolbarTable progItem = service.InsertAspect(appId.Value);
                        // progress="true" in exactly that case includes the app in progress, and
                        // any other value excludes it. Without the attribute it follows autostart
                        // as computed above, before the running-process check. For example,
                        // autostart="false" with no progress attribute gives false even if the
                        // program is already running.
                        progItem.IncludeInProgress = progress == null ? autoStartSet : progress.Value == "true";

                        string cmdLineArgs = ((args == null) ? "" : args.Value);

                        if (!string.IsNullOrEmpty(extraCmdLineOptions))
                        {
                            cmdLineArgs += extraCmdLineOptions;
                        }

                        // Check if the program is already running. If so, set the AutoStart flag to true
                        string programProcessName = Path.GetFileNameWithoutExtension(path);
                        // The search uses the file name without extension, so C:\Apps\Viewer.exe
                        // looks for processes named Viewer. Any match turns AutoStart on for the
                        // new monitor.
                        Process[] ps = Process.GetProcessesByName(programProcessName);
                        if (!autoStartSet && ps.Any())
                        {
                            autoStartSet = true;
                        }

                        // JoinNetwork takes startdelay, or 0 when it is absent, through int.Parse.
                        // Non-numeric text makes that throw, which ends the whole pass, and the
                        // caller traces it. The restart flags need "true" in any case, and the
                        // working directory is the program's own folder.
                        TreeNodeToken procMonitor = new(path, cmdLineArgs, Path.GetDirectoryName(path), false, progItem, service, allowAttachAndStackDump)
                        {
                            JoinNetwork = (startDelay == null) ? 0 : int.Parse(startDelay.Value),
                            RestartOnCritical = rsOnCritical != null && rsOnCritical.Value.ToLower() == "true",
                            RestartOnUnresponsive = rsOnUnresponcive != null && rsOnUnresponcive.Value.ToLower() == "true",
                            AutoStart = autoStartSet
                        };

                        // Gives the monitor the MONitor command level created in
                        // AddDiagnosticCommands.
                        procMonitor.ViewView(monitorCmdLevel);

                        monitors.Add(appId.Value, procMonitor);

                        // The service's RebuildConnection handler is subscribed to this monitor's
                        // optionsCount event. The monitor can be found by ID only after the Add
                        // above.
                        procMonitor.ToggleDevice.optionsCount += service.RebuildConnection;
                    }
                }
            }
        }

        // Starting up.
        public void UpdateSelection(PartitionStream progressHandler)
        {
            // Stop anything already running.
            InsertAspect(false, false, false);

            // The InsertAspect call before this disposes any earlier service and monitors without
            // telling remote sequencers, so a second call restarts rather than duplicates. Even
            // with no monitors, that call reports 100% exit progress and sleeps 750 ms. Under the
            // lock the order is: create the service, load monitors, start auto-start apps, and
            // only then subscribe to close requests.
            lock (this)
            {
                Trace(TraceEventType.Information, "Start: Starting...");

                // Start the service.
                service = QueueTable.IncreaseSelection(progressHandler, (i => OnExitProgress( i)), synergy, firstProgName);

                // Copy our set to the process list.
                try
                {
                    // A configuration failure is traced as Critical, and the start continues with
                    // whatever monitors were added before the failure.
                    ProcessXml();
                }
                catch (Exception e)
                {
                    Trace(TraceEventType.Critical, "Start: Could not read configuration with {0}", e);
                }

                // Each start has its own try block, so one failing DeployClient does not stop the
                // others.
                foreach (var item in GetMonitors())
                {
                    try
                    {
                        // If to be started, start it.
                        if (item.AutoStart)
                        {
                            item.DeployClient();
                        }
                    }
                    catch (Exception e)
                    {
                        Trace(TraceEventType.Error, "Start: exception: {0}", e);
                    }
                }

                // ... and register for close events.
                service.captionCount += OnRequestExitReceived;
            }
        }

        /// <summary>
        /// Re-reads the configuration without stopping anything. New entries get monitors, and any
        /// monitor that is not running but is marked AutoStart is deployed again.
        /// </summary>
        public void RebuildConnection(PartitionStream progressHandler)
        {
            lock (this)
            {
                Trace(TraceEventType.Information, "RecheckingAppStartRequirements: Checking if applications need to be started...");

                // Copy our set to the process list.
                try
                {
                    ProcessXml();
                }
                catch (Exception e)
                {
                    Trace(TraceEventType.Critical, "RecheckingAppStartRequirements: Could not read configuration with {0}", e);
                }

                foreach (var app in GetMonitors())
                {
                    try
                    {
                        // Running monitors are left alone and only stopped AutoStart ones are
                        // deployed, so repeated calls do not start a second copy of a running app.
                        if (app.SaveActivator)
                        {
                            Trace(TraceEventType.Information, "RecheckingAppStartRequirements: Item {0} is already running", app.HideDisk);
                        }
                        else if (app.AutoStart)
                        {
                            Trace(TraceEventType.Information, "RecheckingAppStartRequirements: Starting item {0}", app.HideDisk);
                            app.DeployClient();
                        }
                    }
                    catch (Exception e)
                    {
                        Trace(TraceEventType.Error, "RecheckingAppStartRequirements: exception: {0}", e);
                    }
                }
            }
        }

        // Check whether a screen of the given type is fitted.
        private bool HasScreenIdFitted(string screenName)
        {
            // A name that does not parse is traced and gives false rather than throwing.
            if (Enum.TryParse(screenName, true, out ScreenID screenId))
            {
                return ScreenConfiguration.Instance.HasScreenType(screenId);
            }

            Trace(TraceEventType.Error, "HasScreenIdFitted: failed to enumerate \"" + screenName + "\" to ScreenID");
            return false;
        }

        // Check whether at least the given number of screens is fitted.
        private bool HasAtLeastNumberOfScreensFitted(string screenCount)
        {
            if (Int32.TryParse(screenCount, out int desiredNumScreens))
            {
                // For example, "3" with two screens configured gives false. The result is also
                // written to the console, not only to the trace.
                bool startAppWithMaxScreensFitted = (desiredNumScreens <= ScreenConfiguration.Instance.GetScreens().Count);
                Console.WriteLine("Got screen number {0} fitted {1}", desiredNumScreens, startAppWithMaxScreensFitted);
                return startAppWithMaxScreensFitted;
            }

            Trace(TraceEventType.Error, "HasAtLeastNumberofScreensFitted: Invalid screen number \"{0}\"", screenCount);
            return false;
        }

        // Record the overall close progress.
        private void OnCloseProgress(int progress)
        {
            // Written through the service's nextUri event while WaitForProcessesCleanShutdownTasks
            // polls this field from its own loop.
            closeProgress = progress;
        }

        // Trigger the close event.
        private void RaiseExitRequested(bool shutdownAfterExit, bool remoteShutdown)
        {
            // Nothing happens if no handler is attached; the sender is always the singleton.
            nextUri?.Invoke(this, new AspectList(shutdownAfterExit, remoteShutdown));
        }
        
        // Handle close request received from table manager.
        private void OnRequestExitReceived(object sender, SolutionStack.StubLayout args)
        {
            Trace(TraceEventType.Information, "OnRequestExitReceived: Shutdown Request Received");
            // Close requests from the QueueTable service are always passed on and marked as not
            // remote.
            RaiseExitRequested(args.ShutdownAfterExit, false);
        }

        // Handle close event from Synergy.
        private void OnSynergyExitRequested(object sender, SystemStartSequencerSynergyService.ExitRequestedEventArgs args)
        {
            Trace(TraceEventType.Information, "OnSynergyExitRequested: Shutdown Request Received");

            // Are we a located machine?
            if (NetworkGroupManager.Instance.CanPerformRemoteShutdown())
            {
                // Only a machine allowed to perform a remote shutdown raises the event, with
                // RemoteShutdown set.
                RaiseExitRequested(args.Shutdown, true);
            }
            else
            {
                Trace(TraceEventType.Information, "OnSynergyExitRequested: Shutdown Request Ignored (this machine can not perform a remote shutdown).");
                // Reporting 100% lets the Synergy subscriber stop waiting even though nothing here
                // was closed.
                synergyServiceManager?.Service.InformSubscriberOfExitProgress(100);
            }
        }

        // Handle synergy stack dump request. Although Synergy has already been shut down, we can action this because we ourselves are still alive for another 10 seconds.
        private void OnSynergyStackDumpRequested(object sender, EventArgs e)
        {
            // This runs without the instance lock and reads whatever service is current; once
            // InsertAspect has cleared it, the request is only traced.
            if (service != null)
            {
                service.RequestCompleteStackDump();
            }
            else
            {
                Trace(TraceEventType.Error, "OnSynergyStackDumpRequested: Synergy requested we ask our apps to stack dump but the service is closed.");
            }
        }

        // Stop processes.
        public void InsertAspect(bool windowsShuttingDown, bool shutdownRemotes, bool memoryForStackdump)
        {
            try
            {
                // The whole stop runs inside one try, so failures are traced and do not reach
                // callers such as Dispose or UpdateSelection. memoryForStackdump only affects the
                // message sent to remote sequencers.
                Trace(TraceEventType.Information, "Stop: Called with: WindowsShuttingDown {0}, ShutdownRemotes {1}", windowsShuttingDown, shutdownRemotes);
                lock (this)
                {
                    // AddEmulator on the service is the first step, before any monitor is touched.
                    service?.AddEmulator();

                    // Stop all.
                    bool doWait = false;
                    int Count;
                    lock (monitorsLock)
                    {
                        // Count is read under monitorsLock, but the stop steps below take their
                        // own snapshots. The branch depends only on whether any monitor existed at
                        // this moment.
                        Count = monitors.Count;
                    }
                    if (Count > 0)
                    {
                        // The order is: print stats, stop monitoring, and dump running apps.
                        // Unless Windows is shutting down, it then waits for a clean close and
                        // dumps the laggards again. After that it dumps this process's own stack,
                        // tells remote sequencers to exit, sends close requests, disposes the
                        // monitors and empties the dictionary.
                        ShowStats();

                        StopMonitoringAllProcesses();

                        StackDumpRunningProcesses(windowsShuttingDown);

                        if (!windowsShuttingDown)
                        {
                            // Kill off the processes and wait for them to terminate.
                            List<string> laggards = WaitForProcessesCleanShutdownTasks();
                            // null means every app reached 100% close progress, or the wait threw.
                            // A list holds the IDs still below 100 after the timeout.
                            if (laggards != null)
                            {
                                Trace(TraceEventType.Error, "Stop: Failed waiting for these apps to shut down: [{0}]", laggards.AsString(false, false, ","));

                                // Ask the laggards for another stack dump.
                                StackDumpRunningProcesses(windowsShuttingDown);
                            }

                            // doWait is set here only when Windows is not shutting down, so a
                            // Windows shutdown skips the 750 ms pause.
                            doWait = true;
                        }

                        Trace(TraceEventType.Information, "#### STACK DUMP OF OUR STACK BEGINS");
                        ListThreads.ShowStackdump();
                        Trace(TraceEventType.Information, "#### DUMP OF OUR STACK COMPLETE");

                        // Tell Synergy SSs to move along.
                        try
                        {
                            // Remote sequencers are told to exit only when this was requested and
                            // this machine runs the Synergy client. The wait for them is capped at
                            // 10000 ms.
                            if (shutdownRemotes && synergy != null)
                            {
                                synergy.ExitOtherSystemStartSequencers(memoryForStackdump);
                                synergy.WaitForOtherSystemStartSequencersToExit(10000);
                            }
                        }
                        catch (Exception e)
                        {
                            Trace(TraceEventType.Error, "Stop: Got exception shutting down remotes: {0}", e);
                        }

                        SendNotifyCloseToAllProcesses(windowsShuttingDown);

                        // Disposal is the last step for each monitor. The dictionary is then
                        // emptied, so a later ProcessXml pass recreates every monitor.
                        KillAllProcesses();

                        lock (monitorsLock)
                        {
                            monitors.Clear();
                        }
                    }
                    else
                    {
                        // Send an all close progress to please Synergy.
                        if (!shutdownRemotes)
                        {
                            // With no monitors, 100% exit progress is sent so a Synergy subscriber
                            // is not left waiting, but only when remote shutdown was not
                            // requested.
                            synergyServiceManager?.Service.InformSubscriberOfExitProgress(100);
                            doWait = true;
                        }
                    }

                    // Wait. We wait after we've closed all our clients.
                    if (doWait)
                    {
                        Trace(TraceEventType.Information, "Stop: Wait for progress updates to be sent...");
                        // Gives progress messages time to go out before the service that carries
                        // them is disposed.
                        Thread.Sleep(750);
                    }

                    // From here until the next UpdateSelection the service is null, so the
                    // forwarding methods do nothing.
                    service?.Dispose();
                    service = null;
                }
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "Stop: Failed with exception: {0}", e);
            }
        }

        internal void NavigateQueue(string appId)
        {
            lock (this)
            {
                // Forwards to the service under the instance lock; with no service nothing
                // happens.
                service?.AllocatePartition(appId, CommandAttribute.idToken, 100);
            }
        }

        internal void JoinEditor(string appId)
        {
            // An unknown ID is ignored.
            FindMonitor(appId)?.AllocatePlugin();
        }

        // This class is used for the ForEach method that changes app arg.
        internal void ToggleDevice(string appId, List<CommandLineArgAndActionPair> argActions)
        {
            // The context carries the app ID and this instance into the ForEach delegate. Each
            // action goes through DisableBitmap, which looks the monitor up again by ID. After all
            // actions, ProcessLine runs on the monitor; a null action list goes straight to it.
            var context = new LaunchArgContext();
            context.appId = appId;
            context.owner = this;
            TreeNodeToken App = FindMonitor(context.appId);
            if (App != null)
            {
                argActions?.ForEach(context.ApplyLaunchArg);

                App.ProcessLine();
            }
            else
            {
                Trace(TraceEventType.Error, "StartProcessMonitor: Cannot find process monitor for app " + context.appId);
            }
        }

        private sealed class LaunchArgContext
        {
            public string appId;
            public SolutionSite owner;

            internal void ApplyLaunchArg(CommandLineArgAndActionPair item)
            {
                Trace(TraceEventType.Information, $"{"StartProcessMonitor"}: Setting launch argument \"{item.Arg}\" with action \"{item.Action}\" for {appId}");
                owner.DisableBitmap(appId, item.Arg, item.Action);
            }
        }

        internal void DisableBitmap(string appId, string arg, CommandLineArgAction action)
        {
            Trace(TraceEventType.Information, "ModifyAppCommandLineArg: called on " + appId + " to take the action " + action.ToString() + " on the flag " + arg);

            TreeNodeToken App = FindMonitor(appId);
            if (App != null)
            {
                // An unknown ID is traced as an error rather than thrown.
                App.BuildActivator(arg, action);
            }
            else
            {
                Trace(TraceEventType.Error, "ModifyAppCommandLineArg: Cannot find process monitor for app " + appId);
            }
        }

        internal void ReplaceForm(string appId)
        {
            TreeNodeToken App = FindMonitor(appId);
            if (App != null)
            {
                // SelectProject is called only on a known monitor; an unknown ID is traced.
                App.SelectProject();
            }
            else
            {
                Trace(TraceEventType.Error, "StopProcessMonitor: Cannot find process monitor for app " + appId);
            }
        }

        internal bool AllocatePlugin(string appId)
        {
            // Both queries give false for an unknown ID, so callers cannot tell an absent app from
            // one that is not monitoring or not running.
            return FindMonitor(appId)?.Monitoring ?? false;
        }

        internal bool SearchResource(string appId)
        {
            return FindMonitor(appId)?.SaveActivator ?? false;
        }

        // Retrieve the monitor by ID.
        private TreeNodeToken FindMonitor(string appId)
        {
            lock (monitorsLock)
            {
                // Callers treat a null result as meaning no monitor has that ID.
                return monitors.TryGetValueOrDefault(appId);
            }
        }
        
        // Wait for everything to shut down.
        private List<string> WaitForProcessesCleanShutdownTasks()
        {
            List<string> notShutDown = null;

            try
            {
                // Reset so that a value left from an earlier stop cannot end the wait early.
                // OnCloseProgress then updates it from the service.
                closeProgress = 0;

                service.nextUri += OnCloseProgress;

                // Send close notifications.
                foreach (var item in GetMonitors())
                {
                    // Every monitor has its own ReplaceForm called, but only running ones are sent
                    // the service's ReplaceForm close request.
                    item.ReplaceForm();

                    if (item.SaveActivator)
                    {
                        service.ReplaceForm(item.HideDisk);
                    }
                }

                // Loop until everything has closed or we time out.
                int t = 0;
                // There is one initial 1 s sleep, then up to 30 polls of 1 s each while progress
                // is under 100, so the wait lasts roughly 1 to 31 s. For example, progress
                // reaching 100 after 4.5 s ends the loop at the next poll, near 5 s.
                Thread.Sleep(1000);
                while ((closeProgress < 100) && (t < 30000))
                {
                    Trace(TraceEventType.Information, "WaitForProcessesCleanShutdownTasks: Percent = {0}", closeProgress);
                    Thread.Sleep(1000);
                    t += 1000;
                }

                // Dump out anything that we didn't successfully get closed down properly.
                if (closeProgress < 100)
                {
                    Trace(TraceEventType.Error, "WaitForProcessesCleanShutdownTasks: Timed out waiting for apps to shut down. Close progress got to {0}%", closeProgress);

                    // Do it again - get a list of the apps that haven't finished closing.
                    foreach (var item in GetMonitors())
                    {
                        // The per-app figure from AttachEmulator decides which IDs count as not
                        // shut down. The list is created only when at least one app is below 100.
                        if (service.AttachEmulator(item.HideDisk) < 100)
                        {
                            if (notShutDown == null)
                            {
                                notShutDown = new List<string>();
                            }
                            notShutDown.Add(item.HideDisk);
                        }
                    }
                }
                else
                {
                    Trace(TraceEventType.Information, "WaitForProcessesCleanShutdownTasks: Clean shutdown complete.");
                }
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "WaitForProcessesCleanShutdownTasks: Failed with exception: {0}", e);
            }

            return notShutDown;
        }

        private void StackDumpRunningProcesses(bool windowsShuttingDown)
        {
            // Only monitors reporting SaveActivator are passed on, so stopped apps are not asked
            // for a dump.
            List<string> needStackDump = GetMonitors().Where(item => item.SaveActivator).Select(item => item.HideDisk).ToList();

            StackDumpTheseProcesses(needStackDump, windowsShuttingDown);
        }

        // Stop monitoring all processes.
        private void StopMonitoringAllProcesses()
        {
            try
            {
                // Ask everyone to stop.
                foreach (var item in GetMonitors())
                {
                    // This runs before any dumps or close requests. One try covers the loop, so
                    // the first exception ends it for the remaining monitors.
                    item.ReplaceForm();
                }
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "StopMonitoringAllProcesses: Failed with exception: {0}", e);
            }
        }

        // Ask the given processes to add a stack dump.
        private void StackDumpTheseProcesses(List<string> appIds, bool windowsShuttingDown)
        {
            try
            {
                // First attach the applications so we don't get context switches while doing it.
                if (!windowsShuttingDown && allowAttachAndStackDump)
                {
                    // Attach-based dumps happen only outside a Windows shutdown and only when
                    // AllowAttach has enabled them.
                    AttachAndGetStackDumps();
                }

                // Ask each one for a stack dump.
                foreach (var item in GetMonitors())
                {
                    try
                    {
                        // A request goes out only when the app is in the list (a null list means
                        // all apps), a service exists, the session is not ending, and Windows is
                        // not shutting down. A Windows shutdown therefore sends no requests at
                        // all.
                        if ((appIds == null || appIds.Contains(item.HideDisk)) && service != null && !LifetimeManagement.SessionIsEnding)
                        {
                            if (!windowsShuttingDown)
                            {
                                Trace(TraceEventType.Information, "StackDumpTheseProcesses: request that {0} adds a stack dump", item.HideDisk);
                                service.ListGroup(item.HideDisk);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Trace(TraceEventType.Error, "StackDumpTheseProcesses: exception sending stack dump request: {0}", e);
                    }
                }
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "StackDumpTheseProcesses: Failed with exception: {0}", e);
            }
        }

        // Ask every running process to close.
        private void SendNotifyCloseToAllProcesses(bool windowsShuttingDown)
        {
            try
            {
                foreach (var item in GetMonitors())
                {
                    try
                    {
                        // Close requests are skipped for all apps while the session is ending or
                        // Windows is shutting down; apps that are not running are only traced.
                        if (service != null && !LifetimeManagement.SessionIsEnding && !windowsShuttingDown)
                        {
                            if (item.SaveActivator)
                            {
                                Trace(TraceEventType.Information, "SendNotifyCloseToAllProcesses: request that {0} closes", item.HideDisk);
                                service.DisableBitmap(item.HideDisk);
                            }
                            else
                            {
                                Trace(TraceEventType.Information, "SendNotifyCloseToAllProcesses: {0} is not running so not sending close", item.HideDisk);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Trace(TraceEventType.Error, "SendNotifyCloseToAllProcesses: exception sending stack dump request: {0}", e);
                    }
                }
            }
            catch (Exception e)
            {
                Trace(TraceEventType.Error, "SendNotifyCloseToAllProcesses: Failed with exception: {0}", e);
            }
        }

        // Kill them off one way or another.
        private void KillAllProcesses()
        {
            foreach (var item in GetMonitors())
            {
                try
                {
                    // Each disposal has its own try block, so the remaining monitors are still
                    // disposed after one fails.
                    item.Dispose();    // The icing.
                }
                catch (Exception e)
                {
                    Trace(TraceEventType.Error, "KillAllProcesses: exception disposing process: {0}", e);

                }
            }
        }

        #endregion

        #region IDisposable Interface

        // Stop everything, including the remote sequencers.
        public void Dispose()
        {
            // Unlike the stop inside UpdateSelection, this one also asks remote sequencers to exit
            // when this machine runs the Synergy client.
            InsertAspect(false, true, false);
        }

        #endregion

        public void IncreaseMemory(string firstProgName)
        {
            // The name is stored before the lock, so a later UpdateSelection passes it to
            // IncreaseSelection; if a service already exists it is also given the name now.
            this.firstProgName = firstProgName;
            lock (this)
            {
                service?.SaveActivator(this.firstProgName);
            }
        }

    }
}
