using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.Utils.NativeInterop.Win32;
using PRIRORA.ApplicationViewController.Data;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;
using ApplicationViewControllerArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs;

namespace PRIRORA.ApplicationViewController
{
    /// <summary>
    /// Timer class that provides the basis for application view registrations
    /// </summary>
    public class ApplicationViewRegistrationTimer
    {
        #region fields
        private System.Threading.Timer timer;
        private readonly EventAssignerControl eventAssignerControl;
        private readonly SeverityTraceSource traceSource = new SeverityTraceSource("ApplicationViewRegistrationTimer");
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationViewRegistrationTimer()
        {
            // The registration control is anchored at index 0, sub index 0.
            this.eventAssignerControl = new EventAssignerControl("ApplicationViewRegistrationControl", AssignerRegularity.Anchored, 0, 0);
        }

        #region properties
        private long uniqueID;
        private ScreenViewMenuRootItem application;
        private ScreenID screenID;
        private bool isRegistered;
        /// <summary>
        /// The controller uses this same interval to judge when a heartbeat is overdue, so changing
        /// it changes both sides.
        /// </summary>
        private static readonly TimeSpan _TellServerWeAreAliveInterval= TimeSpan.FromSeconds(5);
        private IntPtr mainWindowHandle = IntPtr.Zero;
        private readonly object syncLock = new object();

        /// <summary>
        /// The interval between attempting regoistrations
        /// </summary>
        public static TimeSpan TellServerWeAreAliveInterval
        {
            get { return _TellServerWeAreAliveInterval; }
        }


        #endregion


        /// <summary>
        /// Create the timer and send an initial registration
        /// </summary>
        public void SetTimer()
        {
            SendInitialRegistration();
            // One-shot timer with an infinite period; the callback re-arms itself, so callbacks
            // never overlap even if sending is slow.
            timer = new System.Threading.Timer(TellServerWeAreAlive, null, TellServerWeAreAliveInterval, System.Threading.Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Prevent further timings from occuring
        /// </summary>
        public void StopTimer()
        {
            // Throws if SetTimer has not been called, since the timer is created there.
            timer.Dispose();
        }

        /// <summary>
        /// A timer elapsed, send a further registration
        /// </summary>
        /// <param name="state"></param>
        private void TellServerWeAreAlive(object state)
        {
            try
            {
                // Exceptions from SendRegistration are caught and traced so the timer keeps firing
                // after a failed send.
                ThreadManager.AddAndSetDebugName("TellServerWeAreAlive");
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "TellServerWeAreAlive() called");

                try
                {
                    SendRegistration();
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "TellServerWeAreAlive: Failed with {0}", e);
                }
            }
            finally
            {
                // Re-arming in finally keeps the heartbeat going after any failure; after
                // StopTimer has disposed the timer there is nothing left to re-arm.
                try
                {
                    timer.Change(TellServerWeAreAliveInterval, System.Threading.Timeout.InfiniteTimeSpan);
                }
                catch (ObjectDisposedException)
                {
                }
                ThreadManager.ClearDebugName();
            }
        }

        private void SendRegistration()
        {
            // Until SetRegistrationActive is called only update-only registrations are sent,
            // without visibility.
            if (isRegistered)
            {
                // Visibility is read from the window on each heartbeat; isRegistered and the
                // handle are read here without taking the lock.
                var visible = User32.IsWindowVisible(mainWindowHandle);
                SendAliveStatus(visible);
            }
            else
            {
                SendInitialRegistration();
            }
        }

        /// <summary>
        /// Send a registration that only updates our details
        /// </summary>
        private void SendInitialRegistration()
        {
            SendRegistrationEvent(updateOnly: true);
        }

        /// <summary>
        /// Initialise this timer with our appplication info
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="view"></param>
        /// <param name="screenId"></param>
        public void Initialise(long appId, ScreenViewMenuRootItem view, ScreenID screenId)
        {
            lock (syncLock)
            {
                uniqueID = appId;
                application = view;
                this.screenID = screenId;
            }
        }

        /// <summary>
        /// Set the window handle of this application, which can be tested to determine visibility
        /// </summary>
        /// <param name="handle"></param>
        public void SetMainWindowHandle(IntPtr handle)
        {
            lock (syncLock)
            {
                mainWindowHandle = handle;
            }
        }

        /// <summary>
        /// Set the screen id of this application
        /// </summary>
        /// <param name="screenId"></param>
        public void SetScreenId(ScreenID screenId)
        {
            lock (syncLock)
            {
                this.screenID = screenId;
            }
        }

        /// <summary>
        /// Allow the registration to commence
        /// </summary>
        public void SetRegistrationActive()
        {
            lock (syncLock)
            {
                isRegistered = true;
            }
        }


        private void SendAliveStatus(bool visible)
        {
            SendRegistrationEvent(visibility: visible, updateOnly: false);
        }

        private void SendRegistrationEvent(bool visibility = false,bool updateOnly = false)
        {
            if (eventAssignerControl != null)
            {
                ApplicationViewControllerArgs.ApplicationViewDisplayValueEventArgs eventArgs;

                lock (syncLock)
                {
                    // The fields are copied under the lock so a concurrent Initialise or
                    // SetScreenId cannot produce mixed values in one event.
                    eventArgs = new ApplicationViewControllerArgs.ApplicationViewDisplayValueEventArgs(uniqueID, application, screenID, visibility, updateOnly);
                }
                eventAssignerControl.Send(eventArgs);
            }
        }
    }
}
