using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Keeps track of the process's own threads, and of what each one is doing at the moment (its debug name),
    ///     so that diagnostics can list them.
    /// </summary>
    public static class ThreadManager
    {
        private static readonly object s_lock = new object();
        private static readonly List<Thread> s_threads = new List<Thread>();

        [ThreadStatic]
        private static string t_debugName;

        /// <summary>Adds the calling thread, naming it when it has no name yet.</summary>
        public static void Add(string name = null)
        {
            var thread = Thread.CurrentThread;
            if (name != null && thread.Name == null)
                thread.Name = name;
            Add(thread);
        }

        public static void Add(Thread thread)
        {
            lock (s_lock)
            {
                s_threads.RemoveAll(t => !t.IsAlive && t.ThreadState != ThreadState.Unstarted);
                if (!s_threads.Contains(thread))
                    s_threads.Add(thread);
            }
        }

        public static void AddAndSetDebugName(string debugName)
        {
            Add();
            t_debugName = debugName;
        }

        public static void ClearDebugName() => t_debugName = null;

        public static string DebugName => t_debugName;

        public static IList<Thread> Threads
        {
            get
            {
                lock (s_lock)
                    return s_threads.Where(t => t.IsAlive).ToList();
            }
        }
    }
}
