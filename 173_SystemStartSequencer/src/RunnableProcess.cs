/*
 * Starts one external program from a configured file name and argument string, or attaches to an
 * instance that is already running, then stops it and gathers diagnostics from it on request.
 * SortMenuItem is the entry point. It may first scan running instances for a trailing " -R" to
 * adopt the restarted state. It then asks NavigateIcon for processes with the same name whose
 * command line, read through WMI by ShowNode and ViewProcess, matches Arguments; it attaches to
 * the first match with SplitDrive, or otherwise starts or restarts through BuildClient. The
 * managed Process lives in activeCaption, which start, stop and attach change under lock(this).
 * GenerateXmlFile/ConnectPlugin and RemoveActivator/OpenPartition are start-then-wait pairs for a
 * stack dump and a GC dump, and each pair shares its helper-process fields, so the wait call must
 * follow its start call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib.Strings;

namespace SystemStartSequencer
{
    /// <summary>
    /// Owns at most one managed Process at a time in activeCaption. Stopping it through
    /// GenerateGroup raises nextSyncObject.
    /// </summary>
    public class RunnableProcess : DiskToken, IDisposable
    {
        /// <summary>
        /// Raised by OrderAction at the end of every GenerateGroup call, including calls that found
        /// nothing running.
        /// </summary>
        public event EventHandler nextSyncObject;

        /// <summary>
        /// Filters at Information level, so the Verbose messages from NavigateIcon and ShowNode are
        /// dropped unless their caller raises the verbosity.
        /// </summary>
        private static readonly SeverityTraceSource ls = new SeverityTraceSource("RunnableProcess", SourceLevels.Information);

        /// <summary>
        ///     This is the maximum number of ms to wait (milliseconds) for a process to be started / discovered.
        /// </summary>
        private const int firstManager = 5000;

        /// <summary>
        /// Milliseconds GenerateGroup waits for the process to exit by itself before it calls Kill.
        /// </summary>
        private const int pathCollection = 5000;

        /// <summary>
        /// Restart marker appended to Arguments. The leading space makes it a suffix that
        /// ClearPciture can split off the running process's arguments.
        /// </summary>
        private const string outputLength = " -R";

        public string WorkingDirectory { get; set; }
        public string FileName { get; private set; }
        private string Arguments { get; set; }
        private string ProcessName { get; set; }

        /// <summary>
        /// True only when a Process object is held, a start or attach has been recorded, and that
        /// process has not exited.
        /// </summary>
        public bool FreeAssistant
        {
            get
            {
                lock (this)
                {
                    if (activeCaption == null)
                    {
                        return false;
                    }

                    if (!sessionDisposed)
                    {
                        return false;
                    }

                    // Determine if the process has exited
                    return !activeCaption.HasExited;
                }
            }
        }

        /// <summary>
        /// Set to true after a successful Start or attach and only cleared in the constructor. It
        /// stays true after GenerateGroup, so SortMenuItem then takes the restart path instead of a
        /// first start.
        /// </summary>
        private bool sessionDisposed;

        /// <summary>
        /// The managed process, either created by BuildClient or adopted from
        /// Process.GetProcessesByName by SplitDrive; null when none is held.
        /// </summary>
        private Process activeCaption;

        /// <summary>
        /// Stack-dump helper process, alive from GenerateXmlFile until ConnectPlugin disposes it.
        /// pathToken holds the target's name for the log, and parentLog buffers the helper's output
        /// lines.
        /// </summary>
        private Process parentPath;

        private string pathToken;

        private List<string> parentLog;

        /// <summary>
        /// GC-dump helper process, alive from RemoveActivator until OpenPartition disposes it.
        /// childOptions holds the target's name for the log.
        /// </summary>
        private Process lockMap;

        private string childOptions;

        /// <summary>
        /// When true, the child's stdout and stderr are redirected and echoed to the console by
        /// CloseQueue and RemoveDockingPane.
        /// </summary>
        private readonly bool keywordsSet;

        /// <summary>
        /// Shared per-application state: it supplies the Restarted flag, the Id passed to the
        /// monitor, the ProcessBitness for stack dumps, and metrics printing.
        /// </summary>
        private readonly IApplicationState optionsInstance;

        public RunnableProcess(string optionsDisposed, string filterID, bool idDisposed, IApplicationState idToken)
        {
            FileName = optionsDisposed;
            Arguments = filterID;
            // The name used for every process lookup. For example, "C:\apps\Foo.exe" gives "Foo",
            // which is matched against Process.GetProcessesByName.
            ProcessName = Path.GetFileNameWithoutExtension(optionsDisposed);
            keywordsSet = idDisposed;
            optionsInstance = idToken;
            sessionDisposed = false;
        }

        /// <summary>
        ///     This method adds command line arg to args and logs it.
        /// </summary>
        /// <param name="optionsDisposed"></param>
        public void FormatClient(string optionsDisposed)
        {
            // The argument is space-prefixed before the duplicate test, so with Arguments "-a"
            // adding "-x" gives "-a -x". The test is a plain substring check on that
            // space-prefixed text.
            optionsDisposed = " " + optionsDisposed;
            // check for trailing space - it may not be there, but we need it so it must be added with our arg
            if (!Arguments.Contains(optionsDisposed)) // prevent duplicate arguments
            {
                Arguments = Arguments + optionsDisposed;
            }

            ls.TraceEvent(TraceEventType.Information, 0, "SetCommandLineArg: Added command line arg" + optionsDisposed + " to start up command line arguments, they are now " + Arguments);
        }

        /// <summary>
        ///     This method removes command line arg and logs it.
        /// </summary>
        /// <param name="optionsDisposed"></param>
        public void EnableXmlFile(string optionsDisposed)
        {
            optionsDisposed = " " + optionsDisposed;
            if (Arguments.Contains(optionsDisposed))
            {
                // Replace removes every occurrence of the space-prefixed text, not just the first.
                Arguments = Arguments.Replace(optionsDisposed, "");
            }

            ls.TraceEvent(TraceEventType.Information, 0, "RemoveCommandLineArg: Removed command line arg" + optionsDisposed + " from start up command line arguments, they are now " + Arguments);
        }

        /// <summary>
        /// Prints each field on its own line behind the given prefix, then has the application
        /// state print its metrics with two more spaces of indent.
        /// </summary>
        public void CloseTextFile(string optionsDisposed)
        {
            Console.WriteLine("{0}Working Directory {1}", optionsDisposed, WorkingDirectory);
            Console.WriteLine("{0}File Name {1}", optionsDisposed, FileName);
            Console.WriteLine("{0}Arguments \"{1}\"", optionsDisposed, Arguments);
            Console.WriteLine("{0}Process Name {1}", optionsDisposed, ProcessName);
            Console.WriteLine("{0}Redirect Output {1}", optionsDisposed, keywordsSet);
            Console.WriteLine("{0}Started {1}", optionsDisposed, sessionDisposed);
            Console.WriteLine("{0}Is Running {1}", optionsDisposed, FreeAssistant);
            Console.WriteLine("{0}Metrics:", optionsDisposed);
            optionsInstance.AllocateMethod("  " + optionsDisposed);
        }

        public void BuildClient()
        {
            // First start, so no restart marker is added.
            BuildClient(false);
        }
        
        public void AttachMenu()
        {
            // Restart: passes true so that BuildClient may append the " -R" marker, at most once
            // per application state.
            BuildClient(true);
        }
        

        /// <summary>
        /// Under the lock it stops any held process, optionally marks a restart, starts a new
        /// process, then polls NavigateIcon until a matching instance appears or firstManager ms
        /// pass. Every exception is logged and swallowed, so callers never see a failed start.
        /// </summary>
        private void BuildClient(bool optionsDisposed)
        {
            lock (this)
            {
                try
                {
                    // Check that the process is not already running
                    if (activeCaption != null)
                    {
                        // Stop it
                        GenerateGroup();
                    }

                    // we need to tell the process that we are restarting manually.

                    if (!optionsInstance.Restarted & optionsDisposed)
                    {
                        // Restarted is set before the marker is appended, so later restarts skip
                        // this branch and " -R" is not added twice on this path.
                        optionsInstance.Restarted = true;
                        // Add our "restarted" flag to the end of the proc arg string if it does not exist.
                        Arguments += outputLength;
                    }

                    // Prepare the process to run
                    activeCaption = new Process();
                    // Setup the process start arguments
                    ProcessStartInfo processStartInfo = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        FileName = FileName,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = Arguments,
                        RedirectStandardOutput = keywordsSet,
                        RedirectStandardError = keywordsSet,
                        RedirectStandardInput = false
                    };
                    // Set working directory if configured one.
                    if (!string.IsNullOrWhiteSpace(WorkingDirectory))
                    {
                        // When left unset, the child starts in the default directory chosen by
                        // Process.Start.
                        processStartInfo.WorkingDirectory = WorkingDirectory;
                    }

                    // record as much information we can about the process to be started

                    ls.TraceEvent(TraceEventType.Information, 0, "Start: {0} process with name \"{1}\" in working directory \"{2}\"", optionsDisposed ? "restarting" : "starting", FileName, WorkingDirectory);

                    // The handlers below only fire when keywordsSet has turned on redirection.
                    activeCaption.StartInfo = processStartInfo;
                    activeCaption.OutputDataReceived += CloseQueue;
                    activeCaption.ErrorDataReceived += RemoveDockingPane;
                    // Start must come before BeginErrorReadLine and BeginOutputReadLine. Those
                    // calls are only valid when the streams are redirected, hence the keywordsSet
                    // guard. A process object that failed to start is dropped, so the next start
                    // does not try to stop it.
                    try
                    {
                        activeCaption.Start();
                    }
                    catch
                    {
                        activeCaption.Dispose();
                        activeCaption = null;
                        // This rethrow is caught by the outer catch, which logs the failure;
                        // activeCaption has already been cleared.
                        throw;
                    }
                    if (keywordsSet)
                    {
                        activeCaption.BeginErrorReadLine();
                        activeCaption.BeginOutputReadLine();
                    }

                    // Record the fact that it started.
                    sessionDisposed = true;
                    // Make sure the process was started or discovered.
                    int capture = Environment.TickCount;
                    // NavigateIcon matches by name and by the exact Arguments, including any " -R"
                    // just appended. On the "-ssss" path it may also replace Arguments.
                    NavigateIcon(out var menuEntries);
                    // The loop polls every 500 ms. If the process shows up after 1.2 s, checks run
                    // at about 0, 500, 1000 and 1500 ms, and the loop ends at the fourth. Not
                    // finding a match within firstManager ms is only visible in the logged wait
                    // time.
                    while (menuEntries.Length == 0 && Environment.TickCount < capture + firstManager)
                    {
                        Thread.Sleep(500);
                        NavigateIcon(out menuEntries);
                    }

                    int lastUpdateTime = Environment.TickCount; // how long did it actually start or fail in ms ?
                    ls.TraceEvent(TraceEventType.Information, 0, "Start: waited {0}ms for \"{1}\" to {2}", lastUpdateTime - capture, FileName, optionsDisposed ? "restart" : "start");
                }
                catch (Exception e)
                {
                    ls.TraceEvent(TraceEventType.Error, 0, "Start: cannot {0} \"{1}\" in working directory \"{2}\" because \"{3}\"", optionsDisposed ? "restart" : "start", FileName, WorkingDirectory, e.Message);
                }
            }
        }

        /// <summary>
        ///     Stop the running process
        /// </summary>
        public void GenerateGroup()
        {
            // Waits up to pathCollection ms for the process to exit, kills it if it is still
            // running, then always disposes it and clears activeCaption.
            lock (this)
            {
                // Check that the process is actually running
                if (activeCaption != null)
                {
                    if (!activeCaption.HasExited)
                    {
                        ls.TraceEvent(TraceEventType.Information, 0, "Stop: wait for process ID {0}, name {1} to exit", activeCaption.Id, activeCaption.ProcessName);
                        // Give it a chance to close
                        AllocateLine(pathCollection);
                        // if it still hasn't stopped kill it
                        if (!activeCaption.HasExited)
                        {
                            ls.TraceEvent(TraceEventType.Information, 0, "Stop: killing process ID {0}, name {1}", activeCaption.Id, activeCaption.ProcessName);

                            activeCaption.Kill();
                        }
                    }

                    activeCaption.Dispose();
                    activeCaption = null;
                }
            }
            // Runs after this method's own lock is released. When GenerateGroup is called from
            // BuildClient or SplitDrive, their outer lock is still held while handlers run.
            OrderAction();
        }
        
        /// <summary>
        /// Virtual so a subclass can change how the stop notification is raised.
        /// </summary>
        protected virtual void OrderAction()
        {
            nextSyncObject?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adopts an already running process as activeCaption. If a different process, by Id, is
        /// held, it is first stopped through GenerateGroup, which also raises nextSyncObject.
        /// </summary>
        private void SplitDrive(Process optionsDisposed)

        {
            ls.TraceEvent(TraceEventType.Information, 0, "Attach: attach to process ID {0} name \"{1}\"", optionsDisposed.Id, optionsDisposed.ProcessName);
            lock (this)
            {
                // When the same Id is held, nothing is stopped and only the Process object is
                // replaced.
                if (activeCaption != null && activeCaption.Id != optionsDisposed.Id)
                {
                    // Stop the current process
                    GenerateGroup();
                }

                activeCaption = optionsDisposed;
                sessionDisposed = true;
            }

            StartSequencer.SearchQueue.FreeAssistant(optionsInstance.Id); // have the monitor clear stopped state
        }

        /// <summary>
        /// Runs a WMI query on Win32_Process for the CommandLine of one process id. It returns
        /// false only when the query throws; the list is empty when no process has that id.
        /// </summary>
        private static bool ViewProcess(int optionsDisposed, out List<string> filterID)
        {
            var l = true;
            filterID = new List<string>();

            try
            {
                // The id is an int, so only digits are formatted into the WQL text.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(string.Format("select CommandLine from Win32_Process where ProcessId='{0}'", optionsDisposed)))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    filterID.AddRange(from managementObject in results.OfType<ManagementObject>()
                        let clQuery = (string)managementObject["CommandLine"]
                        select clQuery);
                }
            }
            catch (Exception e)
            {
                ls.TraceEvent(TraceEventType.Error, 0, "GetCommandLine: failed with \"{0}\"", e.Message);
                l = false;
            }

            return l;
        }

        /// <summary>
        /// Returns the arguments that follow a quoted executable path. For `"C:\apps\Foo.exe" -a
        /// -b` it finds `.exe"`, skips those five characters plus one space, and yields "-a -b". An
        /// unquoted path or a missing `.exe"` leaves filterID null. A bare `"C:\Foo.exe"` also
        /// gives null, while a single trailing space gives "".
        /// </summary>
        private bool ShowNode(int optionsDisposed, out string filterID, bool idDisposed = false)
        {
            filterID = null;
            // Holds whether the WMI query succeeded, not whether any arguments were found.
            bool keysCount;
            try
            {
                TraceEventType verbosity = TraceEventType.Verbose;
                // Callers pass true when these messages are needed at the trace source's
                // Information level.
                if (idDisposed)
                {
                    // We are logging because we got a rather critical failure/disparity
                    verbosity = TraceEventType.Information;
                }

                keysCount = ViewProcess(optionsDisposed, out List<string> keys);
                // Process ids are unique, so at most one command line comes back.
                string     pendingCount = keys.FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(pendingCount))
                {
                    ls.TraceEvent(verbosity, 0, "GetCommandLineArguments got \"{0}\"", pendingCount);

                    // The search is ordinal and case-sensitive, so `.EXE"` is not matched.
                    int startIndex = pendingCount.IndexOf(@".exe""", StringComparison.Ordinal);
                    if (startIndex > 0 && startIndex + @".exe""".Length + 1 <= pendingCount.Length)
                    {
                        filterID = pendingCount.Substring(startIndex + @".exe""".Length + 1);
                    }
                }
            }
            catch (Exception e)
            {
                ls.TraceEvent(TraceEventType.Error, 0, "GetCommandLineArguments: Failed with {0}", e.Message);
                keysCount = false;
            }

            return keysCount;
        }

        /// <summary>
        ///     Are there any running instances of this process.
        /// </summary>
        /// <returns></returns>
        public bool NavigateIcon(out Process[] optionsDisposed, bool filterID = false)
        {
            // Lists running processes named ProcessName whose arguments match Arguments. A WMI
            // failure on one process breaks the scan and returns false along with the matches
            // found so far; an exception also returns false with the partial list.
            var        m      = true;
            List<Process> menutree = new List<Process>();
            try
            {
                // Verbosity to be used in messages
                TraceEventType verbosity = TraceEventType.Verbose;
                if (filterID)
                {
                    // We are logging because we got a rather critical failure/disparity
                    verbosity = TraceEventType.Information;
                }
                ls.TraceEvent(verbosity, 0, "GetProcess: for process with name \"{0}\"", ProcessName);
                Process[] menudefn = Process.GetProcessesByName(ProcessName);
                foreach (Process node in menudefn)
                {
                    if (node.HasExited)
                    {
                        // skip the process if it is has exited
                        continue;
                    }

                    string cmdLineArgs;
                    m = ShowNode(node.Id, out cmdLineArgs, filterID);
                    if (!m)
                    {
                        break;
                    }
                    ls.TraceEvent(verbosity, 0, "GetProcess: for process with name \"{0}\" found one with args \"{1}\"", ProcessName, cmdLineArgs);
                    // A match needs both argument strings blank or exactly equal, so extra spaces
                    // or a " -R" on only one side make them differ.
                    if ((string.IsNullOrWhiteSpace(cmdLineArgs) && string.IsNullOrWhiteSpace(Arguments)) || cmdLineArgs == Arguments)
                    {
                        ls.TraceEvent(verbosity, 0, "GetProcess: for process with name \"{0}\" args match with \"{1}\" so add to list.", ProcessName, Arguments);
                        menutree.Add(node);
                    }
                    else if (cmdLineArgs != null && !ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole && cmdLineArgs.Contains("-ssss") && Arguments.Contains("-ssss") && ChangeSolution(cmdLineArgs, Arguments))
                    {
                        ls.TraceEvent(verbosity, 0, "GetProcess: for process with name \"" + ProcessName + "\" the \"-ssss\" arg was found in the monitor command line args and the detected running process args, so replacing all monitor args with detected running process args and adding process to list.");
                        // The running process's arguments replace Arguments, so later restarts and
                        // matches use that command line.
                        Arguments = cmdLineArgs;
                        menutree.Add(node);
                    }
                    else
                    {
                        ls.TraceEvent(verbosity, 0, "GetProcess: for process with name \"{0}\" args DON'T match with \"{1}\".", ProcessName, Arguments);
                    }
                }
            }
            catch (Exception e)
            {
                ls.TraceEvent(TraceEventType.Error, 0, "GetProcess: Failed with {0}", e.Message);
                m = false;
            }

            optionsDisposed = menutree.ToArray();
            return m;
        }


        /// <summary>
        /// True when neither command line has "-appInstanceNum:". Otherwise both must carry a
        /// readable number and the numbers must be equal; if only one side has the flag, DeployNode
        /// fails for the other and the result is false.
        /// </summary>
        private bool ChangeSolution(string optionsDisposed, string filterID)
        {
            // if app requires specific instance number - check it, if not - it's fine
            if (!optionsDisposed.Contains("-appInstanceNum:") && !filterID.Contains("-appInstanceNum:"))
            {
                return true;
            }

            // get instance numbers for both commands
            return DeployNode(optionsDisposed, out int countByAction) && DeployNode(filterID, out int node)
                   && countByAction == node;
        }

        /// <summary>
        /// Reads the text after "-appInstanceNum:" up to the next '-', trims it and parses it.
        /// "-appInstanceNum:3 -foo" yields "3 " and so 3. "-appInstanceNum:-1" finds the '-' at
        /// index 0, parses "" and fails, which logs an error and returns -1 and false.
        /// </summary>
        private bool DeployNode(string optionsDisposed, out int filterID)
        {
            if (!optionsDisposed.Contains("-appInstanceNum:"))
            {
                filterID = -1;
                return false;
            }
            string match = optionsDisposed.Substring(optionsDisposed.IndexOf("-appInstanceNum:", StringComparison.Ordinal) + "-appInstanceNum:".Length);
            int nextArg = match.IndexOf("-", StringComparison.Ordinal);
            if (int.TryParse((nextArg >= 0 ? match.Substring(0, nextArg) : match).Trim(), out int menuOptions))
            {
                filterID = menuOptions;
                return true;
            }

            ls.TraceEvent(TraceEventType.Error, 0, "TryGetInstanceNum: The instance number flag was detected on process " + ProcessName + " but unable to read the number into an int");

            filterID = -1;
            return false;
        }

        /// <summary>
        /// Looks for a running instance whose arguments end in " -R" and whose remainder equals
        /// Arguments. With Arguments "-a" and a running `... .exe" -a -R`, the remainder "-a"
        /// matches, Restarted is set and Arguments becomes "-a -R", so NavigateIcon will then match
        /// that instance.
        /// </summary>
        private bool ClearPciture()
        {
            ls.TraceEvent(TraceEventType.Information, 0, "CheckExistingProcessesForRestartFlag: check existing \"{0}\" processes for \"{1}\" argument", ProcessName, outputLength);
            bool g = true;
            try
            {
                Process[] tree = Process.GetProcessesByName(ProcessName);
                foreach (Process menuItem in tree)
                {
                    if (menuItem.HasExited)
                    {
                        // skip the process if it is has exited
                        continue;
                    }

                    // g is overwritten on each pass, so after the loop it reflects the last
                    // ShowNode call.
                    g = ShowNode(menuItem.Id, out string menu, false);

                    // The length check keeps the Substring below in range for arguments shorter
                    // than the marker.
                    if (!string.IsNullOrWhiteSpace(menu) && menu.Length >= outputLength.Length)
                    {
                        string collection = menu.Substring(menu.Length - outputLength.Length);
                        if (collection == outputLength)
                        {
                            ls.TraceEvent(TraceEventType.Information, 0, "CheckExistingProcessesForRestartFlag: found \"{0}\" with args \"{1}\" containing \"{2}\"", ProcessName, menu, collection);

                            if (menu.Substring(0, menu.Length - outputLength.Length) == Arguments)
                            {
                                ls.TraceEvent(TraceEventType.Information, 0, "CheckExistingProcessesForRestartFlag: found \"{0}\" with args \"{1}\" which matches our Arguments. Marking as restarted.", ProcessName, menu);
                                optionsInstance.Restarted = true;
                                Arguments = Arguments + outputLength;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ls.TraceEvent(TraceEventType.Error, 0, "CheckExistingProcessesForRestartFlag: Failed with {0}", e.Message);
                g = false;
            }

            return g;
        }

        /// <summary>
        /// Skips the restart-marker scan once Restarted is set. It then attaches to the first
        /// matching instance, restarts if a start or attach was already recorded, or starts fresh.
        /// Any other matching instances are left alone.
        /// </summary>
        public void SortMenuItem()
        {
            bool g = true;

            if (!optionsInstance.Restarted)
            {
                g = ClearPciture();
            }

            if (!g)
            {
                ls.TraceEvent(TraceEventType.Error, 0, "AttachOrStart: Failed to check existing process for restart flag.");
                return;
            }
            // Attempt to attach to an existing process.
            g = NavigateIcon(out Process[] tree, true);
            if (!g)
            {
                ls.TraceEvent(TraceEventType.Error, 0, "AttachOrStart: Failed to get processes");
                return;
            }

            if (tree.Length > 0)
            {
                // Found an existing instance of process to attach to
                ls.TraceEvent(TraceEventType.Information, 0, "AttachOrStart: Found existing process for {0}", optionsInstance.Id);

                SplitDrive(tree[0]);
            }
            else if (sessionDisposed)
            {
                // Restart the process
                AttachMenu();
            }
            else
            {
                // Start the process
                BuildClient();
            }
        }

        /// <summary>
        ///     Callback method to collect error data received.
        /// </summary>
        /// <param name="optionsDisposed"></param>
        /// <param name="filterID"></param>
        private void RemoveDockingPane(object optionsDisposed, DataReceivedEventArgs filterID)
        {
            // We are not logging here as this is a recursive call that involves a logging event handler
            Console.WriteLine(filterID.Data);
        }

        /// <summary>
        ///     Callback method to collect output data received.
        /// </summary>
        /// <param name="optionsDisposed"></param>
        /// <param name="filterID"></param>
        private void CloseQueue(object optionsDisposed, DataReceivedEventArgs filterID)
        {
            // At end of stream Data is null, which Console.WriteLine prints as an empty line.
            Console.WriteLine(filterID.Data);
        }

        /// <summary>
        /// Waits up to the given ms for the held process to exit. The result is only logged, and an
        /// already exited process logs an elapsed time near zero.
        /// </summary>
        private void AllocateLine(int optionsDisposed)
        {
            var l = true;

            // Check that the process is actually running
            lock (this)
            {
                if (activeCaption != null)
                {
                    int capture = Environment.TickCount;

                    if (!activeCaption.HasExited)
                    {
                        // WaitForExit returns false when the timeout passes first; GenerateGroup
                        // then checks HasExited itself.
                        l = activeCaption.WaitForExit(optionsDisposed);
                    }

                    int lastUpdateTime = Environment.TickCount;
                    ls.TraceEvent(TraceEventType.Information, 0, "Wait for exit for \"{0}\" took {1} success {2}", activeCaption.ProcessName, lastUpdateTime - capture, l);
                }
            }
        }

        public void Dispose()
        {
            // Stops the managed process, which also raises nextSyncObject. The dump helper
            // processes are not touched here.
            GenerateGroup();
        }

        /// <summary>
        ///     This is used as the stack trace event handler. It queues the process's output
        ///     to a list so that we can log it all at once after the process is complete.
        /// </summary>
        /// <param name="optionsDisposed"></param>
        /// <param name="filterID"></param>
        private void DeleteToolbox(object optionsDisposed, DataReceivedEventArgs filterID)
        {
            try
            {
                // parentLog is null once ConnectPlugin has taken the buffer, so lines that arrive
                // later are dropped.
                parentLog?.Add(filterID.Data);
            }
            catch (Exception e)
            {
                ls.TraceEvent(TraceEventType.Error, 0, "DumpDataReceived: failed with exception: {0}", e);
            }
        }

        /// <summary>
        /// Starts a stack-dump helper against the held process, but only if it is running and its
        /// bitness is known (non-zero). The bitness picks the x86 or x64 helper, and the target id
        /// is passed in invariant culture. ConnectPlugin must be called afterwards to collect and
        /// print the output.
        /// </summary>
        internal void GenerateXmlFile()
        {
            if (activeCaption != null && !activeCaption.HasExited && optionsInstance.ProcessBitness != 0)
            {
                ls.TraceEvent(TraceEventType.Information, 0, "StartStackDump: attempt to attach to process ID {0} name \"{1}\" to get a stack trace", activeCaption.Id, activeCaption.ProcessName);

                int startTicks = Environment.TickCount;
                pathToken = activeCaption.ProcessName;
                parentLog = new List<string>();
                parentPath = new Process();
                // Setup the process start arguments
                ProcessStartInfo processStartInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    FileName = optionsInstance.ProcessBitness == ProcessBitness.X86 ? "StackDumpx86.exe" : "StackDumpx64.exe",
                    Arguments = activeCaption.Id.ToString(CultureInfo.InvariantCulture),
                    RedirectStandardOutput = true,
                    RedirectStandardInput = false,
                    RedirectStandardError = true
                };

                parentPath.StartInfo = processStartInfo;
                parentPath.OutputDataReceived += DeleteToolbox;
                parentPath.ErrorDataReceived += DeleteToolbox;
                // A failed Start throws to the caller, because this method has no catch.
                parentPath.Start();
                parentPath.BeginErrorReadLine();
                parentPath.BeginOutputReadLine();

                int endTicks = Environment.TickCount;
                ls.TraceEvent(TraceEventType.Information, 0, "StartStackDump: start stack trace took {0}ms", endTicks - startTicks);
            }
        }

        /// <summary>
        /// Waits up to 2000 ms for the stack-dump helper, kills it if it is still running, disposes
        /// it, then prints the buffered lines to the console between two log markers.
        /// </summary>
        internal void ConnectPlugin()
        {
            if (parentPath != null)
            {
                int startTicks = Environment.TickCount;
                bool g = parentPath.WaitForExit(2000);
                int endTicks = Environment.TickCount;
                ls.TraceEvent(TraceEventType.Information, 0, "WaitForStackDumpAndShow: waited {0}ms for stack trace process for \"{1}\" to {2}.", endTicks - startTicks, pathToken, g ? "complete" : "fail to exit");
                if (!parentPath.HasExited)
                {
                    parentPath.Kill();
                }

                parentPath.Dispose();
                parentPath = null;

                List<string> collection = parentLog;
                // Clearing the field before printing stops DeleteToolbox from adding to the list
                // while it is enumerated.
                parentLog = null;

                ls.TraceEvent(TraceEventType.Information, 0, "#### Stack trace for \"{0}\" starts... ####", pathToken);

                // Can't log the stack trace - as it is too big for the logs
                foreach (string s in collection)
                {
                    Console.WriteLine(s);
                }

                ls.TraceEvent(TraceEventType.Information, 0, "#### Stack trace for \"{0}\" ends. ####", pathToken);

                pathToken = null;
            }
            else
            {
                // There was an error starting up the dump process, there is nothing we can or need to do
                ls.TraceEvent(TraceEventType.Error, 0, "WaitForStackDumpAndShow: cannot wait for dump process as it is null.");
            }
        }

        /// <summary>
        /// Returns true only when the GC-dump utility at its fixed path exists and was launched for
        /// a running held process. The previous utility log is deleted first, and the dump is named
        /// after the process plus a local yyyy_MM_dd_HH_mm_ss timestamp.
        /// </summary>
        internal bool RemoveActivator()
        {
            bool g = false;
            if (activeCaption != null && !activeCaption.HasExited)
            {
                ls.TraceEvent(TraceEventType.Information, 0, "StartGcDump: attempt to GC dump process ID {0} name \"{1}\"", activeCaption.Id, activeCaption.ProcessName);

                if (File.Exists(@"C:\PRIRORA\Utils\PerfView.exe"))
                {
                    int startTicks = Environment.TickCount;
                    string gcDumpFilePath;
                    if (File.Exists(@"C:\PRIRORA\PerfView.log"))
                    {
                        File.Delete(@"C:\PRIRORA\PerfView.log");
                    }

                    string fileName = $"{activeCaption.ProcessName}_{DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")}.gcdump";
                    gcDumpFilePath = Path.Combine(@"C:\PRIRORA", fileName);
                    childOptions = activeCaption.ProcessName;
                    lockMap = new Process();
                    // Setup the process start arguments
                    ProcessStartInfo processStartInfo = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        FileName = @"C:\PRIRORA\Utils\PerfView.exe",
                        Arguments = $"/logFile={@"C:\PRIRORA\PerfView.log"} HeapSnapshot {activeCaption.ProcessName} {gcDumpFilePath}",
                        RedirectStandardOutput = false,
                        RedirectStandardInput = false,
                        RedirectStandardError = false
                    };

                    lockMap.StartInfo = processStartInfo;
                    lockMap.Start();

                    g = true;

                    int endTicks = Environment.TickCount;
                    ls.TraceEvent(TraceEventType.Information, 0, "StartGcDump: start GC dump took {0}ms", endTicks - startTicks);
                }
                else
                {
                    ls.TraceEvent(TraceEventType.Information, 0, "StartGcDump: dump utility {0} not found, not doing dump", @"C:\PRIRORA\Utils\PerfView.exe");
                }
            }

            return g;
        }

        /// <summary>
        /// Waits up to 300000 ms, five minutes, for the GC-dump utility, kills it if it is still
        /// running, then disposes it. It only logs when RemoveActivator did not start one.
        /// </summary>
        internal void OpenPartition()
        {
            if (lockMap != null)
            {
                int startTicks = Environment.TickCount;
                bool g = lockMap.WaitForExit(300000);
                int endTicks = Environment.TickCount;
                ls.TraceEvent(TraceEventType.Information, 0, "WaitForGcDump: waited {0}ms for GC dump process for \"{1}\" to {2}.", endTicks - startTicks, childOptions, g ? "complete" : "fail to exit");
                if (!lockMap.HasExited)
                {
                    lockMap.Kill();
                }

                lockMap.Dispose();
                lockMap = null;

                childOptions = null;
            }
            else
            {
                ls.TraceEvent(TraceEventType.Information, 0, "WaitForGcDump: cannot wait for dump process as it is null.");
            }
        }
        
        /// <summary>
        /// Refresh drops the Process object's cached values so the figures below are current. Any
        /// failure, such as the process having exited, is logged instead of thrown.
        /// </summary>
        public void UnregisterSelection()
        {
            try
            {
                if (activeCaption == null)
                {
                    Console.WriteLine("Can't get memory stats for \"{0}\" as it is not running or we are not attached.", ProcessName);

                    return;
                }

                activeCaption.Refresh();

                Console.WriteLine("Memory stats for \"{0}\"", activeCaption);
                Console.WriteLine($"  Peak physical memory usage: {MemoryStrings.GetSizeReadable(activeCaption.PeakWorkingSet64)}");
                Console.WriteLine($"  Physical memory usage: {MemoryStrings.GetSizeReadable(activeCaption.WorkingSet64)}");
                Console.WriteLine($"  Base priority: {activeCaption.BasePriority}");
                Console.WriteLine($"  Priority class: {activeCaption.PriorityClass}");
                Console.WriteLine($"  User processor time: {activeCaption.UserProcessorTime}");
                Console.WriteLine($"  Privileged processor time: {activeCaption.PrivilegedProcessorTime}");
                Console.WriteLine($"  Total processor time: {activeCaption.TotalProcessorTime}");
                Console.WriteLine($"  PagedSystemMemorySize64: {MemoryStrings.GetSizeReadable(activeCaption.PagedSystemMemorySize64)}");
                Console.WriteLine($"  PagedMemorySize64: {MemoryStrings.GetSizeReadable(activeCaption.PagedMemorySize64)}");
            }
            catch (Exception e)
            {
                ls.TraceEvent(TraceEventType.Error, 0, "ShowMemoryStats: Failed to show memory stats for \"{0}\" got exception: {1}", ProcessName, e);
            }
        }
    }
}
