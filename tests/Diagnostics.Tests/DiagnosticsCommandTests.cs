using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.Diagnostics.Reflection;
using PRIRORA.Diagnostics.Timing;
using PRIRORA.UtilsLib;
using Xunit;

namespace Diagnostics.Tests
{
    /// <summary>The diagnostic commands typed at the interpreter, as a console or telnet user types them.</summary>
    public class DiagnosticsCommandTests
    {
        sealed class Queue : IManagedQueue
        {
            public Queue(string name, int depth, int deepest, int? max, bool running)
            {
                ThreadName = name; CurrentDepth = depth; DeepestDepth = deepest; MaxDepth = max; Running = running;
            }
            public string ThreadName { get; }
            public int CurrentDepth { get; }
            public int DeepestDepth { get; }
            public int? MaxDepth { get; }
            public bool Running { get; }
        }

        static class Settings
        {
            public static string Zone => "line one\r\nline two";
            public static int[] Ports => new[] { 1, 2 };
            public static string Absent => null;
        }

        sealed class SettingsShow : ShowPublicStaticPropertiesCommand
        {
            public SettingsShow() : base("SettingsShow", typeof(Settings)) { }
        }

        static readonly CmdLevel Root = Interp.Instance.CurrentLevel;

        static DiagnosticsCommandTests()
        {
            QueueManager.Add(new Queue("Audio", 3, 9, null, true));
            QueueManager.Add(new Queue("NetworkSender", 1, 2, 50, false));
            ListQueues.AddCommands();
            ProfilingInit.AddCommands();
        }

        static string Type(string lines)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            Interp.Instance.CurrentLevel = Root;
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        [Fact]
        public void QueueListShowsEveryQueueAndOrdersByDeepestWithTheNameLimit()
        {
            var all = Type("QueueList List\n");
            var ordered = Type("QueueList List 4 -d\n");

            Assert.Contains("   0 Audio              3        9  Inf. True", all);
            Assert.Contains("   1 NetworkSender      1        2    50 False", all);
            Assert.Contains("Idx: Name Depth:", ordered);
            Assert.True(ordered.IndexOf("   1 Netw      1", StringComparison.Ordinal) < ordered.IndexOf("   0 Audi      3", StringComparison.Ordinal));
        }

        [Fact]
        public void DumpInfoRunsEachRegisteredActionBetweenSeparatorsThenWaitsForOutput()
        {
            var waited = false;
            Singleton<ExportReport>.Instance.RegisterInfoAction("Mixer", () => Console.WriteLine("mixer state"));
            Singleton<ExportReport>.Instance.RegisterWaitForOutputAction(() => waited = true);

            var text = Type("ExportReport DumpInfo\n");

            var start = text.IndexOf(new string('$', 32) + " EXPORT REPORT INFO DUMP " + new string('$', 33), StringComparison.Ordinal);
            var queues = text.IndexOf(new string('#', 41) + " Queues " + new string('#', 41), StringComparison.Ordinal);
            var mixer = text.IndexOf(" Mixer " + new string('#', 42) + Environment.NewLine + "mixer state" + Environment.NewLine + new string('#', 90), StringComparison.Ordinal);
            var end = text.IndexOf(" EXPORT REPORT INFO DUMP COMPLETE ", StringComparison.Ordinal);
            Assert.True(start >= 0 && start < queues && queues < mixer && mixer < end, text);
            Assert.True(waited);
        }

        [Fact]
        public void ProfilingCommandsListAndShowRegisteredStopwatchesAndCounters()
        {
            new ProfilingStopwatch("Render");
            var frames = new ProfilingCounter("Frames");
            frames.Increment();
            frames.Increment();

            var text = Type("PROFiling ListSW\nPROFiling ShowSW Render\nPROFiling ShowSW Nope\nPROFiling ShowAllC\n");

            Assert.Contains("Render: elapsed 0.000ms, stopped", text);
            Assert.Contains("No profiling stopwatch named \"Nope\".", text);
            Assert.Contains("Frames: 2", text);
        }

        [Fact]
        public void ThreadTestStartsLatencyThreadsAtEveryPriorityAndStopsThem()
        {
            new ThreadTest(0, false);

            var text = Type("Threadtest RUntimes\nThreadtest Start\nThreadtest RUntimes\nThreadtest STop\nThreadtest RUntimes\n");

            Assert.Contains("Event wait threads not running", text);
            Assert.Contains("Threads started.", text);
            foreach (var priority in new[] { "Lowest", "BelowNormal", "Normal", "AboveNormal", "Highest" })
                Assert.Matches($"    {priority.PadRight(12)} .*ThreadState:? Running", text);
            Assert.Contains("Threads stopped.", text);
            Assert.Matches("Highest      .*ThreadState:? Stopped", text);
        }

        [Fact]
        public void GarbageFreeRemovesTheChunksAskedForButNoMoreThanAreHeld()
        {
            new GarbageTest();

            var text = Type("Garbage GRAB 1024 3\nGarbage FREE 2\nGarbage FREE 5\n");

            Assert.Contains("Grabbing 3 chunks", text);
            Assert.Contains("Freeing 2 chunks...", text);
            Assert.Contains("Now 1 chunks left.", text);
            Assert.Contains("Freeing 1 chunks...", text);
            Assert.Contains("Now 0 chunks left.", text);
        }

        [Fact]
        public void PublicStaticPropertiesAreTabulatedByNameWithOneLineValues()
        {
            Interp.Instance.AddCmd(new SettingsShow().Cmd);

            var lines = Type("SettingsShow\n").Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Equal(new[] { "name    value", "------  -----------", "Absent", "Ports   1,2", "Zone    line one..." },
                new[] { lines[0].TrimStart('>'), lines[1], lines[2], lines[3], lines[4] });
        }

        [Fact]
        public void TimingSummariesAverageWholeUnitsAndBucketOnlyFilledRanges()
        {
            var timing = new MinMaxTickTiming();
            Assert.Equal("No data.", timing.ToString());
            timing.SetMinMax(3);
            timing.SetMinMax(4);
            Assert.Equal("Min 3.000, Max     4.000, Ave 3.000, Count 2", timing.ToString());

            var durations = new List<float>();
            Assert.Equal("No profiling information yet", UsingStopwatch.GetAvgMinMaxAndCountString(durations));
            using (new UsingStopwatch("work", null, durations)) { }
            Assert.Single(durations);

            var buckets = UsingStopwatch.GetDetailedTimingString(new List<float> { 2, 3, 12 }, 5);
            Assert.Equal(" Less than 5.00ms (2 entries, Total: 2/3 = 66.67%)" + Environment.NewLine +
                         " Less than 15.00ms (1 entries, Total: 3/3 = 100.00%)" + Environment.NewLine, buckets);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void WaitInBlockedThread(ManualResetEvent release)
        {
            ThreadManager.Add("Blocked");
            release.WaitOne();
        }

        [Fact]
        public void ThreadsListShowsRegisteredThreadsAndStackDumpLogsEachStack()
        {
            ListThreads.Init();
            ListThreads.AddCommands();
            var release = new ManualResetEvent(false);
            var blocked = new Thread(() => WaitInBlockedThread(release)) { IsBackground = true };
            blocked.Start();
            while ((blocked.ThreadState & ThreadState.WaitSleepJoin) == 0) Thread.Sleep(10);
            try
            {
                var text = Type("Threads List\nThreads StackDump\n");

                Assert.Matches($"{blocked.ManagedThreadId,5} Blocked \\[WaitSleepJoin, Normal, background\\]", text);
                Assert.Matches($"{Thread.CurrentThread.ManagedThreadId,5} .* \\(main\\)", text);
                // Mono reads no other thread's stack; the calling thread's stack is always there.
                Assert.Matches($"ListThreads: Thread {blocked.ManagedThreadId,5} Blocked \\[.*\\]:{Environment.NewLine}.*({nameof(WaitInBlockedThread)}|stack not available)", text);
                Assert.Contains(nameof(ThreadsListShowsRegisteredThreadsAndStackDumpLogsEachStack), text);
            }
            finally
            {
                release.Set();
            }
        }
    }
}
