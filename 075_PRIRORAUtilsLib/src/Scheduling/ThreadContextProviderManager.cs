using System;

namespace PRIRORA.UtilsLib.Scheduling
{
    /// <summary>
    /// Tells whether the current thread is one that a scheduler watches (e.g. the control
    /// scheduler's thread), so that work it starts is not repeated from there (178's gain
    /// adjustment handler asks it).
    /// </summary>
    public interface IThreadContextProvider
    {
        bool IsOnAnyMonitoredThread();
    }

    /// <summary>
    /// Holds the thread context provider. With no scheduler watching threads, no thread is a
    /// monitored one.
    /// </summary>
    public sealed class ThreadContextProviderManager
    {
        private static readonly Lazy<ThreadContextProviderManager> instance =
            new Lazy<ThreadContextProviderManager>(() => new ThreadContextProviderManager());

        private ThreadContextProviderManager()
        {
        }

        public static ThreadContextProviderManager Instance => instance.Value;

        public IThreadContextProvider ThreadContextProvider { get; } = new NoMonitoredThreads();

        private sealed class NoMonitoredThreads : IThreadContextProvider
        {
            public bool IsOnAnyMonitoredThread() => false;
        }
    }
}
