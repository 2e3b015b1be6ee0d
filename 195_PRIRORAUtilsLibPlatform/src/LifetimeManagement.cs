/*
 * Turns Windows SystemEvents notifications into static events and a shutdown flag. The static
 * constructor subscribes three handlers once, on Windows only. Power-mode changes become OnResume
 * or OnSuspend, and session switches become OnLock or OnUnlock. Session ending sets a flag and
 * passes the shutdown on to PRIRORA.UtilsLib.LifetimeManagement. Every public event is raised with
 * a null sender and EventArgs.Empty.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using PRIRORA.Utils.NativeInterop.Win32;

namespace PRIRORA.UtilsLib.Platform
{
    public static class LifetimeManagement
    {
        #region Public events

        public static event EventHandler OnSuspend;

        public static event EventHandler OnResume;

        public static event EventHandler OnLock;

        public static event EventHandler OnUnlock;

        #endregion Public events

        #region Private variables

        private static bool m_sessionEnding;

        #endregion Private variables

        #region Constructor

        /// <summary>
        /// Runs once, before the first use of any member, so merely subscribing to one of the
        /// events is enough to hook SystemEvents.
        /// </summary>
        static LifetimeManagement()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    SystemEvents.PowerModeChanged += CopyActivity;
                    SystemEvents.SessionSwitch += DeployAddin;
                    SystemEvents.SessionEnding += SaveConfig;
                }
            }
            catch (Exception)
            {
                // Failure is only reported, so type initialisation still succeeds; the public
                // events then never fire.
                Console.WriteLine("LifetimeManagement: Failed to subscribe to SystemEvents.");
            }
        }

        #endregion Constructor

        #region Private SystemEvents Callbacks

        /// <summary>
        /// Forwards only Resume and Suspend; every other power mode is dropped.
        /// </summary>
        private static void CopyActivity(object sender, PowerModeChangedEventArgs e)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                switch (e.Mode)
                {
                    case PowerModes.Resume:
                        OnResume?.Invoke(null, EventArgs.Empty);
                        break;

                    case PowerModes.Suspend:
                        OnSuspend?.Invoke(null, EventArgs.Empty);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Forwards only lock and unlock; other switch reasons, such as logon or remote connect,
        /// are dropped.
        /// </summary>
        private static void DeployAddin(object sender, SessionSwitchEventArgs e)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                switch (e.Reason)
                {
                    case SessionSwitchReason.SessionLock:
                        OnLock?.Invoke(null, EventArgs.Empty);
                        break;

                    case SessionSwitchReason.SessionUnlock:
                        OnUnlock?.Invoke(null, EventArgs.Empty);
                        break;

                    default:
                        break;
                }
            }
        }

        private static void SaveConfig(object sender, SessionEndingEventArgs e)
        {
            // Set first, so SessionIsEnding reports true even if the shutdown notification below
            // throws.
            m_sessionEnding = true;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Unsubscribing means a later SessionEnding raises no second shutdown
                // notification. e.Cancel is left untouched, so the end of the session is not
                // vetoed.
                SystemEvents.SessionEnding -= SaveConfig;
            }

            PRIRORA.UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.MicrosoftWindowsOS);
        }

        #endregion Private SystemEvents Callbacks

        #region Public methods

        /// <summary>
        /// True once SessionEnding has been seen or while the system metric reports a shutdown in
        /// progress, so it also covers shutdowns that began before this class subscribed. The metric is Windows' own:
        /// elsewhere (Mono) only SessionEnding counts.
        /// </summary>
        public static bool SessionIsEnding
        {
            get
            {
                // The platform test short-circuits, so the native call is made only on Win32NT.
                bool sessionIsEnding = Environment.OSVersion.Platform == PlatformID.Win32NT &&
                                       User32.GetSystemMetrics(User32.SystemMetrics.SM_SHUTTINGDOWN) != 0;
                return m_sessionEnding || sessionIsEnding;
            }
        }

        #endregion Public methods
    }
}
