using System;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Platform.DispatcherWork.Commands
{
    /// <summary>
    /// The "DispatcherProfiling" diagnostics commands over a <see cref="DispatcherProfiler"/>.
    /// </summary>
    public static class DispatcherProfilingCommands
    {
        /// <summary>
        /// Add the commands for this profiler to the interpreter.
        /// </summary>
        public static void Build(DispatcherProfiler profiler)
        {
            Singleton<Interp>.Instance.FindOrAddLevel("DispatcherProfiling", "The Dispatcher Profiler.")
                .AddCmd(new Cmd("Show", "Show the dispatcher's queue and its operations' wait and run times by priority", () => Show(profiler)))
                .AddCmd(new Cmd("REset", "Reset the dispatcher profiling figures", profiler.Reset))
                .AddCmd(new Cmd("Start", "Start profiling the dispatcher", profiler.Start))
                .AddCmd(new Cmd("STop", "Stop profiling the dispatcher", profiler.Stop));
        }

        private static void Show(DispatcherProfiler profiler)
        {
            Console.WriteLine("Dispatcher {0}: profiling {1}, queue {2}, deepest {3}", profiler.DispatcherName,
                profiler.Running ? "on" : "off", profiler.QueueDepth, profiler.DeepestQueue);
            Console.WriteLine("Priority:        Completed: Aborted: Wait avg ms: Wait max ms: Run avg ms: Run max ms:");
            foreach (var entry in profiler.GetStatistics())
            {
                var stats = entry.Value;
                Console.WriteLine("{0,-16} {1,10} {2,8} {3,12:F2} {4,12:F2} {5,11:F2} {6,11:F2}", entry.Key, stats.Completed, stats.Aborted,
                    stats.Completed == 0 ? 0 : stats.TotalWaitMs / stats.Completed, stats.MaxWaitMs,
                    stats.Completed == 0 ? 0 : stats.TotalRunMs / stats.Completed, stats.MaxRunMs);
            }
        }
    }
}
