using System;
using System.Diagnostics;
using System.Management;
namespace PRIRORA.UtilsLib.Platform
{
    /// <summary>
    /// Wraps a ManagementEventWatcher on the default local scope and starts it at construction.
    /// </summary>
    public class WmiWatcher : IDisposable
    {
        #region Private fields
        /// <summary>
        /// Trace file handle
        /// </summary>
        private readonly TraceSource m_TraceSource;

        private readonly ManagementEventWatcher m_ManagementEventWatcher;
        bool m_disposed;

        #endregion

        #region Constructor - Creating an WmiWatcher

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="queryStr">The query required to be watched for</param>
        /// <param name="handler">The callback function that is called when something arrives.</param>
        /// <param name="trace">A trace source handle for the watcher to log to.</param>
        /// 
        public WmiWatcher(string queryStr, EventArrivedEventHandler handler, TraceSource trace)
        {
            m_TraceSource = trace;
            // Construction failures are traced rather than thrown, so the object can exist with a
            // watcher that never started.
            try
            {
                m_ManagementEventWatcher = new ManagementEventWatcher();
                m_ManagementEventWatcher.EventArrived += handler;
                // The query is assigned after the handler; Start then opens the subscription, and
                // events may reach the handler before the constructor returns.
                m_ManagementEventWatcher.Query = new WqlEventQuery(queryStr);
                m_ManagementEventWatcher.Start();
            }
            catch (Exception ex)
            {
                m_TraceSource.TraceEvent(TraceEventType.Error, 0, "Exception when initialising WmiWatcher object {0}", new object[] { ex });
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Dispose of the watcher
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
                return;

            if (disposing)
            {
                if (m_ManagementEventWatcher != null)
                {
                    // Stop before Dispose ends the event subscription so no further callbacks
                    // arrive while it is released.
                    m_ManagementEventWatcher.Stop();
                    m_ManagementEventWatcher.Dispose();
                }
            }
            m_disposed = true;
        }

        /// <summary>
        /// Dispose of the watcher
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize is called though no finalizer is declared here, which lets
            // subclasses add one.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Start the watch
        /// </summary>
        public void Start()
        {
            try
            {
                // Calling Start after Dispose or a failed constructor is traced, not thrown.
                m_ManagementEventWatcher.Start();
            }
            catch (Exception ex)
            {
                m_TraceSource.TraceEvent(TraceEventType.Error, 0, "WmiWatcher Exception during Start() {0}", new object[] { ex });
            }
        }

        /// <summary>
        /// Stop the watch
        /// </summary>
        public void Stop()
        {
            try
            {
                m_ManagementEventWatcher.Stop();
            }
            catch (Exception ex)
            {
                m_TraceSource.TraceEvent(TraceEventType.Error, 0, "WmiWatcher Exception during Stop() {0}", new object[] { ex });
            }
        }

        #endregion
    }
}
