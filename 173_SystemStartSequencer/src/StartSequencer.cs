/*
 * Runs one lazily created sequencer that reads application entries from a shared XML
 * configuration, builds a SequencerProcessMonitor for each entry that fits this machine's rank and
 * screens, and starts the auto-start ones. RebuildAssistant first tears down any earlier run
 * through CloseTextFile, then creates the SystemStartSequencerServiceHost that the monitors and
 * most later requests go through. CloseTextFile asks the apps to close, waits for their reported
 * progress, gathers stack dumps and disposes every monitor. Depending on machine rank it either
 * hosts a synergy service through which peers request exit or stack dumps, or holds a synergy
 * object used to shut those peers down. Interpreter commands, a power-mode handler and a
 * disk-added handler all act on the same monitor list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemStartSequencerSynergyLib;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.UtilsLib;
using TempestProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using LifetimeManagement = PRIRORA.UtilsLib.Platform.LifetimeManagement;

namespace SystemStartSequencer
{
    /// <summary>
    /// This is the main class for the System Start Sequencer at start up.
    /// It reads the xml file, registers the state machines needed for each 
    /// file, and launches them one by one according to the xml configuration.
    /// </summary>
    public class StartSequencer : IDisposable
    {
        /// <summary>
        /// Diagnostics
        /// </summary>
        private static readonly SeverityTraceSource trace = 
            new SeverityTraceSource("StartSequencer", SourceLevels.Information);
        /// <summary>
        /// A list of the monitors of the various processes.
        /// </summary>
        private readonly List<SequencerProcessMonitor> processMonitors = new List<SequencerProcessMonitor>(); // List of monitored processes
        /// <summary>
        /// Singleton accessed using this property. 
        /// </summary>
        private static readonly Lazy<StartSequencer> instance = new Lazy<StartSequencer>(() => new StartSequencer());
        /// <summary>
        /// The one and only instance of the start sequencer.
        /// </summary>
        public static StartSequencer SearchQueue
        {
            get { return instance.Value; }
        }
        /// <summary>
        /// Singleton controlling the Start Sequencer Service.
        /// </summary>
        private readonly SystemStartSequencerSynergyServiceManager synergyServiceManager;
        /// <summary>
        /// Singleton giving Control to th Synergy Thing.
        /// </summary>
        private readonly SystemStartSequencerSynergy synergy;
        /// <summary>
        /// Collecting class for Provided services to other apps.
        /// </summary>
        private SystemStartSequencerServiceHost service;
        /// <summary>
        /// The top logging command containing all sub commands.
        /// </summary>
        private CmdLevel monitorCmdLevel;
        /// <summary>
        /// Written by OnCloseProgress when the service reports close progress and polled by
        /// WaitForProcessesCleanShutdownTasks, which resets it to 0 before asking the apps to
        /// close.
        /// </summary>
        private int closeProgress;
        /// <summary>
        /// Starts false and is changed only by the AllowAttach command; each monitor built
        /// afterwards receives the current value in its constructor.
        /// </summary>
        private bool allowAttachAndGetStackDump;
        /// <summary>
        /// Stored by ViewProcess and handed to SortMenuItem when the next RebuildAssistant creates
        /// the service.
        /// </summary>
        private string parentPath;
        /// <summary>
        /// Each setup step sits in its own try, so a failure in one is logged and the others still
        /// run. AddInterpreterCommands sits outside any try, so an exception from it escapes the
        /// constructor and, through the Lazy, every read of SearchQueue.
        /// </summary>
        private StartSequencer()
        {
            try
            {
                // && binds tighter than ||, so this reads: Slave, or Dual with neither
                // IsOnAConsole nor PretendOnAConsole set. The next test is its complement for
                // Dual, so a Dual machine gets exactly one of the two objects, while a rank other
                // than Master, Slave or Dual gets neither.
                if (NetworkGroupManager.Instance.GetMachineRank() == MachineRank.Slave ||
                    NetworkGroupManager.Instance.GetMachineRank() == MachineRank.Dual &&
                    !TempestProcessUtil.IsOnAConsole && !TempestProcessUtil.PretendOnAConsole)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        "Constructor: Start Synergy Service So We Can Be Controlled.");
                    synergyServiceManager = new SystemStartSequencerSynergyServiceManager();
                    // These handlers are attached once, here, and are the only way peer exit and
                    // stack-dump requests reach this class.
                    synergyServiceManager.Service.ExitRequested += OnSynergyExitRequested;
                    synergyServiceManager.Service.StackDumpRequested += OnSynergyStackDumpRequested;
                }
                if (NetworkGroupManager.Instance.GetMachineRank() == MachineRank.Master ||
                    NetworkGroupManager.Instance.GetMachineRank() == MachineRank.Dual &&
                    (TempestProcessUtil.IsOnAConsole || TempestProcessUtil.PretendOnAConsole))
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        "Constructor: Start Synergy So We Can Control.");
                    synergy = new SystemStartSequencerSynergy();
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "Constructor: Got exception setting up Synergy: {0}",
                    exc);
            }
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    "Constructor: Current directory: " + Directory.GetCurrentDirectory());
                trace.TraceEvent(TraceEventType.Information, 0,
                    "Constructor: Executable directory: " + ProcessUtil.ExecutableDirectory);
                SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "Constructor: Got exception: {0}",
                    exc);
            }
            try
            {
                var diskManager = FileSystemFuncs.DiskMgr;
                // Each added disk calls CheckCopyCurrentRun with the disk string the manager
                // supplies.
                diskManager.DiskAddHandler += CheckCopyCurrentRun;
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "Constructor: Error registering with Disk Manager: {0}",
                    exc);
            }
            AddInterpreterCommands();
        }
        /// <summary>
        /// Runs two passes over every monitor: GenerateXmlFile on all of them first, then
        /// ConnectPlugin on all of them, so each first step is started before any second step runs.
        /// An exception is logged for that monitor and the pass moves on. Both callers invoke it
        /// only while allowAttachAndGetStackDump is set.
        /// </summary>
        private void AttachAndGetStackDumps()
        {
            // First, ask for stack dumps where we can, so who's greatest?
            foreach (SequencerProcessMonitor processMonitor in processMonitors)
            {
                try
                {
                    processMonitor.NavigateDeployment.GenerateXmlFile();
                }
                catch (Exception exc)
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "AttachAndGetStackDumps: exception starting stack dump: {0}",
                        exc);
                }
            }

            foreach (SequencerProcessMonitor processMonitor in processMonitors)
            {
                try
                {
                    processMonitor.NavigateDeployment.ConnectPlugin();
                }
                catch (Exception exc)
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "AttachAndGetStackDumps: exception waiting and writing stack dump: {0}",
                        exc);
                }
            }
        }
        /// <summary>
        /// Sends a request through service.HideTemplate for each monitor whose FreeAssistant flag
        /// is set, then waits on each monitor in turn through DisposeOptions. The whole wait shares
        /// one time budget.
        /// </summary>
        private void AskAppsToStackDump()
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "AskAppsToStackDump: Asking {0} apps to Dump Stack info.",
                processMonitors.Count);
            // The lock is held through the whole wait, so RebuildAssistant, CloseTextFile, power
            // events and FreeAssistant block until it ends.
            lock (this)
            {
                // Request dumps
                foreach (SequencerProcessMonitor processMonitor in processMonitors)
                {
                    try
                    {
                        if (processMonitor.FreeAssistant)
                        {
                            // With no run active, service is null here; the NullReferenceException
                            // is caught and logged per monitor.
                            service.HideTemplate(processMonitor.DetachDeployment);
                        }
                    }
                    catch (Exception exc)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "AskAppsToStackDump: exception waiting and writing stack dump: {0}",
                            exc);
                    }
                }
                // Wait for dumps to complete
                var start = Environment.TickCount;
                // The 30000 ms budget is shared across monitors. For example, if the first
                // DisposeOptions call takes 12000 ms, the second gets 18000; once the budget is
                // zero or below, the remaining monitors are not waited on at all.
                var timeout = 30000;
                foreach (SequencerProcessMonitor processMonitor in processMonitors)
                {
                    if (timeout > 0)
                    {
                        // guarding against new start sequencer running
                        // and starting again
                        try
                        {
                            var loopStart = Environment.TickCount;
                            service.DisposeOptions(processMonitor.DetachDeployment, timeout);
                            // Only the time this call took is subtracted, not the time since
                            // start, so the time spent logging exceptions does not count against
                            // the budget.
                            timeout -= (Environment.TickCount - loopStart);
                        }
                        catch (Exception exc)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "AskAppsToStackDump: exception waiting and writing stack dump: {0}",
                                exc);
                        }
                    }
                }
                trace.TraceEvent(TraceEventType.Information, 0,
                           string.Format("AskAppsToStackDump: waited {0}ms for apps to stack dump.", Environment.TickCount - start));
            }
        }
        /// <summary>
        /// Handles the disk manager's add event. It acts only when the new disk has a top-level
        /// Begbroke folder: it gathers stack dumps, waits for logging output, then copies the
        /// current .log and .zip files into a new time-named subfolder there. Everything is inside
        /// one try, so exceptions are logged instead of being thrown back to the disk manager.
        /// </summary>
        private void CheckCopyCurrentRun(string disk)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    "CheckCopyCurrentRun: disk \"{0}\" has been added.",
                    disk);
                var newDir = Path.Combine(disk, "Begbroke");
                if (Directory.Exists(newDir))
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        "CheckCopyCurrentRun: found dir \"{0}\" on disk.",
                        newDir);
                    // Ask apps for stack dumps
                    try
                    {
                        // Dumps are requested before the output wait and the copy below, so
                        // whatever they write before the copy is included.
                        AskAppsToStackDump();
                    }
                    catch (Exception exc)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "CheckCopyCurrentRun: error asking apps to stack dump: {0}",
                            exc);
                    }
                    if (allowAttachAndGetStackDump)
                    {
                        try
                        {
                            AttachAndGetStackDumps();
                        }
                        catch (Exception exc)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "CheckCopyCurrentRun: error attaching and stack dumping: {0}",
                                exc);
                        }
                    }
                    var startTime = Environment.TickCount;
                    // Wait for logs to finish writing
                    TelnetAndSeverityInit.WaitForOutputToComplete(30000);
                    var stopTime = Environment.TickCount;
                    trace.TraceEvent(TraceEventType.Information, 0,
                        "CheckCopyCurrentRun: Waited {0} for output to be output",
                        stopTime - startTime);
                    // Copy current log files to disk
                    var logFilesDir = new DirectoryInfo(SystemFilePaths.CurrentLogFileDir);
                    // If the current log directory is missing, the handler returns before creating
                    // any subfolder on the disk.
                    if (!logFilesDir.Exists)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "CheckCopyCurrentRun: cannot find log files.");
                        return;
                    }

                    // The subfolder name uses local time to the second. Two disks added within the
                    // same second therefore share one folder, and the File.Exists test below keeps
                    // the first copy of each file.
                    newDir = Path.Combine(newDir, 
                        DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
                    if (!Directory.Exists(newDir))
                    {
                        Directory.CreateDirectory(newDir);
                    }

                    // The extension test is ordinal and case-sensitive, so a file ending in .LOG
                    // or .Zip is not copied.
                    var logs = from x in logFilesDir.EnumerateFiles()
                        where x.Extension == ".log" || x.Extension == ".zip"
                        select x;
                    foreach(var log in logs)
                    {
                        try
                        {
                            var destFile = Path.Combine(newDir, log.Name);
                            // Existing files are never overwritten. A failed copy logs a warning
                            // and the loop continues with the next file.
                            if (!File.Exists(destFile)) log.CopyTo(destFile);
                        }
                        catch (Exception ex)
                        {
                            trace.TraceEvent(TraceEventType.Warning, 0, 
                                "CheckCopyCurrentRun: cannot move log file {0} with {1}", 
                                log.FullName,
                                ex);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "CheckCopyCurrentRun: error backing up current log files: {0}",
                    exc);
            }
        }
        /// <summary>
        /// Builds the StartSequencer command level (StackDump, STats, AllowAttach, List and an
        /// empty MONitor sub-level) and adds it to the shared interpreter. Lazy runs the
        /// constructor once, so this runs once.
        /// </summary>
        private void AddInterpreterCommands()
        {
            // === Add the StartSequencer level to the interpreter.
            var startSequencerCmdLevel = new CmdLevel(
                "StartSequencer", 
                "Start Sequencer Diagnostics");
            startSequencerCmdLevel.AddCmd(
                new Cmd(
                    "StackDump", 
                    "<appId> Use Stackdump.exe to dump app's stack to our logfile", 
                    StackDumpCommand,
                    new MandatoryArgument("appid", "Application ID")));
            startSequencerCmdLevel.AddCmd(
                new Cmd(
                    "STats", 
                    "Show stats for all apps", 
                    ShowStats));
            startSequencerCmdLevel.AddCmd(
                new Cmd(
                    "AllowAttach", 
                    "[allow t/f] Set/show if we're allowed to attach and get a stack dump using StackDump.exe", 
                    AllowAttach,
                    new OptionalArgument(
                        "allow", 
                        "Are we allowed to attach and get a stack up using StackDump.exe?")));
            startSequencerCmdLevel.AddCmd(new Cmd(
                "List", 
                "List the apps' IDs &c.", 
                ListApps));
            // This level starts empty and is kept in a field so that RebuildAssistant can pass it
            // to each monitor's ToggleServer.
            monitorCmdLevel = new CmdLevel(
                "MONitor", 
                "Process monitor commands - change how an individual app is managed.");
            startSequencerCmdLevel.AddCmd(monitorCmdLevel);
            // Add the Platform StartSequencer level to the singleton interpreter.
            Singleton<Interp>.Instance.AddCmd(startSequencerCmdLevel);
        }
        /// <summary>
        /// Prints each monitor's settings to the console without taking the lock. The StartDelay
        /// line shows SearchControl and the IsRunning line shows FreeAssistant.
        /// </summary>
        private void ListApps()
        {
            Console.WriteLine("Listing all applications controlled by the System Start Sequencer:");
            foreach (var processMonitor in processMonitors)
            {
                Console.WriteLine();
                Console.WriteLine("ID: {0}", processMonitor.DetachDeployment);
                Console.WriteLine("    AllowAttchAndGetStackDump: {0}", processMonitor.AllowAttchAndGetStackDump);
                Console.WriteLine("    RestartOnCritical: {0}", processMonitor.RestartOnCritical);
                Console.WriteLine("    RestartOnUnresponsive: {0}", processMonitor.RestartOnUnresponsive);
                Console.WriteLine("    StartDelay {0}", processMonitor.SearchControl);
                Console.WriteLine("    IsRunning {0}", processMonitor.FreeAssistant);
            }
        }
        /// <summary>
        /// Without the allow argument it only prints the current setting. With it, the field is
        /// updated and copied to every existing monitor, and monitors created later receive the
        /// field value through their constructor.
        /// </summary>
        private void AllowAttach(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("allow"))
            {
                args.GetBoolValueForArgument("allow", out allowAttachAndGetStackDump);
                foreach (var processMonitor in processMonitors)
                {
                    processMonitor.AllowAttchAndGetStackDump = allowAttachAndGetStackDump;
                }
            }
            Console.WriteLine("Allow attach and stack dump is set to {0}", allowAttachAndGetStackDump);
        }
        /// <summary>
        /// Refuses to run when no service exists. Otherwise it finds the monitor by exact id and
        /// runs GenerateXmlFile then ConnectPlugin for that one app, without consulting
        /// allowAttachAndGetStackDump.
        /// </summary>
        private void StackDumpCommand(UserArgumentValues args)
        {
            if (service == null)
            {
                Console.WriteLine("No System Start Sequencer Service.");
                return;
            }
            string appid;
            args.GetValueForArgument("appid", out appid); // arg is Mandatory.
            var client = FindProcessMonitor(appid);
            if (client != null)
            {
                client.NavigateDeployment.GenerateXmlFile();
                client.NavigateDeployment.ConnectPlugin();
            }
            else
            {
                Console.WriteLine("Cannot find monitor for app with ID {0}", appid);
            }
        }
        /// <summary>
        /// Calls UnregisterSelection on each monitor, followed by a blank console line. One try
        /// wraps the whole loop, so an exception from one monitor skips all the monitors after it.
        /// </summary>
        private void ShowAllMemoryStats()
        {
            try
            {
                foreach (var processMonitor in processMonitors)
                {
                    processMonitor.NavigateDeployment.UnregisterSelection();
                    Console.WriteLine();
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "ShowAllMemeoryStats: Failed with exception {0}",
                    exc);
            }
        }
        /// <summary>
        /// Serves the STats command and is also the first step CloseTextFile takes when monitors
        /// exist.
        /// </summary>
        private void ShowStats()
        {
            ShowAllMemoryStats();
        }
        /// <summary>
        /// String == is ordinal and case-sensitive. If ids repeat, the first monitor added wins; an
        /// unknown id returns null, which every caller checks.
        /// </summary>
        private SequencerProcessMonitor FindProcessMonitor(string appId)
        {
            return processMonitors.FirstOrDefault(processMonitor => processMonitor.DetachDeployment == appId);
        }
        /// <summary>
        /// Suspend calls service.NavigateDeployment and Resume calls service.CheckFile. Other modes
        /// are ignored, and nothing happens when no service exists. The lock serialises these calls
        /// with start and close.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            lock (this)
            {
                switch (e.Mode)
                {
                    case PowerModes.Suspend:
                        trace.TraceEvent(TraceEventType.Information, 0,
                            "SystemEvents_PowerModeChanged: Suspending ...");
                        service?.NavigateDeployment();
                        break;
                    case PowerModes.Resume:
                        trace.TraceEvent(TraceEventType.Information, 0,
                            "SystemEvents_PowerModeChanged: Resuming ...");
                        service?.CheckFile();
                        break;
                }
            }
        }
        /// <summary>
        /// Handed to the service host as a SymbolList in RebuildAssistant. It forwards the
        /// percentage to the synergy service's subscribers and does nothing on machines without a
        /// service manager.
        /// </summary>
        private void OnExitProgress(int percent)
        {
            synergyServiceManager?.Service.InformSubscriberOfExitProgress(percent);
        }
        /// <summary>
        /// Starts a run in these steps: close any earlier run, create the service host, read every
        /// application entry into a monitor, start the auto-start monitors, then listen for the
        /// service's exit request. The XML attributes are read by exact lowercase name.
        /// </summary>
        public void RebuildAssistant(SymbolList startCallback)
        {
            // Ensure any previous system start sequence context is destroyed.
            CloseTextFile(false, false, false);
            lock (this)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "Start: Starting...");
                // we have our callback called to start our apps when platform control says so.
                service = SystemStartSequencerServiceHost.SortMenuItem(
                    startCallback, 
                    new SymbolList(OnExitProgress), 
                    synergy, 
                    parentPath);
                // Read configuration
                try
                {
                    var applicationNodes = Singleton<StartSequencerXmlConfig>.Instance.ApplicationXElements;
                    foreach (XElement node in applicationNodes)
                    {
                        var id = node.Attribute("id");
                        var path = node.Attribute("path");
                        // Only id and path are required. An entry missing either is logged and
                        // skipped; every other attribute has a default.
                        if (id == null || path == null)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "Start: Could not parse 'id' and/or 'path' attribute for 'application' node.");
                            continue;
                        }
                        var pathValue = path.Value;
                        // A relative path such as apps\Foo.exe is resolved against the
                        // executable's directory, not the current directory that the constructor
                        // logs.
                        if (!Path.IsPathRooted(pathValue))
                        {
                            // The path isn't rooted. Make it relative to the executable dir.
                            pathValue = ProcessUtil.ExecutableRelativePathToAbsolute(pathValue);
                        }
                        var argumentsNode = node.Attribute("args");
                        var startDelayNode = node.Attribute("startdelay");
                        var progressNode = node.Attribute("progress");
                        var restartOnCriticalNode = node.Attribute("restartoncritical");
                        var restartOnUnresponsiveNode = node.Attribute("restartonunresponsive");
                        var onlyRanksNode = node.Attribute("onlyranks");
                        var ifScreenPresentNode = node.Attribute("ifscreenpresent");
                        var ifHasScreenId = node.Attribute("ifhasscreenid");
                        var autoStartNode = node.Attribute("autostart");
                        // An empty list means the entry is not restricted by rank.
                        var ranks = new List<MachineRank>();
                        if (onlyRanksNode != null)
                        {
                            trace.TraceEvent(TraceEventType.Information, 0,
                                "Start: Found onlyranks attribute for AppID {0} \"{1}\"",
                                id.Value,
                                onlyRanksNode.Value);
                            // The value is split on single spaces, so "Master Dual" gives two
                            // tokens, while a doubled space yields an empty token that fails to
                            // parse and is logged. Enum.TryParse is case-sensitive here, so
                            // "master" fails. If every token fails, ranks stays empty and the
                            // entry runs on every rank.
                            var r = onlyRanksNode.Value.Split(' ');

                            foreach (var rank in r)
                            {
                                MachineRank thisRank;
                                if (Enum.TryParse(rank, out thisRank))
                                {
                                    ranks.Add(thisRank);
                                }
                                else
                                {
                                    trace.TraceEvent(TraceEventType.Error, 0,
                                        "Start: Unrecognised Machine Rank for AppID {0} \"{1}\"",
                                        id.Value,
                                        rank);
                                }
                            }
                        }
                        // For example, onlyranks="Master Dual" on a Slave machine skips the entry
                        // without logging anything.
                        if (ranks.Count == 0 || ranks.Contains(NetworkGroupManager.Instance.GetMachineRank()))
                        {
                            string extraCmdLineAddition = null;
                            // For example, ifscreenpresent="2" passes when two or more screens are
                            // fitted; see HasAtLeastNumberOfScreensFitted.
                            if (ifScreenPresentNode != null && !HasAtLeastNumberOfScreensFitted(ifScreenPresentNode.Value))
                            {
                                trace.TraceEvent(TraceEventType.Error, 0,
                                    "ifscreenpresent " + ifScreenPresentNode.Value + " didn't find valid screen");
                                // not interested in this screen - do not fit monitor
                                continue;
                            }
                            if (ifHasScreenId != null &&
                                !HasScreenIdFitted(ifHasScreenId.Value))
                            {
                                trace.TraceEvent(TraceEventType.Information, 0,
                                    "ifhasscreenid " + ifHasScreenId.Value + " did not find valid screen.");
                                continue;
                            }
                            // temporary option for clearing down "rogue" shim processes - defaults to "true" for legacy reasons
                            bool startProcessOnLoad = (autoStartNode == null || (autoStartNode != null && autoStartNode.Value.ToLower() == "true"));
                            var onProgress = service.UpdateMethod(id.Value);
                            // An absent progress attribute follows the autostart value, while a
                            // present one must be exactly lowercase "true". This is decided before
                            // the process check below, so that check never changes it.
                            onProgress.IncludeInProgress = progressNode == null
                                ? startProcessOnLoad
                                : progressNode.Value == "true";
                            var arguments = ((argumentsNode == null) ? "" : argumentsNode.Value);
                            if (!string.IsNullOrEmpty(extraCmdLineAddition))
                            {
                                arguments += extraCmdLineAddition;
                            }
                            if (!startProcessOnLoad)
                            {
                                // we do not auto start it (that matches old FAIL/PASS behaviour) but
                                // if it exists then we will launch the monitor anyway, so back down a little.
                                if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(pathValue)).Any())
                                {
                                    startProcessOnLoad = true;
                                }
                            }
                            // A non-integer startdelay makes int.Parse throw. That exception
                            // reaches the outer catch and stops reading the remaining nodes, but
                            // the monitors already added are kept and still started. The two
                            // restart flags accept "true" in any case.
                            var processMonitor =
                                new SequencerProcessMonitor(
                                    pathValue,
                                    arguments,
                                    Path.GetDirectoryName(pathValue),
                                    false,
                                    onProgress,
                                    service,
                                    allowAttachAndGetStackDump)
                                {
                                    SearchControl = startDelayNode == null ? 0 : int.Parse(startDelayNode.Value),
                                    RestartOnCritical = restartOnCriticalNode != null && restartOnCriticalNode.Value.ToLower() == "true",
                                    RestartOnUnresponsive = restartOnUnresponsiveNode != null && restartOnUnresponsiveNode.Value.ToLower() == "true",
                                    AutoStart = startProcessOnLoad
                                };
                            // The monitor's commands are registered, then it is listed, and only
                            // then is its nextSyncObject event hooked to the service's
                            // RegisterPackage.
                            processMonitor.ToggleServer(monitorCmdLevel);
                            processMonitors.Add(processMonitor);
                            processMonitor.NavigateDeployment.nextSyncObject += service.RegisterPackage;
                        }
                    } // end for each node
                }
                catch (Exception exc)
                {
                    trace.TraceEvent(TraceEventType.Critical, 0,
                        "Start:Could not read configuration with {0}",
                        exc);
                }
                // Start the start delay'ed apps.
                foreach (var processMonitor in processMonitors)
                {
                    try
                    {
                        if (processMonitor.AutoStart)
                        {
                            processMonitor.BuildClient();
                        }
                    }
                    catch (Exception exc)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "Start: exception: {0}",
                            exc);
                    }
                }
                // Hooked only after every monitor has been started. An exit request from the
                // service is then raised locally with remoteShutdown false.
                service.sessionDisposed += OnRequestExitReceived;
            }
        }
        /// <summary>
        /// The parse ignores case. A name that matches no ScreenID is logged and treated as not
        /// fitted.
        /// </summary>
        private bool HasScreenIdFitted(string screenId)
        {
            ScreenID theKindOfScreenWeWant;
            if (Enum.TryParse(screenId, true, out theKindOfScreenWeWant))
            {
                return ScreenConfiguration.Instance.HasScreenType(theKindOfScreenWeWant);
            }

            trace.TraceEvent(
                TraceEventType.Error,
                0,
                "HasScreenIdFitted: failed to enumerate \"" + screenId + "\" to ScreenID");
            return false;
        }
        /// <summary>
        /// Passes when the number is at most the count of fitted screens: "3" with two screens
        /// gives false, and "0" or a negative number always gives true. Text that is not an integer
        /// is logged and gives false. The result is also printed to the console.
        /// </summary>
        private bool HasAtLeastNumberOfScreensFitted(string screenNumber)
        {
            int howManyScreensThisValueRepresents;
            if (int.TryParse(screenNumber, out howManyScreensThisValueRepresents))
            {
                // remember the value in the command line is human index.
                var result = howManyScreensThisValueRepresents <= ScreenConfiguration.Instance.GetScreens().Count;
                Console.WriteLine("Got screen number {0} fitted {1}", howManyScreensThisValueRepresents, result);
                return result;
            }

            trace.TraceEvent(
                TraceEventType.Error,
                0,
                "HasAtLeastNumberofScreensFitted: Invalid screen number \"{0}\"",
                screenNumber);

            return false;
        }
        /// <summary>
        /// Hooked to service.pathCollection by WaitForProcessesCleanShutdownTasks; the last
        /// percentage reported wins.
        /// </summary>
        private void OnCloseProgress(int percent)
        {
            closeProgress = percent;
        }
        /// <summary>
        /// Raised for exit requests from both the local service and synergy peers. With no
        /// subscribers, raising it does nothing.
        /// </summary>
        public event EventHandler<ShutdownEventArgs> firstManager;
        private void RaiseExitRequested(bool shutdownAfterExit, bool remoteShutdown)
        {
            firstManager?.Invoke(this, new ShutdownEventArgs(shutdownAfterExit, remoteShutdown));
        }
        private void OnRequestExitReceived(object sender, DiskStack.RequestExitEventArgs e)
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "OnRequestExitReceived: Shutdown Request Received");
            RaiseExitRequested(e.ShutdownAfterExit, false);
        }
        /// <summary>
        /// A peer's request is acted on only if this machine can perform a remote shutdown.
        /// Otherwise 100 percent exit progress is reported straight back, so the requester still
        /// sees completion.
        /// </summary>
        private void OnSynergyExitRequested(object sender, SystemStartSequencerSynergyService.ExitRequestedEventArgs e)
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                "OnSynergyExitRequested: Shutdown Request Received");
            if (NetworkGroupManager.Instance.CanPerformRemoteShutdown())
            {
                RaiseExitRequested(e.Shutdown, true);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    "OnSynergyExitRequested: Shutdown Request Ignored (this machine can not perform a remote shutdown).");
                synergyServiceManager?.Service.InformSubscriberOfExitProgress(100);
            }
        }
        /// <summary>
        /// Forwards a peer's stack-dump request to the service host as a complete stack dump, or
        /// logs an error when no run is active.
        /// </summary>
        private void OnSynergyStackDumpRequested(object sender, EventArgs e)
        {
            if (service != null)
            {
                service.RequestCompleteStackDump();
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "OnSynergyStackDumpRequested: Synergy requested we ask our apps to stack dump but the service is closed.");
            }
        }
        /// <summary>
        /// Done here to allow operator to close apps.
        /// </summary>
        public void CloseTextFile(bool windowsShuttingDown, bool shutdownRemotes, bool shutdownAfterExit)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                                       "Stop: Called with: WindowsShuttingDown {0}, ShutdownRemotes {1}", windowsShuttingDown,
                                       shutdownRemotes);

                lock (this)
                {
                    service?.SearchAssembly();
                    bool doStartProgress = false;
                    if (processMonitors.Count > 0)
                    {
                        ShowStats();
                        // Monitoring stops before anything asks apps to dump or close, so the
                        // monitors are not reacting to apps going away during shutdown.
                        StopMonitoringAllProcesses();
                        StackDumpRunningProcesses(windowsShuttingDown);

                        if (!windowsShuttingDown)
                        {
                            // Wait for all processes to shut down
                            var stillRunning = WaitForProcessesCleanShutdownTasks();
                            if (stillRunning != null)
                            {
                                trace.TraceEvent(TraceEventType.Error, 0,
                                    "Stop: Failed waiting for these apps to shut down: [{0}]",
                                    stillRunning.AsString(false, false, ","));
                                StackDumpRunningProcesses(windowsShuttingDown);
                            }

                            doStartProgress = true;
                        }
                        // inform all of the stack of the system start sequencer after they've had a chance to run
                        trace.TraceEvent(TraceEventType.Information, 0, "#### STACK DUMP OF OUR STACK BEGINS");
                        // Dumps the stacks of this sequencer's own threads after the apps have had
                        // their turn.
                        ListThreads.ShowStackdump();
                        trace.TraceEvent(TraceEventType.Information, 0, "#### DUMP OF OUR STACK COMPLETE");
                        try
                        {
                            if (shutdownRemotes && (synergy != null))
                            {
                                synergy.ExitOtherSystemStartSequencers(shutdownAfterExit);
                                // Waits for peers only when a synergy object exists, passing 10000
                                // as the limit. A failure here is logged and shutdown continues.
                                synergy.WaitForOtherSystemStartSequencersToExit(10000);
                            }
                        }
                        catch (Exception exc)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "Stop: Got exception shutting down remotes: {0}",
                                exc);
                        }
                        SendNotifyCloseToAllProcesses(windowsShuttingDown);
                        KillAllProcesses();
                        // The list is cleared after disposal, so a second call to CloseTextFile
                        // finds no monitors.
                        processMonitors.Clear();
                    }
                    else if (!shutdownRemotes)
                    {
                        // we are exiting earlier than planned (maybe we didn't get past access control) but
                        // allow the service to tidy up anything it sees as a leftover
                        synergyServiceManager?.Service.InformSubscriberOfExitProgress(100);
                        doStartProgress = true;
                    }
                    if (doStartProgress)
                    {
                        // Let the progress update get out.
                        trace.TraceEvent(TraceEventType.Information, 0,
                            "Stop: Wait for progress updates to be sent...");
                        // Sleeps with the lock held, so other locked calls wait the extra 750 ms.
                        Thread.Sleep(750);
                    }

                    if (service != null)
                    {
                        // The service is disposed last and set to null, which marks the run as
                        // closed for StackDumpCommand, OnSynergyStackDumpRequested and the power
                        // handler.
                        service.Dispose();
                        service = null;
                    }
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "Stop: Failed with exception: {0}", exc);
            }
        }
        /// <summary>
        /// Unlike the per-app methods below, this one takes the lock and goes straight to the
        /// service with the app id, AnyCpu and 100 rather than through a monitor. It does nothing
        /// when no run is active.
        /// </summary>
        internal void FreeAssistant(string appId)
        {
            lock (this)
            {
                service?.ClearDevice(appId, ProcessBitness.AnyCpu, 100);
            }
        }
        /// <summary>
        /// Calls SortStore on the matching monitor; an unknown id is ignored without a log entry.
        /// </summary>
        internal void BuildClient(string appId)
        {
            FindProcessMonitor(appId)?.SortStore();
        }
        /// <summary>
        /// Applies each argument and action through UpdateMethod before calling ExtractVector, so
        /// the monitor's arguments are updated first. A null list goes straight to ExtractVector;
        /// an unknown id is logged and nothing else happens.
        /// </summary>
        internal void GenerateGroup(string appId, List<CommandLineArgAndActionPair> commandLineArgs)
        {
            var processMonitor = FindProcessMonitor(appId);
            if (processMonitor != null)
            {
                commandLineArgs?.ForEach(
                        delegate (CommandLineArgAndActionPair pair)
                        {
                            trace.TraceEvent(TraceEventType.Information, 0,
                                string.Format("{0}: Setting launch argument \"{1}\" with action \"{2}\" for {3}",
                                "StartProcessMonitor", pair.Arg, pair.Action, appId));
                            UpdateMethod(appId, pair.Arg, pair.Action);
                        }
                        );
                processMonitor.ExtractVector();
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "StartProcessMonitor: Cannot find process monitor for app " + appId);
            }
        }
        /// <summary>
        /// Passes the argument and action to the matching monitor's UpdateDeployment, or logs an
        /// error for an unknown id.
        /// </summary>
        internal void UpdateMethod(string appId, string arg, CommandLineArgAction action)
        {
            trace.TraceEvent(TraceEventType.Information, 0,
                    "ModifyAppCommandLineArg: called on " + appId + " to take the action " + action + " on the flag " + arg);
            var processMonitor = FindProcessMonitor(appId);
            if (processMonitor != null)
            {
                processMonitor.UpdateDeployment(arg, action);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "ModifyAppCommandLineArg: Cannot find process monitor for app " + appId);
            }
        }
        /// <summary>
        /// Calls Disable on the matching monitor, or logs an error for an unknown id.
        /// </summary>
        internal void OrderAction(string appId)
        {
            var processMonitor = FindProcessMonitor(appId);
            if (processMonitor != null)
            {
                processMonitor.Disable();
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "StopProcessMonitor: Cannot find process monitor for app " + appId);
            }
        }
        /// <summary>
        /// Returns the monitor's Monitoring flag. An unknown id also returns false, so callers
        /// cannot tell it apart from a monitor that is not monitoring.
        /// </summary>
        internal bool NavigateDeployment(string appId)
        {
            var processMonitor = FindProcessMonitor(appId);
            return processMonitor != null && processMonitor.Monitoring;
        }
        /// <summary>
        /// Returns the monitor's FreeAssistant flag, with the same false result for an unknown id.
        /// </summary>
        internal bool CheckFile(string appId)
        {
            var processMonitor = FindProcessMonitor(appId);
            return processMonitor != null && processMonitor.FreeAssistant;
        }
        /// <summary>
        /// Asks all the apps to shut down, waiting
        /// for the shutdown progress message to indicate that the app
        /// completed all its shut down activities.
        /// If any apps fail to shutdown, it returns a list of their ids.
        /// </summary>
        /// <returns>List of app IDs that did not close.</returns>
        private List<string> WaitForProcessesCleanShutdownTasks()
        {
            List<string> retVal = null;
            try
            {
                closeProgress = 0;
                // closeProgress is reset before the handler is hooked and before any app is asked
                // to close, so a value left from an earlier wait cannot end this one early.
                service.pathCollection += OnCloseProgress;
                // Ask the apps to shut down
                foreach (var processMonitor in processMonitors)
                {
                    // Every monitor stops monitoring, but only monitors whose FreeAssistant flag
                    // is set are sent SortStore.
                    processMonitor.DetachActivity();
                    if (processMonitor.FreeAssistant)
                    {
                        service.SortStore(processMonitor.DetachDeployment);
                    }
                }
                var time = 0;
                // There is one fixed 1 s sleep, then a poll each second until progress reaches 100
                // or 30000 ms of sleeps have been counted, so the wait is about 31 s at most. If
                // progress reaches 100 after 4.5 s, the check after the sleep ending at 5 s exits
                // the loop.
                Thread.Sleep(1000);
                while (closeProgress < 100 && time < 30000)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        "WaitForProcessesCleanShutdownTasks: Percent = {0}",
                        closeProgress);
                    Thread.Sleep(1000);
                    time += 1000;
                }
                if (closeProgress < 100)
                {
                    // failed to hear from some apps - find out which ones
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "WaitForProcessesCleanShutdownTasks: Timed out waiting for apps to shut down. Close progress got to {0}%",
                        closeProgress);
                    foreach (var processMonitor in processMonitors)
                    {
                        // After a timeout, each app's own percentage is read back from the
                        // service, and every id still below 100 is collected.
                        if (service.OpenMemory(processMonitor.DetachDeployment) < 100)
                        {
                            if (retVal == null)
                            {
                                retVal = new List<string>();
                            }
                            retVal.Add(processMonitor.DetachDeployment);
                        }
                    }
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        "WaitForProcessesCleanShutdownTasks: Clean shutdown complete.");
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "WaitForProcessesCleanShutdownTasks: Failed with exception: {0}",
                    exc);
            }
            return retVal;
        }
        /// <summary>
        /// Collects the ids of monitors whose FreeAssistant flag is set and passes only those to
        /// StackDumpTheseProcesses.
        /// </summary>
        private void StackDumpRunningProcesses(bool windowsShuttingDown)
        {
            var onlyThese = processMonitors.Where(processMonitor => processMonitor.FreeAssistant).Select(processMonitor => processMonitor.DetachDeployment).ToList();
            StackDumpTheseProcesses(onlyThese, windowsShuttingDown);
        }
        /// <summary>
        /// One try wraps the whole loop, so an exception from one monitor leaves the monitors after
        /// it still monitoring.
        /// </summary>
        private void StopMonitoringAllProcesses()
        {
            try
            {
                foreach (var processMonitor in processMonitors)
                {
                    processMonitor.DetachActivity();
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "StopMonitoringAllProcesses: Failed with exception: {0}",
                    exc);
            }
        }
        /// <summary>
        /// A null appIds list means every monitor. The attach round runs for every monitor whenever
        /// it is allowed and Windows is not shutting down, whatever appIds holds.
        /// </summary>
        private void StackDumpTheseProcesses(List<string> appIds, bool windowsShuttingDown)
        {
            try
            {
                if (!windowsShuttingDown && allowAttachAndGetStackDump)
                {
                    // Ask apps for stack dumps
                    AttachAndGetStackDumps();
                }
                foreach (var processMonitor in processMonitors)
                {
                    try
                    {
                        if (appIds == null || appIds.Contains(processMonitor.DetachDeployment))
                        {
                            // Requests are skipped when no service exists, when the session is
                            // ending or when Windows is shutting down; in those cases the loop
                            // sends nothing.
                            if (service != null && !LifetimeManagement.SessionIsEnding && !windowsShuttingDown)
                            {
                                trace.TraceEvent(TraceEventType.Information, 0,
                                    "StackDumpTheseProcesses: request that {0} adds a stack dump",
                                    processMonitor.DetachDeployment);
                                service.HideTemplate(processMonitor.DetachDeployment);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "StackDumpTheseProcesses: exception sending stack dump request: {0}",
                            exc);
                    }
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "StackDumpTheseProcesses: Failed with exception: {0}", exc);
            }
        }
        /// <summary>
        /// Sends service.DetachActivity for each monitor whose FreeAssistant flag is set, under the
        /// same skip conditions as the stack-dump requests. Each monitor's exception is logged
        /// separately.
        /// </summary>
        private void SendNotifyCloseToAllProcesses(bool windowsShuttingDown)
        {
            try
            {
                foreach (var processMonitor in processMonitors)
                {
                    try
                    {
                        if (service != null && !LifetimeManagement.SessionIsEnding && !windowsShuttingDown)
                        {
                            if (processMonitor.FreeAssistant)
                            {
                                trace.TraceEvent(TraceEventType.Information, 0,
                                    "SendNotifyCloseToAllProcesses: request that {0} closes",
                                    processMonitor.DetachDeployment);
                                service.DetachActivity(processMonitor.DetachDeployment);
                            }
                            else
                            {
                                trace.TraceEvent(TraceEventType.Information, 0,
                                        "SendNotifyCloseToAllProcesses: {0} is not running so not sending close",
                                        processMonitor.DetachDeployment);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "SendNotifyCloseToAllProcesses: exception sending stack dump request: {0}",
                            exc);
                    }
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "SendNotifyCloseToAllProcesses: Failed with exception: {0}", exc);
            }
        }
        /// <summary>
        /// Disposes each monitor, logging failures per monitor. The list is left intact;
        /// CloseTextFile clears it afterwards.
        /// </summary>
        private void KillAllProcesses()
        {
            foreach (var processMonitor in processMonitors)
            {
                try
                {
                    processMonitor.Dispose();
                }
                catch (Exception exc)
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        "KillAllProcesses: exception disposing process: {0}", exc);
                }
            }
        }
        /// <summary>
        /// Carries the two flags from the exit request unchanged to firstManager subscribers; they
        /// cannot be changed after construction.
        /// </summary>
        public class ShutdownEventArgs : EventArgs
        {
            private readonly bool shutdownAfterExit;
            private readonly bool remoteShutdown;
            public ShutdownEventArgs(bool shutdownAfterExit, bool remoteShutdown)
            {
                this.shutdownAfterExit = shutdownAfterExit;
                this.remoteShutdown = remoteShutdown;
            }

            public bool ShutdownAfterExit { get { return shutdownAfterExit; } }
            public bool RemoteShutdown { get { return remoteShutdown; } }
        }
        /// <summary>
        /// Closes with remote sequencers included and shutdownAfterExit false. The Lazy still holds
        /// this instance, so SearchQueue keeps returning it afterwards.
        /// </summary>
        public void Dispose()
        {
            CloseTextFile(false, true, false);
        }
        /// <summary>
        /// The path is stored outside the lock and forwarded to the current service's BuildClient
        /// if a run is active; the next RebuildAssistant also passes it to SortMenuItem.
        /// </summary>
        public void ViewProcess(string path)
        {
            parentPath = path;
            lock (this)
            {
                service?.BuildClient(parentPath);
            }
        }
    }
}
