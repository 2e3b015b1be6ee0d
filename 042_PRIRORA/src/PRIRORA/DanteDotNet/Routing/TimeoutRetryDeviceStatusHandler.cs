/*
 * Drives repeated status queries for a device with a one-shot timer whose delay grows after each
 * unanswered query. ValidateStatus arms the timer and asks the subclass for a status update. Each
 * timeout before an answer lengthens the delay and asks again. OnStatusUpdateReceived,
 * InvalidateStatus and Dispose stop the timer. Timer state is guarded by syncRoot, while
 * RequestStatusUpdate and ResetStatus are called outside it.
 */
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Handles device status querying with a growing, randomised timeout for retries.
    /// </summary>
    public abstract class TimeoutRetryDeviceStatusHandler : IDeviceStatusHandler, IDisposable
    {
        #region Methods

        #region Constructor

        protected TimeoutRetryDeviceStatusHandler(TraceSource traceSource)
        {
            this.traceSource = traceSource;
            // Created disarmed. Due times are set later through Change, one shot at a time, since
            // the period is always Infinite.
            backoffTimer = new Timer(OnBackoffTimeout, this, Timeout.Infinite, Timeout.Infinite);
        }

        #endregion Constructor

        #region Abstract Methods

        protected abstract void ResetStatus();
        protected abstract void RequestStatusUpdate();

        #endregion Abstract Methods

        #region Public, Protected Methods

        public void InvalidateStatus()
        {
            lock (syncRoot)
            {
                StopBackoffTimer();
                HasReceivedStatus = false;
            }

            // Called after the lock is released, so the subclass reset runs without holding
            // syncRoot.
            ResetStatus();
        }

        public void ValidateStatus()
        {
            lock (syncRoot)
                StartBackoffTimer();

            // Counts every query, including those sent by the timer. Nothing shown here resets the
            // count.
            ++StatusQueryAttempts;

            RequestStatusUpdate();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion Public, Protected Methods

        #region Non-Public, Non-Protected Methods

        protected virtual void Dispose(bool safeToDisposeManagedObjects)
        {
            if (safeToDisposeManagedObjects)
            {
                lock (syncRoot)
                {
                    StopBackoffTimer();
                    // The timer is nulled under the lock, and every later Change uses ?., so calls
                    // after Dispose no longer touch it.
                    backoffTimer?.Dispose();
                    backoffTimer = null;
                }
            }
        }

        protected void OnStatusUpdateReceived()
        {
            lock (syncRoot)
            {
                // Marks the status as received and stops retries. Subclasses call this when an
                // answer arrives.
                HasReceivedStatus = true;
                StopBackoffTimer();
            }
        }

        protected void OnStatusChanged()
        {
            // Lets subclasses notify StatusChanged subscribers; this class never raises it on its
            // own.
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnBackoffTimeout(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("Routing.BackoffTimeoutAndRequestStatusUpdate");

                bool queryStatus = false;
                lock (syncRoot)
                {
                    // Infinite means the timer was stopped after this callback was already queued,
                    // so a late firing sends no query.
                    if (currentTimeout != Timeout.Infinite)
                    {
                        // The delay grows by 5000 ms up to 30000 ms: 5000 on ValidateStatus, then
                        // 10000, 15000, 20000, 25000, and 30000 for every later retry, each with
                        // jitter applied.
                        currentTimeout = Math.Min(currentTimeout + TimeoutIncrementMs, MaxTimeoutMs);
                        backoffTimer?.Change(ApplyJitter(currentTimeout), Timeout.Infinite);
                        queryStatus = true;
                    }
                }
                if (queryStatus)
                {
                    ++StatusQueryAttempts;
                    RequestStatusUpdate();
                }
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("BackoffTimeoutAndRequestStatusUpdate failed with {0}", ex));
                // Errors are traced and swallowed unless the process is set to terminate on
                // unhandled exceptions.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void StartBackoffTimer()
        {
            lock (syncRoot)
            {
                currentTimeout = InitialTimeoutMs;
                backoffTimer?.Change(ApplyJitter(currentTimeout), Timeout.Infinite);
            }
        }

        private void StopBackoffTimer()
        {
            lock (syncRoot)
            {
                currentTimeout = Timeout.Infinite;
                backoffTimer?.Change(currentTimeout, Timeout.Infinite);
            }
        }

        #endregion Non-Public, Non-Protected Methods

        #endregion Methods

        #region Enums, Static Fields and Delegates

        private static readonly Random random = new Random();

        #endregion Enums, Static Fields and Delegates

        #region Style Dependent Fields and Properties

        protected TraceSource TraceSource => traceSource;
        public int StatusQueryAttempts
        {
            get => statusQueryAttempts;
            private set => statusQueryAttempts = value;
        }
        public bool HasReceivedStatus
        {
            get => hasReceivedStatus;
            private set => hasReceivedStatus = value;
        }

        public event EventHandler StatusChanged;

        #endregion Style Dependent Fields and Properties

        #region Private Constants

        private const int InitialTimeoutMs = 5000;
        private const int TimeoutIncrementMs = 5000;
        private const int MaxTimeoutMs = 30000;

        #endregion Private Constants

        #region Private Fields and Properties

        private readonly object syncRoot = new object();
        private readonly TraceSource traceSource;
        private int currentTimeout;
        private Timer backoffTimer = null;
        private int statusQueryAttempts = 0;
        private bool hasReceivedStatus = false;

        #endregion Private Fields and Properties

        /// <summary>
        /// Example: 10000 ms becomes a value from 9000 up to just under 11000 ms, since NextDouble
        /// stays below 1.
        /// </summary>
        private int ApplyJitter(int timeout)
        {
            double multiplier = 1 + (random.NextDouble() - 0.5) * 0.2; // 0.5 is center, 0.2 is power (resulting in +/- 10%)
            return (int)((double)timeout * multiplier);
        }
    }
}
