using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using PRIRORA.UtilsLib.Strings;
using PRIRORA.TempestUtils;
using PRIRORA.Severity;

namespace SystemStartSequencer
{
    /// <summary>
    /// A class that manages creating a process, optionally with stdout and stderr redirected to the console, finding
    /// the running processes and stopping or killing them.
    /// The process is normally run in the install directory, as that is where we install and deploy our own code.
    /// </summary>
    public class ContextResolver : TextFileOptions, IDisposable
    {
        /// <summary>
        /// The maximum amount we wait for the process to exit, in ms
        /// </summary>
        static private readonly int MaxWaitForProcessToExit = 5000;

        /// <summary>
        /// The maximum amount we wait for the stack dump utility to complete, in ms.
        /// </summary>
        static private readonly int MaxWaitForProcessStackTraceToComplete = 5000;

        /// <summary>
        /// The flag appended to the end of the command line when we restart a process.
        /// </summary>
        static private readonly string prirora_restart_flag = " -R";

        static readonly SeverityTraceSource StartStopTrace = new SeverityTraceSource("RunnableProcess", SourceLevels.Information);

        /// <summary>
        /// The event we publish when our process object handle to our actual
        /// running process changes, so it allows users to update their copies.
        /// </summary>
        public event EventHandler optionsCount;

        /// <summary>
        /// The process we started or attached to
        /// </summary>
        private Process process;

        /// <summary>
        /// The stack dump utility process
        /// </summary>
        private Process stackDump;

        /// <summary>
        /// The name of the process the stack trace is taken from
        /// </summary>
        private string stackTraceProcessName;

        /// <summary>
        /// The lines of output collected from the stack dump utility
        /// </summary>
        private List<string> stackDumpLines;

        /// <summary>
        /// The GC dump process
        /// </summary>
        private Process gcDump;

        /// <summary>
        /// The name of the process the GC dump is taken from
        /// </summary>
        private string gcDumpProcessName;

        public ContextResolver(string fileName, string arguments, bool useRedirectedOutput, ToolbarTable options)
        {
            FileName = fileName;
            Arguments = arguments;
            // The name used for process lookups is the file name without path or extension, since
            // GetProcessesByName expects it in that form.
            ProcessName = Path.GetFileNameWithoutExtension(fileName);
            UseRedirectedOutput = useRedirectedOutput;
            optionsAssociated = options;
            IsStarted = false;
        }

        #region Properties

        /// <summary>
        /// Get and Set the working directory for this process. Should be the install directory for a process, otherwise you
        /// won't easily find it's error logs - but it is allowed to run in any directory.
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Get or Set the file name of the process to run - should typically be set in the constructor, and not changed.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Backing store for Args which is what we will always print when starting processes
        /// </summary>
        string mArgs;

        /// <summary>
        /// Arguments to pass to the process to run. If set after the process is started it will not take effect until the
        /// process is restarted (obviously).
        /// </summary>
        string Arguments
        {
            get
            {
                return mArgs;
            }

            set
            {
                mArgs = value;
            }
        }

        string mName;

        /// <summary>
        /// The name of the process - defaults to the name in the file name after backing off path and extension.
        /// </summary>
        string ProcessName
        {
            get
            {
                return mName;
            }

            set
            {
                mName = value;
            }
        }

        /// <summary>
        /// Check if the process is currently running, by checking we have a direct handle to our created process and it has not exited.
        /// </summary>
        public bool SaveActivator
        {
            get
            {
                lock (this)
                {
                    if (process == null)
                    {
                        return false;
                    }

                    // With a process object but IsStarted false, this reports running without
                    // asking the process.
                    if (!IsStarted)
                    {
                        return true;
                    }

                    return (!process.HasExited);
                }
            }
        }

        /// <summary>
        /// If the process has been started or attached to
        /// </summary>
        bool IsStarted;
        #endregion

        /*
         * Append a command line argument to the arguments used when we start the process, unless it is already there.
         */
        public void SearchResource(string firstInstanceMapping)
        {
            firstInstanceMapping = " " + firstInstanceMapping;

            // The match is on a substring, so an argument that is a prefix of one already present,
            // such as " -a" inside " -ab", is taken as present and is not added.
            if (!Arguments.Contains(firstInstanceMapping))
            {
                Arguments += firstInstanceMapping;
            }
            StartStopTrace.TraceEvent(TraceEventType.Information, 0, "SetCommandLineArg: Added command line arg" + firstInstanceMapping + " to start up command line arguments, they are now " + Arguments);
        }

        public void DeleteDomain(string firstInstanceMapping)
        {
            firstInstanceMapping = " " + firstInstanceMapping;

            if (Arguments.Contains(firstInstanceMapping))
            {
                // Replace removes every occurrence, including ones inside longer arguments that
                // begin with the same text.
                Arguments = Arguments.Replace(firstInstanceMapping, "");
            }
            StartStopTrace.TraceEvent(TraceEventType.Information, 0, "RemoveCommandLineArg: Removed command line arg" + firstInstanceMapping + " from start up command line arguments, they are now " + Arguments);
        }

        /// <summary>
        /// Print the current activity of the process wrapper to the console - so the user can see what we are doing
        /// </summary>
        public void PrintActivity(string prefix)
        {
            Console.WriteLine("{0}Working Directory {1}", prefix, WorkingDirectory);
            Console.WriteLine("{0}File Name {1}", prefix, FileName);
            Console.WriteLine("{0}Arguments \"{1}\"", prefix, Arguments);
            Console.WriteLine("{0}Process Name {1}", prefix, ProcessName);
            Console.WriteLine("{0}Redirect Output {1}", prefix, UseRedirectedOutput);
            Console.WriteLine("{0}Started {1}", prefix, IsStarted);
            Console.WriteLine("{0}Is Running {1}", prefix, SaveActivator);
            Console.WriteLine("{0}Metrics:", prefix);
            optionsAssociated.FindContext("  " + prefix);
        }

        /// <summary>
        /// Start the process we have been tasked with started in the install directory by Command line. We 
        /// store the instance of the process object until the server is stopped via Dispose, at which point we 
        /// ensure the process exits. This is a blocking function that waits for the process to appear in the process list.
        /// </summary>
        public void DeployClient()
        {
            DeployClient(false);
        }

        /// <summary>
        /// This will 1) append -R flag to the command line, this is PRIRORA specific so we know to restart not start, 2) start 
        /// the process, 3) wait for it to appear in the process list. This is a blocking function. 
        /// </summary>
        public void EnableConfig()
        {
            DeployClient(true);
        }

        /// <summary>
        /// Quick way to find out if we should use redirected output or not
        /// </summary>
        private readonly bool UseRedirectedOutput;

        /// <summary>
        /// The associated options for this process
        /// </summary>
        private readonly ToolbarTable optionsAssociated;

        private void DeployClient(bool restartWithFlag)
        {
            lock (this)
            {
                try
                {
                    // Any earlier process is stopped, or killed, first so that two copies never
                    // run at once.
                    if (process != null)
                    {
                        InsertAspect();
                    }
 
                    // The restart flag is appended only once for the life of the options, so
                    // repeated restarts never build up " -R -R".
                    if (!optionsAssociated.Restarted && restartWithFlag)
                    {
                        optionsAssociated.Restarted = true;
                        Arguments += prirora_restart_flag;
                    }

                    // always create a new process object to start.
                    process = new Process();

                    ProcessStartInfo psi = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        FileName = FileName,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = Arguments,
                        RedirectStandardOutput = UseRedirectedOutput,
                        RedirectStandardError = UseRedirectedOutput,
                        RedirectStandardInput = false
                    };

                    if (!string.IsNullOrWhiteSpace(WorkingDirectory))
                    {
                        psi.WorkingDirectory = WorkingDirectory;
                    }

                    StartStopTrace.TraceEvent(TraceEventType.Information, 0, "Start: {0} process with name \"{1}\" in working directory \"{2}\"", restartWithFlag ? "restarting" : "starting", FileName, WorkingDirectory);

                    process.StartInfo = psi;

                    /// capture stdout and stderr of this process so we can write it to the console.

                    process.OutputDataReceived += ActStdOutDataReceived;
                    process.ErrorDataReceived += ActStdErrDataReceived;

                    try
                    {
                        process.Start();
                    }
                    catch
                    {
                        process.Dispose();
                        process = null;
                        throw;
                    }

                    // Begin*ReadLine may only be called when the matching stream is redirected,
                    // and only after Start. The handlers added above fire only when this is true.
                    if (UseRedirectedOutput)
                    {
                        process.BeginErrorReadLine();
                        process.BeginOutputReadLine();
                    }

                    // IsStarted is set before the wait, so a process that never shows up still
                    // counts as started and the next GenerateIcon restarts it with the flag.
                    IsStarted = true;

                    // we now must wait for the process to appear in the process list, we wait max 5 seconds...


                    int start = Environment.TickCount;
                    Process[] procs;
                    FindPackage(out procs);
                    // Polls every 500ms for at most MaxWaitForProcessToExit (5000ms). Because
                    // FindPackage matches by arguments as well as name, a copy that starts with
                    // other arguments is not counted. Failure to appear is only traced, not
                    // reported.
                    while (procs.Length == 0 && Environment.TickCount < start + MaxWaitForProcessToExit)
                    {
                        // wait
                        Thread.Sleep(500);
                        FindPackage(out procs);
                    }
                    int end = Environment.TickCount;
                    StartStopTrace.TraceEvent(TraceEventType.Information, 0, "Start: waited {0}ms for \"{1}\" to {2}", end - start, FileName, restartWithFlag ? "restart" : "start");
                }
                catch(Exception ex)
                {
                    StartStopTrace.TraceEvent(TraceEventType.Error, 0, "Start: cannot {0} \"{1}\" in working directory \"{2}\" because \"{3}\"", restartWithFlag ? "restart" : "start", FileName, WorkingDirectory, ex.Message);
                }

            }
        }

        /// <summary>
        /// Stop the process, killing it if it does not exit in time. It's fine to call
        /// this when the process is not running. After this has been called it is safe to continue to use this
        /// object to start or stop the process.
        /// </summary>
        public void InsertAspect()
        {
            lock (this)
            {
                if (process != null)
                {
                    if (!process.HasExited)
                    {
                        StartStopTrace.TraceEvent(TraceEventType.Information, 0, "Stop: wait for process ID {0}, name {1} to exit", process.Id, process.ProcessName);
                        // DeleteSymbol waits only and does not ask the process to close, so it
                        // must end on its own within the timeout or it is killed.
                        DeleteSymbol(MaxWaitForProcessToExit);
                        if (!process.HasExited)
                        {
                            StartStopTrace.TraceEvent(TraceEventType.Information, 0, "Stop: killing process ID {0}, name {1}", process.Id, process.ProcessName);
                            process.Kill();
                        }
                    }

                    process.Dispose();
                    process = null;

                }
            }
            // The change event is raised even when there was no process, so listeners also hear
            // about a stop that did nothing.
            JoinEditor();
        }

        /// <summary>
        /// Call the event for when the process object has changed so anyone holding a copy can update it
        /// </summary>
        protected virtual void JoinEditor()
        {
            optionsCount?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// We are attaching to a process already running
        /// </summary>
        /// <param name="proc"></param>
        private void GeneratePage(Process proc)
        {
            StartStopTrace.TraceEvent(TraceEventType.Information, 0, "Attach: attach to process ID {0} name \"{1}\"", proc.Id, proc.ProcessName);
            lock (this)
            {
                // Attaching to the same process ID keeps the existing object; another ID stops the
                // old process first.
                if (process != null && process.Id != proc.Id)
                {
                    InsertAspect();
                }

                process = proc;
                IsStarted = true;
            }
            /*
             * when we attach we notify so the events on the process we have found in our process list can be bound.
             */
            SolutionSite.DeleteOptions.NavigateQueue(optionsAssociated.Id);
        }

        /// <summary>
        /// Use WMI to get the command line(s) of the process with the given process ID.
        /// </summary>
        private static bool RemoveDevice(int pid, out List<string> prop)
        {
            bool res = true;
            prop = new List<string>();
            try
            {
                // The query asks for one process ID, so at most one command line is expected; it
                // can be null when access to it is denied.
                var wmiQueryString = "select CommandLine from Win32_Process where ProcessId='" + pid + "'";
                using (var searcher = new ManagementObjectSearcher(wmiQueryString))
                using (var results = searcher.Get())
                {
                    prop.AddRange(results.OfType<ManagementObject>().Select(c => (string)c["CommandLine"]));
                }
            }
            catch (Exception e)
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "GetCommandLine: failed with \"{0}\"", e.Message);
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Get the command line arguments of the process, i.e. the part of the command line after the executable name.
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="prop"></param>
        /// <param name="forceServicesToDebugTrace"></param>
        /// <returns></returns>
        bool ListMenu(int pid, out string prop, bool forceServicesToDebugTrace = false)
        {
            prop = null;
            bool res;
            try
            {
                // Lookups trace at Verbose normally and at Information when the caller forces it,
                // as GenerateIcon does.
                TraceEventType level = TraceEventType.Verbose;
                if (forceServicesToDebugTrace)
                {
                    level = TraceEventType.Information;
                }

                List<string> commands;
                res = RemoveDevice(pid, out commands);
                string command = commands.FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(command))
                {
                    StartStopTrace.TraceEvent(level, 0, "GetCommandLineArguments got \"{0}\"", command);
                    // strip the command line element out
                    int index = command.IndexOf(".exe\"", StringComparison.Ordinal);
                    // IndexOf returns -1 when the quoted executable is absent, and 0 cannot be a
                    // real match because a path must come before the quote, so only positive
                    // values are used.
                    if (index > 0)
                    {
                        // The arguments begin one character after the closing quote of the
                        // executable path, which skips the separating space. For
                        // "\"C:\\x\\app.exe\" -a 1" the result is "-a 1". A command line whose
                        // executable is not quoted has no ".exe\"" and leaves prop null.
                        prop = command.Substring(Math.Min(index + ".exe\"".Length + 1, command.Length));
                    }
                }
            }
            catch (Exception e)
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "GetCommandLineArguments: Failed with {0}", e.Message);
                res = false;
            }

            return res;
        }

        /// <summary>
        /// A function to return any running processes with this task name.
        /// We typically call it to see if the process we interest in, is running,
        /// so generally we expect 0 or 1 elements in the processes array.
        /// </summary>
        public bool FindPackage(out Process[] procs, bool forceServicesToDebugTrace = false)
        {
            bool res = true;
            List<Process> addressSpace = new List<Process>();
            try
            {
                TraceEventType level = TraceEventType.Verbose;
                if (forceServicesToDebugTrace)
                {
                    level = TraceEventType.Information;
                }

                StartStopTrace.TraceEvent(level, 0, "GetProcess: for process with name \"{0}\"", ProcessName);

                foreach (Process proc in Process.GetProcessesByName(ProcessName))
                {
                    if (!proc.HasExited)
                    {
                        string args;
                        res = ListMenu(proc.Id, out args, forceServicesToDebugTrace);
                        if (!res)
                        {
                            // A failed command line read stops the scan at once and returns false
                            // with whatever matched so far, so GenerateIcon refuses to start a
                            // second copy.
                            break;
                        }

                        StartStopTrace.TraceEvent(level, 0, "GetProcess: for process with name \"{0}\" found one with args \"{1}\"", ProcessName, args);

                        // exact match required
                        if (((string.IsNullOrWhiteSpace(args) && string.IsNullOrWhiteSpace(Arguments))) || (args == Arguments))
                        {
                            StartStopTrace.TraceEvent(level, 0, "GetProcess: for process with name \"{0}\" args match with \"{1}\" so add to list.", ProcessName, Arguments);
                            addressSpace.Add(proc);
                        }
                        else if (args != null && !ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole && args.Contains("-ssss") && Arguments.Contains("-ssss") && CanIncreaseServiceMemory(args, Arguments))
                        {
                            StartStopTrace.TraceEvent(level, 0, "GetProcess: for process with name \"" + ProcessName + "\" the \"-ssss\" arg was found in the monitor command line args and the detected running process args, so replacing all monitor args with detected running process args and adding process to list.");
                            Arguments = args;
                            addressSpace.Add(proc);
                        }
                        else
                        {
                            StartStopTrace.TraceEvent(level, 0, "GetProcess: for process with name \"{0}\" args DON'T match with \"{1}\".", ProcessName, Arguments);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "GetProcess: Failed with {0}", e.Message);
                res = false;
            }

            procs = addressSpace.ToArray();

            return res;
        }

        /// <summary>
        /// Returns true when neither side has an instance number flag. When either has one, both
        /// must parse to the same number, so a flag on one side only is a mismatch.
        /// </summary>
        bool CanIncreaseServiceMemory(string left, string right)
        {
            if (left.Contains("-appInstanceNum:") || right.Contains("-appInstanceNum:"))
            {
                int instanceNumberLeft = -1;
                int instanceNumberRight = -1;
                if (TryGetInstanceNumber(left, out instanceNumberLeft) && TryGetInstanceNumber(right, out instanceNumberRight) && instanceNumberLeft == instanceNumberRight)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        bool TryGetInstanceNumber(string source, out int instanceNum)
        {
            if (!source.Contains("-appInstanceNum:"))
            {
                instanceNum = -1;
                return false;
            }

            // The number is read from just after "-appInstanceNum:" up to the next "-". For
            // "-appInstanceNum: 3 -x" that gives " 3 ", trimmed and parsed as 3. When no "-"
            // follows, the rest of the string is used.
            string temp = source.Substring(source.IndexOf("-appInstanceNum:", StringComparison.Ordinal) + "-appInstanceNum:".Length);
            int index = 0;
            if (!int.TryParse(temp.Split('-')[0].Trim(), out index))
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "TryGetInstanceNum: The instance number flag was detected on process " + ProcessName + " but unable to read the number into an int");
                instanceNum = -1;
                return false;
            }

            instanceNum = index;
            return true;
        }

        /*
         * When a process is restarted the -R flag is appended to the end of its command line args. If a running
         * process has our arguments followed by the flag, we mark ourselves as restarted and append the flag to our
         * arguments so they match.
         */

        static readonly string StartupFlagDetails = prirora_restart_flag;

        bool IncreaseSelection()
        {
            StartStopTrace.TraceEvent(TraceEventType.Information, 0, "CheckExistingProcessesForRestartFlag: check existing \"{0}\" processes for \"{1}\" argument", ProcessName, StartupFlagDetails);

            bool res = true;
            try
            {
                foreach (Process proc in Process.GetProcessesByName(ProcessName))
                {
                    if (!proc.HasExited)
                    {
                        string args;
                        // Unlike FindPackage, a failed read here does not stop the loop; res keeps
                        // only the last result, and that decides whether GenerateIcon goes on.
                        res = ListMenu(proc.Id, out args);
                        if (!string.IsNullOrWhiteSpace(args) && args.Length >= StartupFlagDetails.Length)
                        {
                            // Only a flag at the very end counts, because DeployClient and this
                            // method always append it last.
                            string endsWith = args.Substring(args.Length - StartupFlagDetails.Length);
                            if (endsWith == StartupFlagDetails)
                            {
                                StartStopTrace.TraceEvent(TraceEventType.Information, 0, "CheckExistingProcessesForRestartFlag: found \"{0}\" with args \"{1}\" containing \"{2}\"", ProcessName, args, endsWith);

                                // The arguments without the trailing flag must equal ours exactly
                                // before we take the flag as ours. Appending it lets FindPackage's
                                // exact match find the restarted process.
                                if (args.Substring(0, args.Length - StartupFlagDetails.Length) == Arguments)
                                {
                                    StartStopTrace.TraceEvent(TraceEventType.Information, 0, "CheckExistingProcessesForRestartFlag: found \"{0}\" with args \"{1}\" which matches our Arguments. Marking as restarted.", ProcessName, args);
                                    optionsAssociated.Restarted = true;
                                    Arguments += StartupFlagDetails;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "CheckExistingProcessesForRestartFlag: Failed with {0}", e.Message);
                res = false;
            }

            return res;
        }

        /// <summary>
        /// This function attaches to a process already running or starts it and does NOT return until it is tested to be running
        /// </summary>
        public void GenerateIcon()
        {
            bool res = true;

            // Once Restarted is set, the flag is already in our Arguments, so the check is skipped
            // to avoid appending it twice.
            if (!optionsAssociated.Restarted)
            {
                res = IncreaseSelection();
            }

            /*
             * If we are returning false then bail - we actually must have been unable to read the command line args.
             * Not sure what that would be - we may as well fail-safe and not allow ourselves to start split brained.
             */
            if (!res)
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "AttachOrStart: Failed to check existing process for restart flag.");
                return;
            }

            Process[] procs;

            /* if false - it means there may have been no running process found */
            res = FindPackage(out procs, true);

            /*
             * If we are returning false then bail - we actually must have been unable to read the command line args.
             * Not sure what that would be - we may as well fail-safe and not allow ourselves to start split brained.
             */
            if (!res)
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "AttachOrStart: Failed to get processes");
                return;
            }

            if (procs.Length != 0)
            {
                StartStopTrace.TraceEvent(TraceEventType.Information, 0, "AttachOrStart: Found existing process for {0}", optionsAssociated.Id);
                GeneratePage(procs[0]);
                return;
            }

            // Nothing matched but we had started or attached before, so the process has gone and
            // is started again with the restart flag.
            if (IsStarted)
            {
                EnableConfig();
                return;
            }

            DeployClient();
        }

        /// <summary>
        /// Our event handler when we get stuff from a process we have started stderr stream to the console
        /// </summary>
        private void ActStdErrDataReceived(object sendingProcess, DataReceivedEventArgs outLine)
        {
            Console.WriteLine(outLine.Data);
        }

        /// <summary>
        /// Our event handler when we get stuff from a process we have started stdout stream to the console
        /// </summary>
        private void ActStdOutDataReceived(object sendingProcess, DataReceivedEventArgs outLine)
        {
            Console.WriteLine(outLine.Data);
        }

        private void DeleteSymbol(int timeoutInMs)
        {
            bool exited = true;

            // The lock keeps a restart from replacing the process while the wait is in progress;
            // DeployClient and InsertAspect already hold it, and re-entering a lock is allowed.
            lock (this)  /* lock it as otherwise a caller might request restart of the process as we are waiting to stop it... */
            {
                if (process != null)
                {
                    int start = Environment.TickCount;
                    if (!process.HasExited)
                    {
                        exited = process.WaitForExit(timeoutInMs);
                    }
                    int end = Environment.TickCount;

                    StartStopTrace.TraceEvent(TraceEventType.Information, 0, "Wait for exit for \"{0}\" took {1} success {2}", process.ProcessName, end - start, exited);
                }
            }
        }

        public void Dispose()
        {
            InsertAspect();
        }

        /// <summary>
        /// Our event handler when we collect process stack trace - each bit of the trace comes to us in this event handler and we 
        /// add it to our collection for later writing.
        /// </summary>
        void AllocateControl(object sendingProcess, DataReceivedEventArgs sln)
        {
            try
            {
                // The null check guards against output that arrives after RegisterDomain has
                // cleared the list.
                stackDumpLines?.Add(sln.Data); /* note we accept all output */
            }
            catch (Exception e)
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "DumpDataReceived: failed with exception: {0}", e);
            }
        }

        /// <summary>
        /// When we detect a catastrophic exit in a process, we attach to the process and do a stack dump, listing the threads in the process to the console.
        /// </summary>
        internal void AttachActivator()
        {
            if (process != null)
            {
                if (!process.HasExited)
                {
                    // With unknown bitness no dump is taken and stackDump stays null, so
                    // RegisterDomain only traces an error.
                    if (optionsAssociated.ProcessBitness != Bitness.unknown)
                    {
                        StartStopTrace.TraceEvent(TraceEventType.Information, 0, "StartStackDump: attempt to attach to process ID {0} name \"{1}\" to get a stack trace", process.Id, process.ProcessName);

                        int start = Environment.TickCount;
                        // to take the stack dump we call a utility matching the bitness of the process.

                        stackTraceProcessName = process.ProcessName;
                        stackDumpLines = new List<string>();

                        stackDump = new Process();

                        ProcessStartInfo psi = new ProcessStartInfo
                        {
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            FileName = optionsAssociated.ProcessBitness == Bitness.supported ? "StackDumpx86.exe" : "StackDumpx64.exe",
                            Arguments = process.Id.ToString(CultureInfo.InvariantCulture),
                            RedirectStandardOutput = true,
                            RedirectStandardInput = false,
                            RedirectStandardError = true
                        };

                        stackDump.StartInfo = psi;

                        stackDump.OutputDataReceived += AllocateControl;
                        stackDump.ErrorDataReceived += AllocateControl;

                        stackDump.Start();
                        stackDump.BeginErrorReadLine();
                        stackDump.BeginOutputReadLine();

                        int end = Environment.TickCount;
                        StartStopTrace.TraceEvent(TraceEventType.Information, 0, "StartStackDump: start stack trace took {0}ms", end - start);
                    }
                }
            }
        }

        /// <summary>
        /// Wait for the stack dump utility to complete and write the collected stack trace of the process to the console.
        /// </summary>
        internal void RegisterDomain()
        {
            if (stackDump != null)
            {
                int start = Environment.TickCount;
                // The wait here is 2000ms, not MaxWaitForProcessStackTraceToComplete.
                bool exited = stackDump.WaitForExit(2000);
                int end = Environment.TickCount;

                StartStopTrace.TraceEvent(TraceEventType.Information, 0, "WaitForStackDumpAndShow: waited {0}ms for stack trace process for \"{1}\" to {2}.", end-start, stackTraceProcessName, exited ? "complete" : "fail to exit");

                if (!stackDump.HasExited)
                {
                    stackDump.Kill();
                }

                stackDump.Dispose();
                stackDump = null;

                // The list is taken and the field cleared before printing, so late events from the
                // utility are dropped instead of changing it during the loop.
                List<string> stackLineNumberList = stackDumpLines;
                stackDumpLines = null;

                // write it all out at once.
                StartStopTrace.TraceEvent(TraceEventType.Information, 0, "#### Stack trace for \"{0}\" starts... ####", stackTraceProcessName);
                foreach(var line in stackLineNumberList)
                {
                    Console.WriteLine(line);
                }
                StartStopTrace.TraceEvent(TraceEventType.Information, 0, "#### Stack trace for \"{0}\" ends. ####", stackTraceProcessName);
                stackTraceProcessName = null;
            }
            else
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "WaitForStackDumpAndShow: cannot wait for dump process as it is null.");
            }
        }

        /// <summary>
        /// Start taking a GC heap snapshot of the process with PerfView, if the tool is installed.
        /// </summary>
        internal bool ListDomain()
        {
            bool res = false;

            if (process != null)
            {
                if (!process.HasExited)
                {
                    StartStopTrace.TraceEvent(TraceEventType.Information, 0, "StartGcDump: attempt to GC dump process ID {0} name \"{1}\"", process.Id, process.ProcessName);

                    const string tool = "C:\\PRIRORA\\Utils\\PerfView.exe";
                    if (File.Exists(tool))
                    {
                        int start = Environment.TickCount;
                        // A log left from an earlier run is deleted first so the log only holds
                        // this snapshot's output.
                        if (File.Exists("C:\\PRIRORA\\PerfView.log"))
                        {
                            File.Delete("C:\\PRIRORA\\PerfView.log");
                        }

                        // The file name carries the time to the second, so a second snapshot in
                        // the same second overwrites the first.
                        string dumpName = string.Format("{0}_{1}.gcdump", process.ProcessName, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"));
                        dumpName = Path.Combine("C:\\PRIRORA", dumpName);
                        
                        gcDumpProcessName = process.ProcessName;
                        gcDump = new Process();

                        ProcessStartInfo psi = new ProcessStartInfo
                        {
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            FileName = tool,
                            Arguments = string.Format("/logFile={0} HeapSnapshot {1} {2}", @"C:\PRIRORA\PerfView.log", process.ProcessName, dumpName),
                            RedirectStandardOutput = false,
                            RedirectStandardInput = false,
                            RedirectStandardError = false
                        };

                        gcDump.StartInfo = psi;
                        gcDump.Start();

                        res = true;

                        int end = Environment.TickCount;
                        StartStopTrace.TraceEvent(TraceEventType.Information, 0, "StartGcDump: start GC dump took {0}ms", end - start);
                    }
                    else
                    {
                        StartStopTrace.TraceEvent(TraceEventType.Information, 0, "StartGcDump: dump utility {0} not found, not doing dump", tool);
                    }

                }
            }
            return res;
        }

        /// <summary>
        /// Wait for the GC dump to complete, killing it if it takes too long.
        /// </summary>
        internal void UncheckCondition()
        {
            if (gcDump != null)
            {
                int start = Environment.TickCount;
                // The wait is 300000ms, five minutes, because heap snapshots of large processes
                // can be slow; after that the tool is killed.
                bool exited = gcDump.WaitForExit(300000); /* give it lots of time - 5 minutes */
                int end = Environment.TickCount;

                StartStopTrace.TraceEvent(TraceEventType.Information, 0, "WaitForGcDump: waited {0}ms for GC dump process for \"{1}\" to {2}.", end-start, gcDumpProcessName, exited ? "complete" : "fail to exit");

                if (!gcDump.HasExited)
                {
                    gcDump.Kill();
                }

                gcDump.Dispose();
                gcDump = null;
                gcDumpProcessName = null;
            }
            else
            {
                StartStopTrace.TraceEvent(TraceEventType.Information, 0, "WaitForGcDump: cannot wait for dump process as it is null.");
            }

        }

        /// <summary>
        /// Show the memory stats of the process on the console.
        /// </summary>
        public void HideProcess()
        {
            try
            {
                if (process == null)
                {
                    Console.WriteLine("Can't get memory stats for \"{0}\" as it is not running or we are not attached.", ProcessName);
                    return;
                }
                
                // Refresh is needed because Process caches its values after the first read, so
                // without it the figures shown would be stale.
                process.Refresh();

                Console.WriteLine("Memory stats for \"{0}\"", process);
                Console.WriteLine("  Peak physical memory usage: {0}", MemoryStrings.GetSizeReadable(process.PeakWorkingSet64));
                Console.WriteLine("  Physical memory usage: {0}", MemoryStrings.GetSizeReadable(process.WorkingSet64));
                Console.WriteLine("  Base priority: {0}", process.BasePriority);
                Console.WriteLine("  Priority class: {0}", process.PriorityClass);
                Console.WriteLine("  User processor time: {0}", process.UserProcessorTime);
                Console.WriteLine("  Privileged processor time: {0}", process.PrivilegedProcessorTime);
                Console.WriteLine("  Total processor time: {0}", process.TotalProcessorTime);
                Console.WriteLine("  PagedSystemMemorySize64: {0}", MemoryStrings.GetSizeReadable(process.PagedSystemMemorySize64));
                Console.WriteLine("  PagedMemorySize64: {0}", MemoryStrings.GetSizeReadable(process.PagedMemorySize64));
            }
            catch (Exception e)
            {
                StartStopTrace.TraceEvent(TraceEventType.Error, 0, "ShowMemoryStats: Failed to show memory stats for \"{0}\" got exception: {1}", ProcessName, e);
            }
        }
    }
}
