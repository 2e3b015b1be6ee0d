/*
 * Measures how late threads wake up. One background thread per ThreadPriority value repeatedly
 * waits 1 ms and times how long it actually took, and each priority's statistics go into its own
 * ThreadTimings entry in a shared dictionary. The constructor registers console commands to start
 * and stop those threads, show or reset the statistics, view or set thread-pool limits, toggle
 * messages and raise an unhandled exception. Each entry's ThreadState moves Stopped → Ready →
 * Running → Stopping → Stopped: StartThreads and StopThreads make some of these moves and each
 * latency thread makes the rest. Long delays on the Normal-priority thread go out as
 * ThreadTestEventArgs through ThreadTestMessageCallback, but only after messages are toggled on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Thread = System.Threading.Thread;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// Event args class to carry the message that the latency checking has found.
    /// </summary>
    public class ThreadTestEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor takes all the data up front.
        /// </summary>
        /// <param name="message">The message to copy to the status bar at the end of the routine.</param>
        public ThreadTestEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Getter for the message.
        /// </summary>
        public string Message { get; }
    }

    /// <summary>
    /// Test the ThreadPool and good threading behaviour.
    /// </summary>
    public class ThreadTest
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("ThreadTest");
        /// <summary>
        /// One entry per priority, created by StartThreads and never removed, so statistics survive
        /// a stop and a later restart.
        /// </summary>
        private readonly Dictionary<ThreadPriority, ThreadTimings> timings = new Dictionary<ThreadPriority, ThreadTimings>();
        /// <summary>
        /// Backing delegate for ThreadTestMessageCallback, which lets ShowMessage invoke the
        /// subscribers directly.
        /// </summary>
        private event EventHandler<ThreadTestEventArgs> eventHandlers;
        /// <summary>
        /// Set only when the constructor starts threads; StartCommand sets it to zero so manual
        /// starts begin measuring at once.
        /// </summary>
        private int startDelaySeconds;
        /// <summary>
        /// Starts false, so no status-bar messages are raised until the Message command toggles it
        /// on.
        /// </summary>
        private bool showMessages;

        /// <summary>
        /// Constructor starts testing threads and registers those test commands.
        /// </summary>
        /// <param name="startDelaySeconds">The number of seconds to wait before doing anything (useful to give system time for the running jitter to settle).</param>
        /// <param name="startThreads">True to allow starting threads - caller can disable this behaviour by passing false.</param>
        public ThreadTest(int startDelaySeconds = 0, bool startThreads = true)
        {
            CmdLevel cmds = Singleton<Interp>.Instance.FindOrAddLevel("Threadtest", "The Thread Tester.");
            cmds.AddCmd(new Cmd("RUntimes", "Show minimum and maximum run times", ShowRunTimes));
            cmds.AddCmd(new Cmd("REset", "Reset minimum and maximum runtimes", ResetRunTimes));
            cmds.AddCmd(new Cmd("Chaos", "Try and cause an unhandled exception", CauseChaos));
            cmds.AddCmd(new Cmd("POol", "Show available Threadpool threads", ShowPool));
            cmds.AddCmd(new Cmd("POolMIn", "Set the minimum number of Threadpool threads <worker> <completion port>", SetPoolMin, new MandatoryArgument("worker min", "Min Number of worker threads"), new MandatoryArgument("completion port min", "Min number of completion port threads")));
            cmds.AddCmd(new Cmd("POolMAx", "Set the maximum number of Threadpool threads <worker> <completion port>", SetPoolMax, new MandatoryArgument("worker max", "Max Number of worker threads"), new MandatoryArgument("completion port max", "Max number of completion port threads")));
            cmds.AddCmd(new Cmd("Message", "Toggles showing of latency messages by calling the message callback", ToggleMessages));
            cmds.AddCmd(new Cmd("Start", "Start the latency checking threads if they're not already running", StartCommand));
            cmds.AddCmd(new Cmd("STop", "Stop the latency checking threads if they're running", StopCommand));

            // With false, the commands still exist, but no latency thread runs until the Start
            // command is used.
            if (startThreads)
            {
                this.startDelaySeconds = startDelaySeconds;
                StartThreads();
            }
        }

        /// <summary>
        /// Event triggered when a thread latency occurs.
        /// </summary>
        public event EventHandler<ThreadTestEventArgs> ThreadTestMessageCallback
        {
            add => eventHandlers += value;
            remove => eventHandlers -= value;
        }

        /// <summary>
        /// Life cycle of one latency thread; inside this class the name hides
        /// System.Threading.ThreadState.
        /// </summary>
        private enum ThreadState
        {
            Ready,
            Running,
            Stopping,
            Stopped
        }

        private void StartThreads()
        {
            // One checking thread runs at each priority, so latency can be compared across all of
            // them.
            // Every entry is added before any thread starts, so the threads only read the dictionary.
            foreach (ThreadPriority threadPriority in Enum.GetValues(typeof(ThreadPriority)))
            {
                // A repeated start keeps the existing entry, and with it the statistics gathered
                // so far.
                if (!timings.ContainsKey(threadPriority))
                {
                    timings.Add(threadPriority, new ThreadTimings());
                }
            }

            foreach (ThreadPriority threadPriority in Enum.GetValues(typeof(ThreadPriority)))
            {
                // A thread still leaving its loop is waited for; a thread already running is kept.
                while (timings[threadPriority].ThreadState == ThreadState.Stopping)
                {
                    Thread.Sleep(10);
                }

                if (timings[threadPriority].ThreadState != ThreadState.Stopped)
                {
                    continue;
                }

                // Set before the thread starts because LatencyThread only enters its loop if it
                // finds Ready.
                timings[threadPriority].ThreadState = ThreadState.Ready;
                // Background threads don't keep the process alive at exit.
                var thread = new Thread(LatencyThread)
                {
                    IsBackground = true,
                    Priority = threadPriority,
                    Name = $"EventThreadtest {threadPriority}"
                };
                // The priority travels as the object argument and LatencyThread casts it back to
                // pick its dictionary entry.
                thread.Start(threadPriority);

                ThreadManager.Add(thread);
            }
        }

        private void StopThreads()
        {
            foreach (KeyValuePair<ThreadPriority, ThreadTimings> keyValuePair in timings)
            {
                // Stopped entries are left as they are. A thread sees Stopping at its next loop
                // check, or after its start delay if it is still sleeping.
                if (keyValuePair.Value.ThreadState.IsIn(ThreadState.Ready, ThreadState.Running))
                {
                    keyValuePair.Value.ThreadState = ThreadState.Stopping;
                }
            }
        }

        private void StartCommand()
        {
            Console.Write("Starting event test threads.");
            // Threads started here skip the constructor's settling delay, so the wait below
            // finishes quickly.
            startDelaySeconds = 0;
            StartThreads();
            // Polls once a second until all five ThreadPriority entries report Running.
            while (timings.Where(x => x.Value.ThreadState == ThreadState.Running).Select(y => y.Value.ThreadState).ToList().Count < Enum.GetValues(typeof(ThreadPriority)).Length)
            {
                Console.Write(".");
                Thread.Sleep(1000);
            }

            Console.WriteLine();
            Console.WriteLine("Threads started.");
        }

        private void StopCommand()
        {
            Console.Write("Stopping event test threads.");
            StopThreads();
            // Returns at once if no thread was ever started, because the dictionary is then empty.
            while (timings.Where(x => x.Value.ThreadState != ThreadState.Stopped).ToList().Count > 0)
            {
                Console.Write(".");
                Thread.Sleep(1000);
            }

            Console.WriteLine();
            Console.WriteLine("Threads stopped.");
        }

        private void ToggleMessages()
        {
            showMessages = !showMessages;
            Console.WriteLine($"{(showMessages ? "Show" : "Don't show")} latency messages on status bar.");
        }

        private void SetPoolMax(UserArgumentValues args)
        {
            args.GetInt32ValueForArgument("worker max", out int numWorkerMax);
            args.GetInt32ValueForArgument("completion port max", out int numCompletionPortMax);
            // ThreadPool.SetMaxThreads returns false and changes nothing when a value is below the
            // current minimum or the processor count.
            ThreadPool.SetMaxThreads(numWorkerMax, numCompletionPortMax);
        }

        private void SetPoolMin(UserArgumentValues args)
        {
            args.GetInt32ValueForArgument("worker min", out int numWorkerMin);
            args.GetInt32ValueForArgument("completion port min", out int numCompletionPortMin);
            // ThreadPool.SetMinThreads returns false and changes nothing when a value exceeds the
            // current maximum.
            ThreadPool.SetMinThreads(numWorkerMin, numCompletionPortMin);
        }

        private void ShowPool()
        {
            // Available threads are the maximum minus those busy, so comparing Available with Max
            // shows current pool use.
            ThreadPool.GetAvailableThreads(out int numWorkerAvailable, out int numCompletionPortAvailable);
            ThreadPool.GetMinThreads(out int numWorkerMin, out int numCompletionPortMin);
            ThreadPool.GetMaxThreads(out int numWorkerMax, out int numCompletionPortMax);
            Console.WriteLine($"Worker Threads ..........  Min:{numWorkerMin} Max{numWorkerMax} Available{numWorkerAvailable}");
            Console.WriteLine($"Completion Port Threads .. Min:{numCompletionPortMin} Max{numCompletionPortMax} Available{numCompletionPortAvailable}");
        }

        private void ShowRunTimes()
        {
            // Shows whether Stopwatch timestamps come from a high-resolution counter, which bounds
            // how fine the figures below can be.
            Console.WriteLine($"{(Stopwatch.IsHighResolution ? "Using" : "Not using")} High resolution timers");
            Console.WriteLine();
            // The dictionary is empty only until threads have been started once; after a stop, the
            // entries remain and show their Stopped state.
            if (timings.Count > 0)
            {
                Console.WriteLine("Event wait 1ms test data:");
                foreach (KeyValuePair<ThreadPriority, ThreadTimings> keyValuePair in timings)
                {
                    // The priority name is padded to 12 characters so the statistics columns line
                    // up.
                    Console.WriteLine($"    {$"{keyValuePair.Key}".PadRight(12)} {keyValuePair.Value}");
                }
            }
            else
            {
                Console.WriteLine("Event wait threads not running - use the \"Start\" command to start them to get info here on thread latency...");
            }
        }

        private void ResetRunTimes()
        {
            foreach (KeyValuePair<ThreadPriority, ThreadTimings> keyValuePair in timings)
            {
                // Only the statistics are cleared; ThreadState is untouched, so running threads
                // carry on recording.
                keyValuePair.Value.Reset();
            }
        }

        private void CauseChaos()
        {
            // The exception is thrown on a new foreground thread with no handler; in .NET an
            // unhandled exception on any thread normally ends the process.
            new Thread(() => throw new Exception("Cause some unhandled exception chaos to see how the system copes with it.")).Start();
        }

        private void LatencyThread(object priority)
        {
            ThreadManager.Add((string)null);
            var myPriority = (ThreadPriority)priority;

            try
            {
                // With a delay of zero this returns almost at once.
                Thread.Sleep(startDelaySeconds * 1000);
                long startTicks = Stopwatch.GetTimestamp();
                // Nothing ever signals this event, so each WaitOne(1) is simply a 1 ms timed wait.
                var timer = new System.Threading.AutoResetEvent(false);

                // If StopThreads marked the entry Stopping during the start delay, the loop is
                // skipped and the thread goes straight to Stopped.
                if (timings[myPriority].ThreadState == ThreadState.Ready)
                {
                    timings[myPriority].ThreadState = ThreadState.Running;
                    // The loop ends when application shutdown begins or StopThreads changes the
                    // state away from Running.
                    while (!LifetimeManagement.ApplicationHasBegunShuttingDown && timings[myPriority].ThreadState == ThreadState.Running)
                    {
                        timer.WaitOne(1);

                        long latency = Stopwatch.GetTimestamp();
                        // Statistics are kept in raw Stopwatch ticks; they are converted to
                        // milliseconds only for display.
                        timings[myPriority].RecordLatency(latency - startTicks);

                        // The interval covers the 1 ms wait plus any delay before the thread was
                        // scheduled again. For example, if a wake comes 45 ms after the previous
                        // timestamp, the Information branch runs; at 120 ms, the Warning branch
                        // runs.
                        float latencyMs = StopwatchHelperFunctions.TimestampTicksToMilliseconds(latency - startTicks);

                        // Trace threads that run later than we ask them to.
                        if (latencyMs > 100.0)
                        {
                            logger.TraceEvent(TraceEventType.Warning, 0, "{0} priority thread ran after {1}ms", myPriority, StopwatchHelperFunctions.TimestampTicksToMilliseconds(latency - startTicks));
                            // Only the Normal-priority thread raises status-bar messages; other
                            // priorities are only traced.
                            if (myPriority == ThreadPriority.Normal)
                            {
                                ShowMessage($"{ProcessUtil.ExecutableName} thread latency of {latencyMs}");
                            }
                        }
                        else if (latencyMs > 40.0)
                        {
                            logger.TraceEvent(TraceEventType.Information, 0, "{0} priority thread ran after {1}ms", myPriority, StopwatchHelperFunctions.TimestampTicksToMilliseconds(latency - startTicks));
                            if (myPriority == ThreadPriority.Normal)
                            {
                                ShowMessage($"{ProcessUtil.ExecutableName} thread latency of {latencyMs}");
                            }
                        }

                        // The timestamp is taken again after the tracing so that the logging time
                        // isn't counted in the next interval.
                        startTicks = Stopwatch.GetTimestamp();
                    }
                }

                timer.Dispose();

                // Marking Stopped lets StopCommand finish and lets StartThreads launch a new
                // thread for this priority.
                timings[myPriority].ThreadState = ThreadState.Stopped;
            }
            catch (Exception ex)
            {
                logger.TraceEvent(TraceEventType.Error, 0, "Latency checking thread exits due to {0}", ex);
                try
                {
                    // Even after a failure the entry is marked Stopped, so StopCommand's wait can
                    // end and the priority can be restarted.
                    timings[myPriority].ThreadState = ThreadState.Stopped;
                }
                catch (Exception exception)
                {
                    logger.TraceEvent(TraceEventType.Error, 0, "Failed removing thread from dictionary because {0}", exception);
                }
            }
        }

        /// <summary>
        /// Put a message on the status bar unless this has been disabled.
        /// </summary>
        /// <param name="message">The message to put on the status bar if the callback has a callback.</param>
        private void ShowMessage(string message)
        {
            if (!showMessages)
            {
                return;
            }

            // Subscribers run on the latency thread that found the delay; with no subscribers
            // nothing happens.
            eventHandlers?.Invoke(this, new ThreadTestEventArgs(message));
        }

        private string GetLastSecondLatencyName(ThreadPriority priority)
        {
            // For example, Normal gives "Max Normal latency in last second".
            return "Max " + priority + " latency in last second";
        }

        private string GetLatencyName(ThreadPriority priority)
        {
            return "Max " + priority + " latency";
        }

        /// <summary>
        /// Latency tracking class - maintains a live track of latencies - used by the latency checking thread(s).
        /// </summary>
        private class ThreadTimings
        {
            /// <summary>
            /// Starting as Stopped makes the first StartThreads launch a thread for every priority.
            /// </summary>
            private ThreadState threadState = ThreadState.Stopped;
            /// <summary>
            /// The extreme starting values mean the first recorded sample replaces both minimum and
            /// maximum.
            /// </summary>
            private long minLatency = long.MaxValue;
            private long maxLatency = long.MinValue;
            /// <summary>
            /// Sum of every recorded interval in ticks, used for the average in ToString.
            /// </summary>
            private long totalLatency;
            private int count;

            /// <summary>
            /// Getter for the maximum latency value.
            /// </summary>
            public long MaxLatency => maxLatency;

            /// <summary>
            /// Getter and setter for the thread running state.
            /// </summary>
            public ThreadState ThreadState
            {
                get => threadState;
                set => threadState = value;
            }

            /// <summary>
            /// Track latency and record in the variables.
            /// </summary>
            /// <param name="latency">The latency being recorded.</param>
            public void RecordLatency(long latency)
            {
                if (latency < minLatency)
                {
                    minLatency = latency;
                }

                if (latency > maxLatency)
                {
                    maxLatency = latency;
                }

                totalLatency += latency;
                count++;
            }

            /// <summary>
            /// Reset the latency recording.
            /// </summary>
            public void Reset()
            {
                minLatency = long.MaxValue;
                maxLatency = long.MinValue;
                totalLatency = 0;
                count = 0;
            }

            /// <summary>
            /// Create a string representation.
            /// </summary>
            /// <returns>The latency summary.</returns>
            public override string ToString()
            {
                // The no-data branch avoids dividing by zero and printing the starting extremes.
                // The average divides whole ticks before conversion, so it is truncated to a whole
                // tick.
                return count == 0 ? $"No data. (ThreadState: {ThreadState})" : $"Min {StopwatchHelperFunctions.TimestampTicksToMilliseconds(minLatency),5:0.000}, " + $"Max {StopwatchHelperFunctions.TimestampTicksToMilliseconds(maxLatency),9:####0.000}, " + $"Ave {StopwatchHelperFunctions.TimestampTicksToMilliseconds(totalLatency / count),5:0.000}, " + $"Count {count}, " + $"ThreadState {ThreadState}";
            }
        }
    }
}
