using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ApplicationViewController;
using PRIRORA.UtilsLib;
using ApplicationViewControllerArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs;

namespace ApplicationViewController
{
    /// <summary>
    /// Simple private class to hold information about an application
    /// </summary>
    internal class ApplicationInstance
    {
        /// <summary>
        /// Counts timer checks that found the heartbeat overdue; a registration resets it to 0 and
        /// ProcessTimerElapsed declares the app dead once it exceeds 1, so two overdue checks are
        /// needed.
        /// </summary>
        private short iterationsSinceLastUpdate;
        private const short MaxMissedIterations = 1;
        private long applicationUniqueId;
        private readonly ScreenViewMenuRootItem applicationName;
        private bool isAlive;
        private bool isVisible;
        private ScreenID screenId;
        /// <summary>
        /// Environment.TickCount at the last registration; it wraps about every 24.9 days, so
        /// comparisons near the wrap can misjudge staleness.
        /// </summary>
        private int lastAliveTime;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="applicationName"></param>
        internal ApplicationInstance(ScreenViewMenuRootItem applicationName)
        {
            this.applicationName = applicationName;
            IsAlive = false;
            IsVisible = false;
            ApplicationUniqueId = 0;
        }

        #region source
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ApplicationViewRegistration", SourceLevels.Warning);
        #endregion

        /// <summary>
        /// The unique Id of this application
        /// </summary>
        public long ApplicationUniqueId
        {
            get { return applicationUniqueId; }
            private set
            {
                applicationUniqueId = value; 
            }
        }

        /// <summary>
        /// The name of this application
        /// </summary>
        public ScreenViewMenuRootItem ApplicationName
        {
            get
            {
                return applicationName;
            }
        }

        /// <summary>
        /// Whether this application instance is alive or not
        /// </summary>
        public bool IsAlive
        {
            get 
            { 
               return isAlive; 
            }
            private set
            {
                isAlive = value;
            }
        }

        /// <summary>
        /// Whether this application instance is visible or not
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            private set
            {
                isVisible = value;
            }
        }

        /// <summary>
        /// The screen to which we are being, or will be, shown on
        /// </summary>
        public ScreenID ScreenId
        {
            get { return screenId; }
            private set
            {
                screenId = value;
            }
        }

        /// <summary>
        /// When was the last time we heard from this application
        /// </summary>
        public int LastAliveTime
        {
            get { return lastAliveTime; }
            private set { lastAliveTime = value; }
        }

        /// <summary>
        /// Whether a system deployer is present in this system (which implies we should never receive an ID of 0 from any application on the platform)
        /// </summary>
        public bool IsSystemDeployerPresent
        {
            // Zero is the default before any registration, so this stays false until a non-zero ID
            // arrives.
            get { return ApplicationUniqueId != 0; }
        }


        /// <summary>
        /// Test whether this application should exit
        /// </summary>
        /// <param name="appData">Application data</param>
        /// <param name="restoreFlag">Whether we set it back to being alive</param>
        /// <returns>Whether we can kill it.  True indicates a request for the app has been removed</returns>
        internal bool ProcessRegistration(ApplicationViewControllerArgs.ApplicationViewDisplayValueEventArgs appData, out bool restoreFlag)
        {
            PriroraAssert.Assert(ApplicationName == appData.ApplicationName);

            // Is this the first registration we have listed?  Or is this the first registration of this application
            // since the system booted?
            bool flag = appData.FirstRegistration && (ApplicationUniqueId == 0 || (ApplicationUniqueId != 0 && ApplicationUniqueId != appData.ApplicationUniqueId));


            // Is the app ID not 0 anymore?  Current instance not alive but the incoming one is alive?
            // Changed Id?  The later 2 implies we had a close condition from a previous version of this app
            restoreFlag = (!appData.FirstRegistration && ApplicationUniqueId == 0) ||
                              (ApplicationUniqueId != 0 && ApplicationUniqueId != appData.ApplicationUniqueId);

            if (restoreFlag)
            {
                // Always update visibility.  We are not allowed to remote application visibility until we launch
                // When the system boots this is quickly 0 by default.  This fixes that problem.
                IsVisible = appData.IsVisible;
            }

            if (flag || restoreFlag)
            {
                // This is a full update.  We are allowed to update things like our current visibility
                // and screen ID

                // If we've recently been launched, or we've opened a different screen, accept the screenId
                if (iterationsSinceLastUpdate < 1)
                {
                    var incomingId = appData.ScreenId;
                    if (incomingId != ScreenID.ScreenNone && ScreenId != incomingId)
                        ScreenId = incomingId;
                }

                // Overjoy, the application is alive once more.  Just accept our new status
                if (IsAlive != appData.IsAlive)
                    IsAlive = appData.IsAlive;
            }
            else
            {
                // Normal update.  Just change are alive status and update our last alive time
                if (IsAlive != appData.IsAlive)
                {
                    IsAlive = appData.IsAlive;
                    // A liveness change on a normal update is reported to the caller through
                    // restoreFlag, although the return value stays false.
                    restoreFlag = true;
                }
            }

            // At this point, we accept the ID we've been given.  Concievably this is incorrect for the reboot scenario if we restarted
            // Another application which coincidentally has the same ID.  We don't really want this case to force and entire reboot though
            // so live with it
            if (ApplicationUniqueId != appData.ApplicationUniqueId)
                ApplicationUniqueId = appData.ApplicationUniqueId;




            // Resetting here cancels any overdue count, so one late heartbeat never kills an app
            // that then reports in.
            iterationsSinceLastUpdate = 0;
            LastAliveTime = Environment.TickCount;

            // The iteration counter only needs to be set to 0 here (it's already 0 if the app
            // was dead, which is the only other possibility)

            return flag;
        }


        /// <summary>
        /// Update this reference in response to a timer elapse
        /// </summary>
        /// <returns>True indicates the application should now be killed</returns>
        internal bool ProcessTimerElapsed()
        {
            if (!IsAlive)
            {
                // We don't have to wait for 2 iterations.  The app is either restarting or quitting.
                // either way, the same time delay elapses
                return false;
            }

            // If the last time we heard that this app was alive was more than the interval ago on 2 iterations
            // then kill it.

            // We time from the last time an update was received.  Thus if 2 iterations of the timer occur that DO
            // decrement the countdown timer, but don't detect different times (because of threading differences)
            // the worst thing that happens is we cancel a register earlier than we might otherwise than we otherwise
            // would have.  On the other hand, if we base our assumption on iterations alone, next time we receive
            // the register, we will treat it as the first register, which may cause rogue reboots

            var lastTimeShouldHaveBeenHeardFrom = LastAliveTime + (int)ApplicationViewRegistrationTimer.TellServerWeAreAliveInterval.TotalMilliseconds;

            if (Environment.TickCount > lastTimeShouldHaveBeenHeardFrom)
            {
                ++iterationsSinceLastUpdate;

                if (iterationsSinceLastUpdate > 1)
                {
                    // if we're asked to kill this, do it - there's nothing more to do
                    IsAlive = false;
                    IsVisible = false;
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Application {0} is dead!", ApplicationName);
                    return true;

                }
            }
            return false;
        }

        /// <summary>
        /// Abort attempting to use this app - could well be obsolete
        /// </summary>
        internal void Kill()
        {
            IsAlive = false;
            IsVisible = false;
            // Setting the counter past the kill threshold blocks screen acceptance in
            // ProcessRegistration until the next registration resets it.
            iterationsSinceLastUpdate = 2;
            traceSource.TraceEvent(TraceEventType.Information, 0, "Application {0} has been killed!", ApplicationName);
        }

        /// <summary>
        /// Set this application instance as on active on the specified screen
        /// </summary>
        /// <param name="screenId"></param>
        internal bool Show(ScreenID screenId)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Attempting to show Application {0} on screen {1}", ApplicationName, screenId);

            return IsAlive && PerformShow(screenId);
        }

        /// <summary>
        /// Actually set this application up
        /// </summary>
        /// <param name="screenId"></param>
        /// <returns></returns>
        private bool PerformShow(ScreenID screenId)
        {
            // Returns false when already visible on that screen, so callers only react to real
            // changes.
            if (IsVisible && ScreenId.Equals(screenId))
                return false;

            IsVisible = true;
            ScreenId = screenId;

            traceSource.TraceEvent(TraceEventType.Information, 0, "Application {0} shown on screen {1}", ApplicationName,screenId );

            return true;
        }


        /// <summary>
        /// Hide this application if it's currently visible on the specified screen
        /// </summary>
        /// <param name="screenId"></param>
        internal bool Hide(ScreenID screenId)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Attempting to hide Application {0} on screen {1}", ApplicationName, screenId);

            return IsAlive && IsVisible && PerformHide(screenId);
        }

        /// <summary>
        /// Carry out a hide
        /// </summary>
        /// <param name="screenId"></param>
        /// <returns></returns>
        private bool PerformHide(ScreenID screenId)
        {
            // Hide applies only to the screen the app is on; a request for another screen leaves
            // visibility unchanged.
            if (!ScreenId.Equals(screenId))
                return false;

            IsVisible = false;
            traceSource.TraceEvent(TraceEventType.Information, 0, "Application {0} hidden on screen {1}", ApplicationName, screenId);

            return true;
        }

        /// <summary>
        /// Receive a request to change an application's visibility status
        /// </summary>
        /// <param name="appData"></param>
        /// <returns></returns>
        internal bool ChangeVisibility(ApplicationViewControllerArgs.ApplicationViewVisibilityValueEventArgs appData)
        {
            PriroraAssert.Assert(ApplicationName == appData.ApplicationName);

            var incomingId = appData.ScreenId;
            // A mismatched screen is only traced; visibility is still taken from the request and
            // the stored screen is kept.
            if (incomingId != ScreenID.ScreenNone && ScreenId != incomingId)
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Application {0} isn't visible on screen {1}. It is on screen {2}", ApplicationName,incomingId,ScreenId);

            IsVisible = appData.IsVisible;

            return true;
        }

        /// <summary>
        /// Whether this application should be killed: it is running and visible on the specified screen
        /// </summary>
        /// <param name="screenToKill"></param>
        internal bool ShouldKill(ScreenID screenToKill)
        {
            // Only a live, visible app on the given screen qualifies.
            if (!IsAlive || !IsVisible)
                return false;

            return ScreenId.Equals(screenToKill);
        }
    }
}
