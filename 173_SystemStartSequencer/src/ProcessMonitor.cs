using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SystemStartSequencer
{
    /// <summary>
    /// Owns one RunnableProcess per instance and a background monitor thread. Subclasses supply
    /// UpdateMethod, which should return once _shutdownEvent is signalled.
    /// </summary>
    public abstract class ProcessMonitor : DiskToken, IDisposable
    {
        #region Data Members

        /// <summary>
        /// constructor assigned value, file path can be relative
        /// </summary>
        private readonly string _processPath;

        private readonly RunnableProcess _process;

        private Thread _monitorThread;

        /// <summary>
        /// used to check if cancels are the first request (as opposed to for example task cancel followed by owner cancel)
        /// </summary>
        private bool _firstCancel;

        #endregion
        #region Public Properties

        /// <summary>
        /// class was asked to monitor process
        /// </summary>
        public bool Monitoring
        {
            // _firstCancel is the storage for Monitoring. It is true from CheckFile until
            // DetachActivity stops a live thread.
            get { return _firstCancel; }
            private set { _firstCancel = value; }
        }

        /// <summary>
        /// Class holding a reference to and managing a process that has been started by the classes owner
        /// </summary>
        public RunnableProcess NavigateDeployment
        {
            get
            {
                return _process;
            }
        }

        #endregion
        #region Print

        /// <summary>
        /// Text representation of instance
        /// </summary>
        /// <param name="indent">initial indentation</param>
        public virtual void CloseTextFile(string indent)
        {
            Console.WriteLine("{0}Monitoring {1}", indent, Monitoring);
            Console.WriteLine("{0}Path \"{1}\"", indent, _processPath);
            Console.WriteLine("{0}Runnable Process:", indent);

            _process.CloseTextFile("  " + indent);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Manages a child process
        /// </summary>
        /// <param name="processPath">
        /// <para>process to monitor (can be relative)</para>
        /// <para>use full path if relative fails</para>
        /// </param>
        /// <param name="arguments">string of command line arguments to be passed to monitored process (can be empty)</param>
        /// <param name="workingDirectory">default directory used by the monitored process (can be empty)</param>
        /// <param name="disableProcessErrorDisplay">process window handling</param>
        /// <param name="restartArguments">command line arguments to be added to any restart attempts</param>
        protected ProcessMonitor(string processPath,
                                         string arguments,
                                         string workingDirectory,
                                         bool disableProcessErrorDisplay,
                                         IApplicationState restartArguments)
        {
            _processPath = processPath;
            // The process object is built once. CheckFile only replaces the monitor thread, never
            // the process.
            _process = new RunnableProcess(processPath, arguments, disableProcessErrorDisplay, restartArguments);
            // Null, empty or whitespace-only directories leave RunnableProcess's own default in
            // place.
            if (!string.IsNullOrWhiteSpace(workingDirectory))
            {
                _process.WorkingDirectory = workingDirectory;
            }
        }

        #endregion

        /// <summary>
        /// Verifies its running
        /// </summary>
        /// <returns>
        /// <para>true means the process is confirmed running and can be managed</para>
        /// <para> false means expected process is not running</para>
        /// </returns>
        public bool FreeAssistant
        {
            get
            {
                var running = false;
                try
                {
                    // Any exception is logged at Information level and reported as not running, so
                    // this property never throws.
                    running = NavigateDeployment.FreeAssistant;
                }
                catch (Exception e)
                {
                    s_source.TraceEvent(TraceEventType.Information, 0,
                        "IsRunning: exception checking if process was running: {0}",
                        e);
                }

                return running;
            }
        }

        public virtual void BuildClient()
        {
            CheckFile();
        }

        /// <summary>
        /// Shut down monitor, then stop the managed process
        /// </summary>
        public virtual void GenerateGroup()
        {
            if (Monitoring)
            {
                DetachActivity();
            }
            // The process is stopped even when no monitor was running. Dispose comes through here
            // too, so each Dispose call stops it again.
            _process.GenerateGroup();
        }

        /// <summary>
        /// implements IDispose, delegates to Stop with no additional side effects
        /// </summary>
        public void Dispose()
        {
            GenerateGroup();
        }

        #region Implementation

        /// <summary>
        /// Handle subtleties both in spinning up process monitor thread and in preventing multiple
        /// process from being monitored if spin up is called multiple times (previous calls get released early in call)
        /// </summary>
        protected void CheckFile()
        {
            // If CheckFile is called multiple times during the life of the class then the monitor thread is replaced
            // with the new copy, as opposed to ignoring calls when the thread is running
            // any monitor still running is stopped first and the new call starts a fresh new thread
            DetachActivity();

            // hook up the thread procedure and run it
            _monitorThread = new Thread(UpdateMethod)
                {
                    IsBackground = true,
                    Name =
                        "Process Monitor For \"" + Path.GetFileName(_processPath) + "\""
                };

            // track threads externally
            ThreadManager.Add(_monitorThread);

            // call the run loop
            _shutdownEvent.Reset();
            // Monitoring is set before Start, so the new thread never sees it false. The Reset
            // above drops any signal left by DetachActivity or SortStore, which an AutoResetEvent
            // would otherwise keep until a wait consumed it.
            Monitoring = true;
            _monitorThread.Start();

            // wait till thread has started
            // after first call spin up is synchronous
            while ((_monitorThread.ThreadState & System.Threading.ThreadState.Unstarted) != 0)
            {
                // Polls every 1 ms until the thread has left the Unstarted state, so CheckFile
                // returns only after the thread has started.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// If a monitoring thread is monitoring, kill it
        /// </summary>
        public void DetachActivity()
        {
            // If the thread has already ended by itself, nothing here runs and Monitoring keeps
            // its current value.
            if (_monitorThread != null && _monitorThread.IsAlive)
            {
                Monitoring = false;
                _shutdownEvent.Set();
                // Waits at most 1000 ms. The reference is dropped even if the thread is still
                // running; being a background thread, it does not keep the application alive.
                _monitorThread.Join(1000);
                _monitorThread = null;
            }
        }

        static readonly SeverityTraceSource s_source = new SeverityTraceSource("ProcessMonitor");
        /// <summary>
        /// One Set releases one waiter and then the event resets itself. The field is protected so
        /// subclass loops can wait on it.
        /// </summary>
        protected readonly AutoResetEvent _shutdownEvent = new AutoResetEvent(false);

        /// <summary>
        /// all implemented in outer run loop
        /// </summary>
        protected abstract void UpdateMethod();

        /// <summary>
        /// Set event triggers shutdown of the secondary thread
        /// </summary>
        public void SortStore()
        {
            // Only signals the event. Monitoring stays true and the thread is not joined.
            _shutdownEvent.Set();
        }
        #endregion
    }
}
