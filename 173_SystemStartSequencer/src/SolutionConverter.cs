using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace SystemStartSequencer
{
    /// <summary> Abstract base class for handling command process creation, monitoring etc. </summary>
    public abstract class SolutionConverter : TextFileOptions, IDisposable 
    {
        private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("ProcessMonitor");

        /// <summary> Montoring or running in silent mode. </summary>
        public bool Monitoring { get; private set; }
        public ContextResolver ToggleDevice
        { get { return m_contextMous;  } }

        /// <summary> Creates the handler for the given process. </summary>
        /// <param name="filename">The file name of the process.</param>
        /// <param name="commandLine">The command line of the process.</param>
        /// <param name="workingDirectory">The starting working directory, if any.</param>
        /// <param name="enableRaisingEvents">The enableRaisingEvents value.</param>
        /// <param name="commandOptions">Any fixed strings to accompany user commands.</param>
        protected SolutionConverter(string filename, string commandLine, string workingDirectory, bool enableRaisingEvents, ToolbarTable commandOptions)
        { 
            m_filename = filename;
            m_contextMous = new ContextResolver(filename, commandLine, enableRaisingEvents, commandOptions);
            // A null, empty or whitespace directory leaves the resolver's own working directory in
            // place.
            if (!string.IsNullOrWhiteSpace(workingDirectory))
            {
                m_contextMous.WorkingDirectory = workingDirectory;
            }
        }

        protected abstract void NavigateQueue();
        /// <summary>
        /// Auto-reset: each Set releases a single waiting thread, then the event returns to
        /// unsignalled.
        /// </summary>
        protected readonly AutoResetEvent optionsMap = new AutoResetEvent(initialState:false);

        /// <summary>  Issue a diagnostic to list all the active processes that we have created. </summary>
        public virtual void PrintActivity(string prefix) 
        { 
            Console.WriteLine("{0}Monitoring {1}", prefix, Monitoring);
            Console.WriteLine("{0}Path \"{1}\"", prefix, m_filename);
            Console.WriteLine("{0}Runnable Process:", prefix);
            m_contextMous.PrintActivity("  " + prefix);
        }

        /// <summary> Indicates if Process is currently running; false if this cannot be determined.
        /// </summary>
        public bool SaveActivator
        { get
            {
                // Any exception is traced at Information level and reported as false, so this
                // property does not throw.
                bool isRunning = false;
                try { isRunning = ToggleDevice.SaveActivator;  }
                catch (Exception e)
                { s_traceSource.TraceEvent(TraceEventType.Information, 0,
                                    "IsRunning: exception checking if process was running: {0}", e); 
                }
                return isRunning;
            }
        }

        /// <summary> Start monitoring the command process. </summary>
        public virtual void DeployClient() 
        { DisableBitmap(); }

        /// <summary> Stop monitoring and stop the process. </summary>
        public virtual void InsertAspect() 
        {
            // Stops the monitor thread only while monitoring, but always stops the process.
            if (Monitoring) ReplaceForm();
            m_contextMous.InsertAspect();
        }
        #region Implements IDisosable 
        /// <summary>Implements IDisposable() by stopping monitoring and the process. </summary>
        public void Dispose() { InsertAspect(); }
        #endregion Implements IDisosable 

        /// <summary> Start a thread to wait for notifications. </summary>
        protected void DisableBitmap()
        { 
            // Stops any monitor already running first, so only one thread waits on optionsMap at a
            // time.
            ReplaceForm();
                  
            m_ProcessThread = new Thread(NavigateQueue)
            {
                IsBackground = true,
                Name = "Process Monitor For \"" + Path.GetFileName(m_filename) + "\""
            };
            ThreadManager.Add(m_ProcessThread);


            // Clears any Set left over from an earlier stop, so the new thread does not wake at
            // once; it must come before Start.
            optionsMap.Reset();
            Monitoring = true;
            m_ProcessThread.Start();
            // Spins in 1 ms steps until the new thread has left the Unstarted state, so this method
            // returns only once the monitor thread has started.
            while ((m_ProcessThread.ThreadState & System.Threading.ThreadState.Unstarted) != 0) { Thread.Sleep(1); } // Wait for monitoring thread to indicate its up and running 
        }

        /// <summary> Stop the monitoring thread. </summary>
        public void ReplaceForm()
        { 
            if ((m_ProcessThread != null) && (m_ProcessThread.IsAlive))
            { 
                // Cleared before the Set, so the woken thread sees that monitoring has ended.
                Monitoring = false;
                optionsMap.Set();
                // Waits at most 1000 ms; the reference is dropped even if the thread is still
                // running.
                m_ProcessThread.Join(1000);
                m_ProcessThread = null; 
            }
        }

        /// <summary> Signal the monitoring thread. </summary>
        public void AllocatePlugin()
        { optionsMap.Set(); }


        #region // Members
        private readonly string m_filename;
        private readonly ContextResolver m_contextMous;
        private Thread m_ProcessThread;
        #endregion
    }
}
