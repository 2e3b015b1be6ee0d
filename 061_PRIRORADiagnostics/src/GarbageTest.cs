/*
 * Watches the process's memory from a background thread, traces changes and raises static events
 * when use crosses the configured high, maximum and normal thresholds. Under the "Garbage"
 * interpreter level it also offers commands to inspect GC settings, force collections, and grab or
 * free byte arrays for testing. The constructor stores the thresholds, registers the commands, and
 * starts a self-renewing finalizer object that traces each detected collection. It then hooks
 * shutdown so the reporter thread can be woken, and starts that thread. The reporter wakes every
 * ten seconds or when signalled, compares the GC heap and the working set with the last reported
 * values and the thresholds, and moves between normal and high states.
 */
using System;
using System.Runtime;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Strings;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// Carries the text passed to GarbageTestMessageCallback subscribers.
    /// </summary>
    public class GarbageTestEventArgs : EventArgs
    {
        private readonly string _message;

        public GarbageTestEventArgs(string message)
        {
            _message = message;
        }

        public string Message => _message;
    }

    /// <summary>
    /// This class provides infrastructure to allocate garbage collected memory, and then free it.
    /// It provides command line access to the two methods, plus an ability to force a garbage collect.
    /// </summary>
    public class GarbageTest
    {
        // Some commonly used constants
        public const long OneGigabyte = 1024 * 1024 * 1024;
        public const long OneMegabyte = 1024 * 1024;
        public const long OneKilobyte = 1024;

        /// <summary>
        /// This is how long memory use must have been high before exceeding the maximum raises the event.
        /// Give the app time to tidy itself up before shutting it down forcibly.
        /// </summary>
        private const long MaximumMemoryUseExceededGraceTimeMs = 30000;

        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("GarbageTest", SourceLevels.Information);

        /// <summary>
        /// These events are static, so subscribers hear them from any instance. The memory events
        /// pass the instance as sender, and the message callback passes null.
        /// </summary>
        public static event EventHandler<GarbageTestEventArgs> GarbageTestMessageCallback;
        public static event EventHandler MaximumMemoryUseExceeded;
        public static event EventHandler HighMemoryUse;
        public static event EventHandler ReturnedToNormalMemoryUse;

        /// <summary>
        /// All thresholds are in bytes and are compared against both the GC heap size and the
        /// working set. With the defaults, long.MaxValue means the high and maximum checks never
        /// fire. A normal level of 0 means the return-to-normal test, which needs both readings
        /// below it, never passes.
        /// </summary>
        public GarbageTest(long maximumMemoryUse = long.MaxValue,
            long highMemoryUse = long.MaxValue,
            long normalMemoryUse = 0,
            long physicalMemoryTraceDelta = DefaultPhysicalMemoryTraceDelta,
            long gcMemoryTraceDelta = DefaultGcMemoryTraceDelta)
        {
            _maximumMemoryUse = maximumMemoryUse;
            _highMemoryUse = highMemoryUse;
            _normalMemoryUse = normalMemoryUse;

            // Use the default if set to 0
            _gcMemoryTraceDelta = gcMemoryTraceDelta == 0
                ? DefaultGcMemoryTraceDelta
                : gcMemoryTraceDelta;

            // Use the default if set to 0
            _physicalMemoryTraceDelta = physicalMemoryTraceDelta == 0
                ? DefaultPhysicalMemoryTraceDelta
                : physicalMemoryTraceDelta;

            var ei = Singleton<Interp>.Instance.FindOrAddLevel("Garbage", "Garbage collection tests");
            ei.AddCmd(new Cmd("Show", "Show garbage collector settings", CmdShow));
            ei.AddCmd(new Cmd("SETLatency", "Sets latency mode", CmdLatency,
                new MandatoryArgument("mode", $"Latency mode to use ({EnumNames(typeof(GCLatencyMode))})")));
            ei.AddCmd(new Cmd("COllect", "Force garbage collector to run, with arguments.", CmdCollect,
                new MandatoryArgument("generation", "Generation to collect"),
                new MandatoryArgument("mode", $"Mode for garbage collection ({EnumNames(typeof(GCCollectionMode))})")));
            ei.AddCmd(new Cmd("Force", "Force a full GC in the same way the app does.", CmdForce,
                new OptionalArgument("loh", "Compact Large Object Heap")));
            ei.AddCmd(new Cmd("GRAB", "Grab some memory", CmdGrab,
                new MandatoryArgument("bytes", "Size in bytes of chunk to grab"),
                new OptionalArgument("num", "Number of chunks to grab")));
            ei.AddCmd(new Cmd("FREE", "Free some memory", CmdFree,
                new OptionalArgument("num", "Number of chunks to remove")));
            ei.AddCmd(new Cmd("MONitor", "Monitor memory usage: Monitor (start/stop) [milliseconds between checks]",
                CmdMonitor,
                new MandatoryArgument("state", "start/stop"),
                new OptionalArgument("time", "Time in milliseconds between messages. 0 to disable")));
            ei.AddCmd(new Cmd("Message", "Toggles showing of GC messages on the status bar", CmdMessage));

            // This static method will set up a class that will get its finalizer called when garbage collection occurs
            // This allows us to trace garbage collections.
            GcWatcher.Start();

            // Signalling on shutdown wakes the reporter from its ten-second wait, so it does not
            // wait out the timeout, and it forces one last Information report.
            LifetimeManagement.OnBeginShutDown += StopMemoryMonitoring;

            // These are baselines for the change test in MemorySizeReporter. They move only when a
            // report is actually traced, not on every sample.
            _memoryLastGc = GC.GetTotalMemory(false);
            _memoryLastPhysical = Process.GetCurrentProcess().WorkingSet64;
            // As a background thread it does not keep the process alive at exit.
            Thread thread = new Thread(MemorySizeReporter)
            {
                IsBackground = true,
                Name = "Memory Size Reporter",
                Priority = ThreadPriority.Highest
            };
            ThreadManager.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Blocks the caller for at least one second. It runs a full collection, waits for
        /// finalizers, sleeps, and then runs a second full collection so that memory released by
        /// those finalizers is also reclaimed. The trace reports the elapsed time of the whole
        /// sequence.
        /// </summary>
        public static void ForceGc2(string forcedBy, bool compactLargeObjectHeap = true)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0,
                "Collecting garbage on behalf of \"{0}\"{1}.", forcedBy, compactLargeObjectHeap ? " (including LOH)" : "");

            // Collect and wait for completion		
            int start = Environment.TickCount;
            // CompactOnce applies to the next blocking full collection, which is the GC.Collect
            // just below, and the runtime then resets the mode to Default.
            if (compactLargeObjectHeap) GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // We don't normally do it, but we're going to wait a bit for things to calm down, because
            // some finalizers might have freed memory for other objects. Ugly, but necessary until we have proper memory tracking.
            // Just doing another compaction doesn't seem to be sufficient, which suggests more finalizing is still
            // needed, so we'll wait a bit to get the first round done, then do our GC. We can't just compact only the
            // ephemeral segment, because some of the memory may have been freed in previous GCs. Horrible, because one
            // could free the memory of the ephemeral segment first, and then we'd not reclaim it. We need proper tracking.
            Thread.Sleep(1000);
            GC.Collect();
            int end = Environment.TickCount;

            TraceSource.TraceEvent(TraceEventType.Information, 0,
                "Collecting garbage took {0}ms", end - start);
        }

        /// <summary>
        /// It is static because the GcWatcher finalizer calls it. Messages are dropped while
        /// _showGcMessages is false, which is the starting state.
        /// </summary>
        private static void FireInformEvent(string message)
        {
            if (!_showGcMessages)
                return;

            GarbageTestMessageCallback?.Invoke(null, new GarbageTestEventArgs(message));
        }

        private string EnumNames(Type enumType)
        {
            string[] names = Enum.GetNames(enumType);
            StringBuilder sb = new StringBuilder();
            foreach (var name in names)
            {
                sb.Append(name);
                sb.Append("|");
            }

            return sb.ToString();
        }

        #region Memory monitoring

        /// <summary>
        /// These references keep the grabbed arrays alive so the GC cannot reclaim them until
        /// CmdFree drops them.
        /// </summary>
        private readonly List<byte[]> _grabbed = new List<byte[]>();

        /// <summary>
        /// Collection counts per generation last seen by the memory size reporter.
        /// </summary>
        private static readonly int[] _cnt = new int[GC.MaxGeneration + 1];

        /// <summary>
        /// An AutoResetEvent resets itself after releasing one wait, so each Set causes exactly one
        /// early wake of the reporter loop.
        /// </summary>
        private static readonly AutoResetEvent _monitorShutdown = new AutoResetEvent(false);
        /// <summary>
        /// The single-argument Timer constructor starts with infinite due time and period, so
        /// nothing is printed until CmdMonitor calls Change.
        /// </summary>
        private readonly Timer _traceTimer = new Timer(ShowMonitorInformation);
        /// <summary>
        /// Set once and never cleared, so MaximumMemoryUseExceeded fires at most once per instance.
        /// </summary>
        private bool _inMaximumMemoryUseExceeded;
        /// <summary>
        /// Holds the Environment.TickCount value at which the grace period started; 0 means none is
        /// running. Cleared on the return to normal.
        /// </summary>
        private long _firstMemoryExcessTme;
        private long _memoryLastGc;
        private long _memoryLastPhysical;
        private readonly long _maximumMemoryUse;
        private readonly long _highMemoryUse;
        private readonly long _normalMemoryUse;
        private readonly long _physicalMemoryTraceDelta;
        private readonly long _gcMemoryTraceDelta;
        
        // If a trace delta of 0 is given, the defined default is used.
        public const long DefaultGcMemoryTraceDelta = 104857600;
        /// <summary>
        /// These defaults are 100 MB (100 × 1,048,576 bytes) for the GC heap and 25 MB for the
        /// working set.
        /// </summary>
        public const long DefaultPhysicalMemoryTraceDelta = 26214400;
        /// <summary>
        /// Stays true from the high-memory warning until the return-to-normal message, so
        /// HighMemoryUse is raised only once per episode.
        /// </summary>
        private bool _inHighMemoryUse;
        /// <summary>
        /// Static, shared by all instances, and flipped by the Message command.
        /// </summary>
        private static bool _showGcMessages;

        private void StopMemoryMonitoring(object sender, EventArgs e)
        {
            _monitorShutdown.Set();
        }

        /// <summary>
        /// "YOU" is the name shown in the trace as the one forcing the collection. Without the loh
        /// argument, ForceGc2's default compacts the large object heap.
        /// </summary>
        private void CmdForce(UserArgumentValues argumentValues)
        {
            if (argumentValues.ArgumentIsPresent("loh"))
            {
                argumentValues.GetBoolValueForArgument("loh", out bool includeLoh);
                ForceGc2("YOU", includeLoh);
            }
            else
            {
                ForceGc2("YOU");
            }
        }

        private void CmdMessage()
        {
            _showGcMessages = !_showGcMessages;
            Console.WriteLine("{0} GC messages on status bar.", _showGcMessages ? "Show" : "Don't show");
        }

        /// <summary>
        /// Accepts "start" or "stop" in any letter case; anything else prints the usage text and
        /// changes nothing.
        /// </summary>
        private void CmdMonitor(UserArgumentValues argumentValues)
        {
            String value;

            if (!argumentValues.ArgumentIsPresent("state"))
            {
                Console.WriteLine("You must specify 'start' or 'stop', e.g. \"Monitor start\"");
                return;
            }

            argumentValues.GetValueForArgument("state", out value);
            bool doStart = value.Equals("start", StringComparison.OrdinalIgnoreCase);
            bool doStop = value.Equals("stop", StringComparison.OrdinalIgnoreCase);

            if (!doStart && !doStop)
            {
                Console.WriteLine("You must specify 'start' or 'stop', e.g. \"Monitor start\"");
                return;
            }

            if (doStop)
            {
                Console.WriteLine("Monitor stopped");
                // A due time of 0 fires the callback once more immediately, and a period of 0
                // disables any further firing.
                _traceTimer.Change(0, 0);
                return;
            }

            // Starting
            int checkMilliseconds = 1000;
            if (argumentValues.ArgumentIsPresent("time"))
            {
                argumentValues.GetInt32ValueForArgument("time", out checkMilliseconds);
            }

            _traceTimer.Change(0, checkMilliseconds);
            Console.WriteLine("Monitor started. Checking every {0} milliseconds", checkMilliseconds);
        }

        /// <summary>
        /// Runs on a thread-pool thread from _traceTimer. An exception is traced and swallowed
        /// unless ProcessUtil says unhandled exceptions terminate the process, in which case it is
        /// rethrown. The debug name is cleared either way.
        /// </summary>
        private static void ShowMonitorInformation(object _)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ShowMonitorInformation");

                Console.WriteLine("Memory used {0}", MemoryStrings.GetSizeReadable(GC.GetTotalMemory(false)));
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    "ShowMonitorInformation failed with {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void OnMaximumMemoryUseExceeded()
        {
            MaximumMemoryUseExceeded?.Invoke(this, EventArgs.Empty);
        }

        private void OnHighMemoryUse()
        {
            HighMemoryUse?.Invoke(this, EventArgs.Empty);
        }

        private void OnReturnedToNormalMemoryUse()
        {
            ReturnedToNormalMemoryUse?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each chunk is a separate array held in _grabbed. For example, "GRAB 1048576 4" keeps
        /// four 1 MB arrays alive. Arrays of 85,000 bytes or more land on the large object heap,
        /// which is what the loh option of Force compacts.
        /// </summary>
        private void CmdGrab(UserArgumentValues argumentValues)
        {
            if (argumentValues.ArgumentIsPresent("bytes"))
            {
                argumentValues.GetInt32ValueForArgument("bytes", out int noBytes);
                int numChunks = 1;
                if (argumentValues.ArgumentIsPresent("num")) argumentValues.GetInt32ValueForArgument("num", out numChunks);
                Console.WriteLine("Grabbing {0} chunks of {1}, total {2}", numChunks, MemoryStrings.GetSizeReadable(noBytes),
                    MemoryStrings.GetSizeReadable(noBytes * numChunks));
                for (int loop = 0; loop < numChunks; loop++)
                {
                    byte[] gc = new byte[noBytes];
                    _grabbed.Add(gc);
                }
            }
            else
            {
                Console.WriteLine("You must specify the number of bytes to grab");
            }
        }

        /// <summary>
        /// Only references are dropped here; the memory comes back at the next collection. The loop
        /// runs downward so the lower indices stay valid while removing. For example, with 5
        /// chunks, "FREE 2" removes index 1 and then index 0, the two oldest, and leaves 3. A count
        /// above the total is clamped to the total.
        /// </summary>
        private void CmdFree(UserArgumentValues argumentValues)
        {
            int num = _grabbed.Count; // Default to all;
            if (argumentValues.ArgumentIsPresent("num"))
            {
                argumentValues.GetInt32ValueForArgument("num", out num);
                if (num > _grabbed.Count) num = _grabbed.Count; // Might be more than we have, without error
            }

            Console.WriteLine("Freeing {0} chunks...", num);
            int freed = 0;
            for (int loop = num - 1; loop >= 0; loop--)
            {
                freed += _grabbed[loop].Length;
                _grabbed.RemoveAt(loop);
            }
            Console.WriteLine("Freed {0} in total. Now {1} chunks left.", MemoryStrings.GetSizeReadable(freed), _grabbed.Count);
        }

        /// <summary>
        /// Passes the parsed generation and mode straight to GC.Collect without checking that the
        /// arguments are present.
        /// </summary>
        private void CmdCollect(UserArgumentValues argumentValues)
        {
            argumentValues.GetInt32ValueForArgument("generation", out int generation);
            argumentValues.GetEnumValueForArgument("mode", out GCCollectionMode mode);
            GC.Collect(generation, mode);
        }

        private void MemorySizeReporter()
        {
            ThreadManager.Add();
            try
            {
                // lastMemory tracks the previous sample, for the Verbose "freed" message.
                // _memoryLastGc tracks the last reported value, for the change test.
                long lastMemory = GC.GetTotalMemory(false);
                long lastPhysicalMemory = Process.GetCurrentProcess().WorkingSet64;
                while (LifetimeManagement.ApplicationIsShuttingDown == false)
                {
                    // Returns true when StopMemoryMonitoring signalled and false after the
                    // 10-second timeout. The loop condition then ends the thread once shutdown has
                    // begun.
                    bool signalled = _monitorShutdown.WaitOne(10000);
                    long thisMemory = GC.GetTotalMemory(false);

                    string garbageCollectionStatistics = string.Empty;
                    // Builds text such as "[0:3][1:1]" for three generation-0 collections and one
                    // generation-1 collection since the last sample. It uses the outer _cnt, which
                    // is separate from the GcWatcher counts.
                    for (int i = 0; i <= GC.MaxGeneration; i++)
                    {
                        int freshCount = GC.CollectionCount(i);
                        if (freshCount > _cnt[i])
                            garbageCollectionStatistics += "[" + i + ":" + (freshCount - _cnt[i]) + "]";
                        _cnt[i] = freshCount;
                    }

                    if (thisMemory < lastMemory && TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                        TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                            "Freed up {0} {1}", MemoryStrings.GetSizeReadable(lastMemory - thisMemory), garbageCollectionStatistics);
                    lastMemory = thisMemory;
                    lastPhysicalMemory = Process.GetCurrentProcess().WorkingSet64;

                    // Report at normal information if either moved by more than the gcMemoryTraceDelta or physicalMemoryTraceDelta
                    // or it's been manually triggered.
                    bool change =
                        thisMemory > (_memoryLastGc + _gcMemoryTraceDelta) ||
                        thisMemory < (_memoryLastGc - _gcMemoryTraceDelta) ||
                        lastPhysicalMemory > (_memoryLastPhysical + _physicalMemoryTraceDelta) ||
                        lastPhysicalMemory < (_memoryLastPhysical - _physicalMemoryTraceDelta);
                    if (change || signalled)
                    {
                        TraceSource.TraceEvent(TraceEventType.Information, 0,
                            "GC memory used {0} total physical memory used {1}",
                            MemoryStrings.GetSizeReadable(GC.GetTotalMemory(false)),
                            MemoryStrings.GetSizeReadable(lastPhysicalMemory));
                        _memoryLastGc = thisMemory;
                        _memoryLastPhysical = lastPhysicalMemory;
                    }

                    // Either reading above _highMemoryUse enters the high state. Entering it also
                    // restarts the grace period used by the maximum check.
                    if (thisMemory > _highMemoryUse || lastPhysicalMemory > _highMemoryUse)
                    {
                        if (!_inHighMemoryUse)
                        {
                            TraceSource.TraceEvent(TraceEventType.Warning,
                                0,
                                "Memory use is high. GC memory used is {0}, physical memory used is {1}. Anything above {2} is high.",
                                MemoryStrings.GetSizeReadable(thisMemory), MemoryStrings.GetSizeReadable(lastPhysicalMemory),
                                MemoryStrings.GetSizeReadable(_highMemoryUse));
                            _inHighMemoryUse = true;
                            // Starts the grace period for the maximum check on entry to the
                            // high state.
                            _firstMemoryExcessTme = Environment.TickCount;
                            OnHighMemoryUse();
                        }
                    }

                    // The event needs the excess to outlast the grace period. For example, if the
                    // high state began at tick T, MaximumMemoryUseExceeded fires on the first
                    // sample taken more than 30 s after T while either reading is still above the
                    // maximum. Samples come roughly every 10 s.
                    if (thisMemory > _maximumMemoryUse || lastPhysicalMemory > _maximumMemoryUse)
                    {
                        if (_firstMemoryExcessTme == 0) _firstMemoryExcessTme = Environment.TickCount;
                        if (!_inMaximumMemoryUseExceeded && Environment.TickCount > (_firstMemoryExcessTme + MaximumMemoryUseExceededGraceTimeMs))
                        {
                            TraceSource.TraceEvent(TraceEventType.Error,
                                0,
                                "Maximum memory use exceeded for longer than the grace period. GC memory used {0}, physical memory used {1}. Maximum is {2}.",
                                MemoryStrings.GetSizeReadable(thisMemory), MemoryStrings.GetSizeReadable(lastPhysicalMemory),
                                MemoryStrings.GetSizeReadable(_maximumMemoryUse));
                            _inMaximumMemoryUseExceeded = true;
                            OnMaximumMemoryUseExceeded();
                        }
                    }

                    // Because of the free command, we don't test "thisMemory < lastMemory" - that's why we also test physical memory
                    // almost as a backstop.
                    if (thisMemory < _normalMemoryUse && lastPhysicalMemory < _normalMemoryUse && _inHighMemoryUse)
                    {
                        TraceSource.TraceEvent(TraceEventType.Information,
                            0,
                            "GC memory use back to {0}, physical memory use is {1}. Below the normal upper level of {2}",
                            MemoryStrings.GetSizeReadable(thisMemory), MemoryStrings.GetSizeReadable(lastPhysicalMemory),
                            MemoryStrings.GetSizeReadable(_normalMemoryUse));
                        _inHighMemoryUse = false;
                        _firstMemoryExcessTme = 0;
                        OnReturnedToNormalMemoryUse();
                    }
                }
            }
            catch (Exception ex)
            {
                // After this the thread has ended, and no further reports or threshold events
                // occur.
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    "Memory size reporter thread exits due to {0}", ex);
            }
        }

        /// <summary>
        /// Unset thresholds print as long.MaxValue and 0.
        /// </summary>
        private void CmdShow()
        {
            Console.WriteLine("Max allowed memory use: {0} High memory use: {1} Normal memory use: {2}",
                MemoryStrings.GetSizeReadable(_maximumMemoryUse), MemoryStrings.GetSizeReadable(_highMemoryUse),
                MemoryStrings.GetSizeReadable(_normalMemoryUse));
            Console.WriteLine("Garbage collection in server mode: {0}", GCSettings.IsServerGC);
            Console.WriteLine("Garbage collection latency mode: {0}", GCSettings.LatencyMode);
            Console.Write("Garbage collections runs: ");
            for (int loop = 0; loop <= GC.MaxGeneration; loop++)
            {
                Console.Write("{0}:{1} ", loop, GC.CollectionCount(loop));
            }

            Console.WriteLine();
            Console.WriteLine("Memory used according to garbage collector: {0}", MemoryStrings.GetSizeReadable(GC.GetTotalMemory(false)));
            Console.WriteLine("Total physical memory used: {0}", MemoryStrings.GetSizeReadable(Process.GetCurrentProcess().WorkingSet64));
            Console.WriteLine("Maximum physical memory used: {0}",
                MemoryStrings.GetSizeReadable(Process.GetCurrentProcess().PeakWorkingSet64));
            Console.WriteLine("Runtime environment Version: {0}", Environment.Version);
        }

        private void CmdLatency(UserArgumentValues argumentValues)
        {
            argumentValues.GetEnumValueForArgument("mode", out GCLatencyMode mode);
            // Reading GCSettings.LatencyMode back shows the mode actually in effect, which can
            // differ from the one requested.
            GCSettings.LatencyMode = mode;
            Console.WriteLine("Latency mode set to {0} NOTE THAT ASSIGNER MIGHT CHANGE THIS!", GCSettings.LatencyMode);
        }

        /// <summary>
        /// This inner class is used to perform GC logging.
        /// Whenever the GC finalizes an instance of this class, a new instance is created, so
        /// there is always one waiting to be collected. By comparing the collection counts of each
        /// generation we know which generation was collected.
        ///
        /// Generation 0 and 1 collections are only traced; collections of higher generations
        /// are also reported through the message callback.
        /// </summary>
        private class GcWatcher
        {
            /// <summary>
            /// Lets the finalizer thread be named once, on the first finalizer run.
            /// </summary>
            private static bool _startedFinalizerThread;

            /// <summary>
            /// The new instance is unreferenced, so the next collection of its generation queues
            /// its finalizer.
            /// </summary>
            public static void Start()
            {
                // Just to force instantiation of the class.
                new GcWatcher();
            }

            ~GcWatcher()
            {
                // During shutdown or unload the chain stops renewing itself, so no new watcher
                // objects are created.
                if (Environment.HasShutdownStarted) return;
                if (AppDomain.CurrentDomain.IsFinalizingForUnload()) return;
                if (!_startedFinalizerThread)
                {
                    ThreadManager.AddAndSetDebugName("Finalizer");
                    _startedFinalizerThread = true;
                }

                new GcWatcher(); // Set up the next one so we keep getting called. Oh the humanity!
                // The loop runs upward and overwrites, so this ends as the highest generation
                // whose count rose. A generation-2 collection also raises the counts for 0 and 1,
                // so 2 is reported.
                int detectedGeneration = -1;
                for (int loop = 0; loop <= GC.MaxGeneration; loop++)
                {
                    int freshCount = GC.CollectionCount(loop);
                    if (freshCount > _cnt[loop])
                        detectedGeneration = loop;
                    _cnt[loop] = freshCount;
                }

                switch (detectedGeneration)
                {
                    case 0:
                    case 1:
                        // Suppress, as this is normal and it's happening all the time. Trace enabled if you feel interested.
                        TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                            "COLLECTED generation {0}", detectedGeneration);
                        break;
                    // -1 means no count changed since the last finalizer run.
                    case -1:
                        TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                            "COLLECTED nothing, just finalizing?");
                        break;
                    // Only generation 2 and above are forwarded, and they reach subscribers only
                    // while messages are toggled on.
                    default:
                        TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                            "COLLECTED generation {0}", detectedGeneration);
                        FireInformEvent(
                            $"{ProcessUtil.ExecutableName} collected generation {detectedGeneration}");
                        break;
                }

            }

            /// <summary>
            /// These counts are kept apart from GarbageTest._cnt, so the reporter and the watcher
            /// each see the change since their own last check.
            /// </summary>
            private static readonly int[] _cnt = new int[GC.MaxGeneration + 1];
        }
        #endregion
    }
}
