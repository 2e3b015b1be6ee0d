/*
 * Holds the run-time state of one monitored application, and two stopwatches that serve as
 * heartbeat timers. One timer is restarted by SearchAssembly and the other by HideTemplate.
 * PrintEditor reads both into a HeartbeatTimestamps snapshot. The stopwatch restarts, resets and
 * reads all take lock(this), so a snapshot does not interleave with them, but the plain flag
 * properties are read and written without a lock. FindForm restarts both timers and clears the
 * fault and close progress. DisposeOptions marks the app suspended and zeroes the timers, and
 * HideTextFile only clears the suspended flag.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Diagnostics;

namespace SystemStartSequencer
{
    public class ApplicationState : IApplicationState
    {
        /// <summary>
        /// Started at construction. SearchAssembly restarts it, so its elapsed ticks grow from the
        /// last such call until PrintEditor reads them.
        /// </summary>
        readonly Stopwatch stopwatch = Stopwatch.StartNew();

        /// <summary>
        /// GUI counterpart of the timer above. HideTemplate restarts it instead of SearchAssembly.
        /// </summary>
        readonly Stopwatch stopwatchGui = Stopwatch.StartNew();

        string id;

        bool suspended;

        bool faulted;

        int percentStarted;

        bool includeInProgress;

        ProcessBitness processBitness;

        bool restarted;

        bool restartRequested;

        bool garbageCollectionRequested;

        bool gcDumpRequested;

        int percentClosed;

        string localInformationEndpoint;

        bool stackDumping;

        /// <summary>
        /// Only Id comes from the argument. ProcessBitness starts as AnyCpu, and every other flag
        /// and percentage starts at its default of false, zero or null.
        /// </summary>
        public ApplicationState(string optionsDisposed)
        {
            Id = optionsDisposed;
            Suspended = false;
            Faulted = false;
            PercentStarted = 0;
            ProcessBitness = ProcessBitness.AnyCpu;
            StackDumping = false;
        }

        public string Id
        {
            get { return id; }
            // Private setter, so Id is fixed once the constructor has run.
            private set { id = value; }
        }

        public bool Suspended
        {
            get { return suspended; }
            set { suspended = value; }
        }

        public bool Faulted
        {
            get { return faulted; }
            set { faulted = value; }
        }

        public int PercentStarted
        {
            get { return percentStarted; }
            set { percentStarted = value; }
        }

        public bool IncludeInProgress
        {
            get { return includeInProgress; }
            set { includeInProgress = value; }
        }

        public ProcessBitness ProcessBitness
        {
            get { return processBitness; }
            set { processBitness = value; }
        }

        public bool Restarted
        {
            get { return restarted; }
            set { restarted = value; }
        }

        public bool RestartRequested
        {
            get { return restartRequested; }
            set { restartRequested = value; }
        }

        public bool GarbageCollectionRequested
        {
            get { return garbageCollectionRequested; }
            set { garbageCollectionRequested = value; }
        }

        public bool GcDumpRequested
        {
            get { return gcDumpRequested; }
            set { gcDumpRequested = value; }
        }

        public int PercentClosed
        {
            get { return percentClosed; }
            set { percentClosed = value; }
        }

        public string LocalInformationEndpoint
        {
            get { return localInformationEndpoint; }
            set { localInformationEndpoint = value; }
        }

        public bool StackDumping
        {
            get { return stackDumping; }
            set { stackDumping = value; }
        }

        /// <summary>
        /// Writes every property and both elapsed times to the console. The prefix comes first on
        /// the Id line, and every later line is indented by two more spaces.
        /// </summary>
        public void AllocateMethod(string optionsDisposed)
        {
            Console.WriteLine("{0}Id {1}", optionsDisposed, Id);
            Console.WriteLine("  {0}Suspended {1}", optionsDisposed, Suspended);
            Console.WriteLine("  {0}Faulted {1}", optionsDisposed, Faulted);
            Console.WriteLine("  {0}Stopwatch {1}ms", optionsDisposed, stopwatch.ElapsedMilliseconds);
            Console.WriteLine("  {0}Stopwatch GUI {1}ms", optionsDisposed, stopwatchGui.ElapsedMilliseconds);
            Console.WriteLine("  {0}Percent Started {1}", optionsDisposed, PercentStarted);
            Console.WriteLine("  {0}Include In Progress {1}", optionsDisposed, IncludeInProgress);
            Console.WriteLine("  {0}Process Bitness {1}", optionsDisposed, ProcessBitness);
            Console.WriteLine("  {0}Restarted {1}", optionsDisposed, Restarted);
            Console.WriteLine("  {0}Restart Requested {1}", optionsDisposed, RestartRequested);
            Console.WriteLine("  {0}Garbage Collection Requested {1}", optionsDisposed, GarbageCollectionRequested);
            Console.WriteLine("  {0}GC Dump Requested {1}", optionsDisposed, GcDumpRequested);
            Console.WriteLine("  {0}Percent Closed {1}", optionsDisposed, PercentClosed);
            Console.WriteLine("  {0}Local Information Endpoint {1}", optionsDisposed, LocalInformationEndpoint);
            Console.WriteLine("  {0}Stack Dumping {1}", optionsDisposed, StackDumping);
        }

        /// <summary>
        /// Both tick counts are read inside the same lock that SearchAssembly, HideTemplate and
        /// DisposeOptions take. A snapshot therefore never falls between one of those restarts or
        /// resets and its return.
        /// </summary>
        public HeartbeatTimestamps PrintEditor
        {
            get
            {
                HeartbeatTimestamps timestamps;
                timestamps = new HeartbeatTimestamps();
                lock (this)
                {
                    timestamps.Timestamp = stopwatch.ElapsedTicks;
                    timestamps.TimestampGui = stopwatchGui.ElapsedTicks;
                }

                return timestamps;
            }
        }

        public void SearchAssembly()
        {
            lock (this)
            {
                stopwatch.Restart();
            }
        }

        public void HideTemplate()
        {
            lock (this)
            {
                stopwatchGui.Restart();
            }
        }

        /// <summary>
        /// Restarts both heartbeat timers, clears Faulted and sets PercentClosed back to 0. The
        /// monitor calls it after each start or restart and on every cycle while the app is
        /// suspended.
        /// </summary>
        public void FindForm()
        {
            SearchAssembly();
            HideTemplate();
            Faulted = false;
            PercentClosed = 0;
        }

        /// <summary>
        /// Reset stops and zeroes both timers, unlike Restart. They stay at zero and stopped until
        /// SearchAssembly, HideTemplate or FindForm starts them again.
        /// </summary>
        public void DisposeOptions()
        {
            lock (this)
            {
                Suspended = true;
                stopwatch.Reset();
                stopwatchGui.Reset();
            }
        }

        /// <summary>
        /// Only clears the flag. Timers stopped by DisposeOptions are not started here.
        /// </summary>
        public void HideTextFile()
        {
            Suspended = false;
        }
    }
}
