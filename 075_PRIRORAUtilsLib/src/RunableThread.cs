using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Base of an object that does its work on a thread of its own: <see cref="StartRunning"/> starts a background
    ///     thread (registered with <see cref="ThreadManager"/>) that runs <see cref="OnRun"/>; <see cref="StopRunning"/>
    ///     sets <see cref="StopEvent"/>, which <see cref="OnRun"/> watches, and waits for the thread to end.
    /// </summary>
    public abstract class RunableThread : DisposableObject
    {
        private readonly object m_lock = new object();
        private readonly ManualResetEvent m_stopEvent = new ManualResetEvent(false);
        private Thread m_thread;

        /// <summary>Set when the thread is asked to stop.</summary>
        protected WaitHandle StopEvent => m_stopEvent;

        public bool IsRunning
        {
            get
            {
                lock (m_lock)
                    return m_thread != null && m_thread.IsAlive;
            }
        }

        /// <summary>Starts the thread with this name; does nothing while it is already running.</summary>
        public void StartRunning(string threadName)
        {
            lock (m_lock)
            {
                if (m_thread != null && m_thread.IsAlive)
                    return;
                m_stopEvent.Reset();
                m_thread = new Thread(OnRun) { Name = threadName, IsBackground = true };
                ThreadManager.Add(m_thread);
                m_thread.Start();
            }
        }

        /// <summary>Asks the thread to stop and waits for it, unless called from the thread itself.</summary>
        public void StopRunning()
        {
            Thread thread;
            lock (m_lock)
            {
                thread = m_thread;
                m_stopEvent.Set();
            }

            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        /// <summary>The thread's work; it should end soon after <see cref="StopEvent"/> is set.</summary>
        protected abstract void OnRun();

        protected override void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
                m_stopEvent.Close();
            base.Dispose(canDisposeManagedResources);
        }
    }
}
