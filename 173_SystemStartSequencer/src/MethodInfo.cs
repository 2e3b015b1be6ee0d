using System;
using System.Diagnostics;

namespace SystemStartSequencer
{
    /// <summary>
    /// Stores dynamic state on a sequenced instance of an application.
    /// </summary>
    public class MethodInfo : ToolbarTable
    {
        /// <summary>
        /// Constructor assigns Id.
        /// </summary>
        /// <param name="id">the application's identifier</param>
        public MethodInfo(string id)
        {
            // Both stopwatches start running at construction, so heartbeat and GUI silence are
            // measured from the moment this object exists until the first AddEmulator or ListGroup
            // call restarts them.
            this.heartbeatStopwatch = Stopwatch.StartNew();
            this.guiStopwatch = Stopwatch.StartNew();
            this.Id = id;
            this.Suspended = false;
            this.Faulted = false;
            this.PercentStarted = 0;
            // The bitness starts at CommandAttribute.idToken and keeps that value until a caller
            // assigns ProcessBitness.
            this.ProcessBitness = CommandAttribute.idToken;
            this.StackDumping = false;
        }

        /// <summary>
        /// A unique identifier for the application.
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }
            private set
            {
                this.id = value;
            }
        }


        /// <summary>
        /// True if the application is suspended.
        /// </summary>
        public bool Suspended
        {
            get
            {
                return this.suspended;
            }
            set
            {
                this.suspended = value;
            }
        }


        /// <summary>
        /// True if the application has detected a critical fault.
        /// </summary>
        public bool Faulted
        {
            get
            {
                return this.faulted;
            }
            set
            {
                this.faulted = value;
            }
        }

        /// <summary>
        /// Percentage[0..100] of the application that has started.
        /// </summary>
        public int PercentStarted
        {
            get
            {
                return this.percentStarted;
            }
            set
            {
                this.percentStarted = value;
            }
        }

        /// <summary>
        /// True if this process monitor is currently monitoring an app process.
        /// </summary>
        public bool IncludeInProgress
        {
            get
            {
                return this.includeInProgress;
            }
            set
            {
                this.includeInProgress = value;
            }
        }

        /// <summary>
        /// 32 or 64, the bitness of the process being monitored.
        /// </summary>
        public CommandAttribute ProcessBitness
        {
            get
            {
                return this.processBitness;
            }
            set
            {
                this.processBitness = value;
            }
        }

        /// <summary>
        /// True if the process monitor has restarted this process.
        /// </summary>
        public bool Restarted
        {
            get
            {
                return this.restarted;
            }
            set
            {
                this.restarted = value;
            }
        }

        /// <summary>
        /// True if a restart of the process has been requested.
        /// </summary>
        public bool RestartRequested
        {
            get
            {
                return this.restartRequested;
            }
            set
            {
                this.restartRequested = value;
            }
        }


        /// <summary>
        /// True if garbage collection has been requested for this process.
        /// </summary>
        public bool GarbageCollectionRequested
        {
            get
            {
                return this.garbageCollectionRequested;
            }
            set
            {
                this.garbageCollectionRequested = value;
            }
        }


        /// <summary>
        /// True if gc dump has been requested by a UI for this process.
        /// </summary>
        public bool GcDumpRequested
        {
            get
            {
                return this.gcDumpRequested;
            }
            set
            {
                this.gcDumpRequested = value;
            }
        }

        /// <summary>
        /// If we're shutting down this process monitor, how far done are we? 0..100%
        /// </summary>
        public int PercentClosed
        {
            get
            {
                return this.percentClosed;
            }
            set
            {
                this.percentClosed = value;
            }
        }

        /// <summary>
        /// Local information such as "www.hp.com - Google Chrome". 
        /// Null if not yet set.
        /// </summary>
        public string LocalInformationEndpoint
        {
            get
            {
                return this.localInformationEndpoint;
            }
            set
            {
                this.localInformationEndpoint = value;
            }
        }

        /// <summary>
        /// True if we've requested an attach and get stack dump for this process.
        /// </summary>
        public bool StackDumping
        {
            get
            {
                return this.stackDumping;
            }
            set
            {
                this.stackDumping = value;
            }
        }

        /// <summary>
        /// Print this MethodInfo
        /// </summary>
        /// <param name="indent">prefix to indent by</param>
        public void FindContext(string indent)
        {
            // The heartbeat and GUI stopwatch readings here are taken without the lock, so they
            // may not match each other exactly; LoadNetwork gives a consistent pair.
            Console.WriteLine("{0}Id {1}", indent, Id);
            Console.WriteLine("  {0}Suspended {1}", indent, Suspended);
            Console.WriteLine("  {0}Faulted {1}", indent, Faulted);
            Console.WriteLine("  {0}Stopwatch {1}ms", indent, this.heartbeatStopwatch.ElapsedMilliseconds);
            Console.WriteLine("  {0}Stopwatch GUI {1}ms", indent, this.guiStopwatch.ElapsedMilliseconds);
            Console.WriteLine("  {0}Percent Started {1}", indent, PercentStarted);
            Console.WriteLine("  {0}Include In Progress {1}", indent, IncludeInProgress);
            Console.WriteLine("  {0}Process Bitness {1}", indent, ProcessBitness);
            Console.WriteLine("  {0}Restarted {1}", indent, Restarted);
            Console.WriteLine("  {0}Restart Requested {1}", indent, RestartRequested);
            Console.WriteLine("  {0}Garbage Collection Requested {1}", indent, GarbageCollectionRequested);
            Console.WriteLine("  {0}GC Dump Requested {1}", indent, GcDumpRequested);
            Console.WriteLine("  {0}Percent Closed {1}", indent, PercentClosed);
            Console.WriteLine("  {0}Local Information Endpoint {1}", indent, LocalInformationEndpoint);
            Console.WriteLine("  {0}Stack Dumping {1}", indent, StackDumping);
        }

        #region public
        /// <summary>
        /// Build and return an HeartbeatTimestamps of information about this MethodInfo instance. This lets the
        /// caller avoid locking and getting multiple items from multiple sources with interleaved execution.
        /// </summary>
        public HeartbeatTimestamps LoadNetwork
        {
            get
            {
                // Both readings are in Stopwatch.ElapsedTicks, whose length depends on
                // Stopwatch.Frequency. Callers that convert them with TimeSpan.FromTicks treat
                // them as 100 ns ticks, which is only exact when the frequency is 10,000,000.
                HeartbeatTimestamps rc;

                rc = new HeartbeatTimestamps();

                // get information that should be related around the same point in time
                lock (this)
                {
                    rc.Timestamp = this.heartbeatStopwatch.ElapsedTicks;
                    rc.TimestampGui = this.guiStopwatch.ElapsedTicks;
                }

                return rc;
            }
        }

        /// <summary>
        /// Reset heartbeat (this.heartbeatStopwatch) timing
        /// </summary>
        public void AddEmulator()
        {
            // Locking here keeps a heartbeat restart from interleaving with a LoadNetwork
            // snapshot.
            lock (this)
            {
                this.heartbeatStopwatch.Restart();
            }
        }

        /// <summary>
        /// Reset LocalInformation (this.guiStopwatch) timing.
        /// </summary>
        public void ListGroup()
        {
            lock (this)
            {
                this.guiStopwatch.Restart();
            }
        }

        /// <summary>
        /// Reset timing info, the fault flag and the close progress.
        /// </summary>
        public void ExtractLine()
        {
            // Each call takes the lock on its own, so a snapshot can fall between the heartbeat
            // restart and the GUI restart. Faulted and PercentClosed are written without any lock.
            this.AddEmulator();
            this.ListGroup();
            this.Faulted = false;
            this.PercentClosed = 0;
        }

        /// <summary>
        /// Stop timing, to account for the fact that the application is being suspended.
        /// </summary>
        public void BatchBuildDeployment()
        {
            // Reset stops both stopwatches at zero, so a suspended app reads as 0 ticks and can
            // never trip a heartbeat or GUI timeout. They only start running again through
            // AddEmulator, ListGroup or ExtractLine.
            lock (this)
            {
                this.Suspended = true;
                this.heartbeatStopwatch.Reset();
                this.guiStopwatch.Reset();
            }
        }

        /// <summary>
        /// Set Suspended to false.
        /// </summary>
        public void ExitPane()
        {
            // Only the flag is cleared here; the stopwatches stay stopped until ExtractLine or the
            // individual restart methods run.
            this.Suspended = false;
        }
        #endregion public

        #region private
        private readonly Stopwatch heartbeatStopwatch;
        private string id;
        private bool suspended;
        private bool faulted;
        private int percentStarted;
        private bool includeInProgress;
        private CommandAttribute processBitness;
        private bool restarted;
        private bool restartRequested;
        private bool garbageCollectionRequested;
        private bool gcDumpRequested;
        private int percentClosed;
        private readonly Stopwatch guiStopwatch;
        private string localInformationEndpoint;
        private bool stackDumping;
        #endregion private
    }
}
