using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// Set up the commands for profiling : display profiling counters etc.
    /// </summary>
    public static class ProfilingInit
    {
        /// <summary>
        /// Add the commands for console profiling commands (display counters etc.).
        /// </summary>
        public static void AddCommands()
        {
            // The "PROFiling" level is added fresh here rather than found, so these commands hang
            // under their own level.
            Singleton<Interp>.Instance.AddCmd(new CmdLevel("PROFiling", "Profiling").
                AddCmd(new Cmd("ListSW", "List all registered profiling stopwatches.", ProfilingStopwatch.ListAll)).
                AddCmd(new Cmd("ShowSW", "<name> Show the details of the profiling stopwatch with this <name>", ShowStopwatchByName)).
                AddCmd(new Cmd("ListC", "List all registered profiling counters.", ProfilingCounter.ListAll)).
                AddCmd(new Cmd("ShowAllC", "Show all registered profiling counters.", ProfilingCounter.ShowAll)));
        }

        private static void ShowStopwatchByName()
        {
            // The stopwatch name is the next token read from the interpreter, not a declared
            // argument.
            ProfilingStopwatch.ShowByName(Singleton<Interp>.Instance.GetToken());
        }
    }
}
