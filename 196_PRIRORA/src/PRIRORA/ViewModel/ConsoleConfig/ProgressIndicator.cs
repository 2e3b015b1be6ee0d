/*
 * Tracks whether an apply to the server is in progress and raises MeasureProgress with Complete
 * false when it starts and Complete true when it ends. SetApplyInProgress starts one background
 * watchdog per apply, and send or reply notifications that arrive during the apply refresh a
 * last-activity tick. The watchdog wakes every second and finishes when the apply is marked
 * complete or no activity has been seen for 60 seconds; it then raises completion and clears the
 * flag. SetApplyComplete only clears the flag, so the completion event arrives from the watchdog
 * up to about a second later.
 */
using System;
using System.Threading;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class ApplyProgressEventArgs : EventArgs
    {
        public bool Complete
        {
            get;
            set;
        }
    }

    /// <summary>
    /// This class watches for the apply to complete on the server and notifies
    /// anyone listening. The UX lets the user know apply is in progress and
    /// prevents other requests from being submitted.
    /// </summary>
    public class ApplyProgress : IValueStorageSendStatusFeedback
    {
        public const string DefaultInProgressMessageStr = "Please Wait";
        public const string DefaultInProgressTitleStr = "CONFIGURING CONSOLE";

        static readonly SeverityTraceSource Trace =
            new SeverityTraceSource(nameof(ApplyProgress), System.Diagnostics.SourceLevels.Warning);

        /// <summary>
        /// Guards applyInProgress and lastUpdatedTick across the caller's thread, the server
        /// notifications and the watchdog task.
        /// </summary>
        private readonly object lockState = new object();
        private bool applyInProgress = false;

        // Ticks are milliseconds.
        // Time to wait between checking for graceful timeout.
        private const int WatchdogSleepDurationTicks = 1000;
        // How long to wait before we give up waiting for apply to complete from the
        // device and just say that it did so the UI doesn't get stuck.
        private const int GracefulTimeoutTicks = 60000;

        /// <summary>
        /// Holds the Environment.TickCount value of the last activity, which WantToExit measures
        /// the timeout against.
        /// </summary>
        private int lastUpdatedTick = 0;

        private EventHandler<ApplyProgressEventArgs> measureProgress;

        public event EventHandler<ApplyProgressEventArgs> MeasureProgress
        {
            add { measureProgress += value; }
            remove { measureProgress -= value; }
        }

        public void SetApplyInProgress()
        {
            lock (lockState)
            {
                // A repeated call while an apply is running does nothing, so only one watchdog
                // runs at a time.
                if (!applyInProgress)
                {
                    applyInProgress = true;
                    // The start event is raised on the caller's thread while the lock is held.
                    UpdateProgress(new ApplyProgressEventArgs { Complete = false });
                    SpawnWatchdog();
                }
            }
        }

        public void SetApplyComplete()
        {
            lock (lockState)
            {
                applyInProgress = false;
            }
        }

        private void SpawnWatchdog()
        {
            // The watchdog runs on a thread-pool task and ends by itself once WantToExit returns
            // true.
            System.Threading.Tasks.Task.Run(() => WatchdogThread());
        }

        #region IValueStorageSendStatusFeedback implementation

        /// <summary>
        /// Notifications outside an apply are ignored, so they cannot extend a watchdog that is not
        /// running.
        /// </summary>
        void IValueStorageSendStatusFeedback.NotifySendToServer<T>(ValueStorage<T> dataStorage)
        {
            lock (lockState)
            {
                if (applyInProgress)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                        "Got NotifySendToServer from {0}", dataStorage.UniqueName);
                    RefreshLastUpdatedTick();
                }
            }
        }

        void IValueStorageSendStatusFeedback.NotifyReplyFromServer<T>(ValueStorage<T> dataStorage)
        {
            lock (lockState)
            {
                if (applyInProgress)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                        "Got NotifyReplyFromServer from {0}", dataStorage.UniqueName);
                    RefreshLastUpdatedTick();
                }
            }
        }

        /// <summary>
        /// Tells the value storage whether reply notifications are wanted, which is only while an
        /// apply is running.
        /// </summary>
        bool IValueStorageSendStatusFeedback.NeedToNotifyReply()
        {
            return applyInProgress;
        }

        #endregion

        private void UpdateProgress(ApplyProgressEventArgs args)
        {
            // Copying the delegate first means an unsubscribe on another thread cannot empty it
            // between the null check and the call.
            var measureHandler = measureProgress;
            measureHandler?.Invoke(this, args);
        }

        private void RefreshLastUpdatedTick()
        {
            lock (lockState)
            {
                lastUpdatedTick = Environment.TickCount;
            }
        }

        private void WatchdogThread()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ApplyProgress.Watchdog");
                // Resets the tick so the 60-second timeout counts from when the watchdog starts,
                // not from activity during an earlier apply.
                RefreshLastUpdatedTick();
                bool anotherIteration = false;
                while (!anotherIteration)
                {
                    Thread.Sleep(WatchdogSleepDurationTicks);
                    if (WantToExit())
                    {
                        // The completion event is raised on the watchdog thread, so subscribers
                        // that touch the UI must switch threads themselves.
                        UpdateProgress(new ApplyProgressEventArgs { Complete = true });
                        applyInProgress = false;
                        anotherIteration = true;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "Watchdog: Got exception: {0}", e);
                // When the exception is not rethrown, the watchdog ends without raising the
                // completion event.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
            return;
        }

        private bool WantToExit()
        {
            lock (lockState)
            {
                // With lastUpdatedTick at 10000 and TickCount at 70001, the difference 60001
                // exceeds 60000 and the watchdog exits even though the apply is still marked in
                // progress.
                return (Environment.TickCount - lastUpdatedTick > GracefulTimeoutTicks) ||
                    (!applyInProgress);
            }
        }
    }
}
