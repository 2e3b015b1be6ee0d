using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Thread = System.Threading.Thread;

namespace PRIRORA.Diagnostics.Platform
{
    /// <summary>
    /// Lists the threads registered with <see cref="ThreadManager"/> and dumps their stacks to the log, from the
    /// diagnostics commands, the export report or a shutdown.
    /// </summary>
    public static class ListThreads
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("ListThreads", SourceLevels.Information);
        private static Thread mainThread;

        /// <summary>
        /// Called first thing by a program (from its app class's static constructor): the thread that starts the
        /// program is registered, so it is listed and dumped even before the program names it.
        /// </summary>
        public static void Init()
        {
            mainThread = Thread.CurrentThread;
            ThreadManager.Add(mainThread);
        }

        /// <summary>
        /// Add the thread commands to the interpreter and the thread list to the export report.
        /// </summary>
        public static void AddCommands()
        {
            Singleton<Interp>.Instance.FindOrAddLevel("Threads", "The Thread Lister.")
                .AddCmd(new Cmd("List", "List all the registered threads", ListCommand))
                .AddCmd(new Cmd("StackDump", "Write the stack of every registered thread to the log file", ShowStackdump));
            Singleton<ExportReport>.Instance.RegisterInfoAction("Threads", ListCommand);
        }

        /// <summary>
        /// Writes the stack of every registered thread that is alive to the log, one trace line per thread. Another
        /// thread is held (suspended) only while its stack is taken; a stack that cannot be taken is logged as such.
        /// </summary>
        public static void ShowStackdump()
        {
            foreach (var thread in ThreadManager.Threads)
            {
                string stack;
                try
                {
                    stack = GetStackTrace(thread).ToString();
                }
                catch (Exception e)
                {
                    stack = "  (stack not available: " + e.Message + ")";
                }

                logger.TraceEvent(TraceEventType.Information, 0, "Thread {0}:{1}{2}", Describe(thread), Environment.NewLine, stack);
            }
        }

#pragma warning disable 618 // Suspend, Resume and StackTrace(Thread) are the only way to read another managed thread's stack.
        private static StackTrace GetStackTrace(Thread thread)
        {
            if (thread == Thread.CurrentThread)
            {
                return new StackTrace(true);
            }

            thread.Suspend();
            try
            {
                return new StackTrace(thread, true);
            }
            finally
            {
                thread.Resume();
            }
        }
#pragma warning restore 618

        private static void ListCommand()
        {
            var threads = ThreadManager.Threads.OrderBy(t => t.ManagedThreadId).ToList();
            Console.WriteLine("{0} registered threads", threads.Count);
            foreach (var thread in threads)
            {
                Console.WriteLine(Describe(thread));
            }
        }

        private static string Describe(Thread thread)
        {
            return string.Format("{0,5} {1}{2} [{3}, {4}{5}]", thread.ManagedThreadId, thread.Name ?? "<no name>",
                thread == mainThread ? " (main)" : string.Empty, thread.ThreadState & ~System.Threading.ThreadState.Background, thread.Priority,
                thread.IsBackground ? ", background" : string.Empty);
        }
    }
}
