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
                .AddCmd(new Cmd("Show", "Show the dispatcher's queue", () => Console.WriteLine(profiler)));
        }
    }
}
