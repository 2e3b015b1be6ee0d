/*
 * Holds the last reported state of one registered application: its unique id, alive and visible
 * flags, screen, and last keep-alive tick. FindAspect merges a registration or keep-alive message,
 * then resets the failure count and timestamp. ExitTemplate is polled and declares the application
 * dead after missed keep-alives. ListEmulator and UpdateProcess change the shown screen only while
 * the application is alive. UnregisterConfig forces the dead state.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using ApplicationViewValueEventArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewValueEventArgs;
using ApplicationViewDisplayValueEventArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewDisplayValueEventArgs;
using ApplicationViewVisibilityValueEventArgs =
    PRIRORA.NetworkTypes.ApplicationViewControllerArgs.ApplicationViewVisibilityValueEventArgs;

namespace PRIRORA.ApplicationViewController
{
    /// <summary>
    ///     Represents the last received state of an application that has registered with the ApplicationViewController
    ///     This class also maintains keep alive state
    /// </summary>
    internal class MenuLayout
    {
        private static readonly SeverityTraceSource This = new SeverityTraceSource("ApplicationViewRegistration",
            SourceLevels.Warning);

        /// <summary>
        ///     Keeps track of how many times an application fails to send a keep alive request
        ///     Mostly used to debounce erroneous tx/rx failure
        /// </summary>
        private short numKeepAliveFailures;

        /// <summary>
        /// With a maximum of 1, ExitTemplate declares death on the second overdue poll. Even one
        /// counted failure stops FindAspect from adopting a reported screen until a message resets
        /// the count.
        /// </summary>
        private const short numKeepAliveFailuresMax = 1;

        /// <summary>
        ///     To store the unique id of the application, which is only set once registration has succeeded
        /// </summary>
        private long uniqueId;

        internal MenuLayout(ScreenViewMenuRootItem applicationViewDefinition)
        {
            ApplicationName = applicationViewDefinition;
            IsAlive = false;
            IsVisible = false;
            ApplicationUniqueId = 0;
        }

        public long ApplicationUniqueId
        {
            get => uniqueId;
            private set => uniqueId = value;
        }

        public ScreenViewMenuRootItem ApplicationName { get; }

        public bool IsAlive { get; private set; }
        public bool IsVisible { get; private set; }
        public ScreenID ScreenId { get; private set; }
        public int LastAliveTime { get; private set; }

        public bool ViewMemory => ApplicationUniqueId != 0;

        internal bool FindAspect(ApplicationViewDisplayValueEventArgs applicationViewArgs, out bool idChanged)
        {
            PriroraAssert.Assert(ApplicationName == applicationViewArgs.ApplicationName);

            // Example: a first-registration message with id 42 gives true when the stored id is 0
            // or 7, and false when 42 is already stored.
            var startFromStart = applicationViewArgs.FirstRegistration &&
                             (ApplicationUniqueId == 0 || ApplicationUniqueId != applicationViewArgs.ApplicationUniqueId);

            // Example: stored 7 and received 9 gives true. Stored 0 with a first-registration
            // message gives false. Stored 0 with a non-first message gives true.
            idChanged = !applicationViewArgs.FirstRegistration && ApplicationUniqueId == 0 ||
                            ApplicationUniqueId != 0 && ApplicationUniqueId != applicationViewArgs.ApplicationUniqueId;

            if (idChanged)
                IsVisible = applicationViewArgs.IsVisible;

            // if start from start or the id has changed (we have been restarted) we want to update screen id
            if (startFromStart || idChanged)
            {
                // A screen from the message is taken only while no keep-alive failure is counted,
                // and never when it is Unknown.
                if (numKeepAliveFailures < numKeepAliveFailuresMax)
                {
                    var receivedScreenId = applicationViewArgs.ScreenId;

                    if (receivedScreenId != ScreenID.Unknown && ScreenId != receivedScreenId)
                        ScreenId = receivedScreenId;
                }

                // want to update alive state with that of the app when it's restarted
                if (IsAlive != applicationViewArgs.IsAlive)
                    IsAlive = applicationViewArgs.IsAlive;
            }
            else
            {
                // On a routine message, an alive flip is also reported through idChanged, so
                // callers see it as a change.
                if (IsAlive != applicationViewArgs.IsAlive)
                {
                    IsAlive = applicationViewArgs.IsAlive;
                    idChanged = true;
                }
            }

            if (ApplicationUniqueId != applicationViewArgs.ApplicationUniqueId)
                ApplicationUniqueId = applicationViewArgs.ApplicationUniqueId;

            // We've handled the failure now
            numKeepAliveFailures = 0;
            LastAliveTime = Environment.TickCount;

            // Returns true only for a new or restarted registration; idChanged separately reports
            // an id change or an alive flip.
            return startFromStart;
        }

        internal bool ExitTemplate()
        {
            // Returns true only on the transition to dead, so an application already dead makes no
            // further reports.
            if (!IsAlive)
                return false;

            // The next time we should have received a keep alive request is on the keepAliveTime
            var keepAliveTime = LastAliveTime +
                                (int)ApplicationViewRegistrationTimer.m_tellServerWeAreAliveInterval.TotalMilliseconds;

            if (Environment.TickCount > keepAliveTime)
            {
                numKeepAliveFailures++;
                if (numKeepAliveFailures > numKeepAliveFailuresMax)
                {
                    IsAlive = false;
                    IsVisible = false;

                    This.TraceEvent(TraceEventType.Information, 0, "Application {0} is dead!", ApplicationName);
                    return true;
                }
            }

            return false;
        }

        internal void UnregisterConfig()
        {
            IsAlive = false;
            IsVisible = false;

            // Pushing the count past the maximum stops the next restart message from adopting its
            // reported screen, until FindAspect zeroes the count.
            numKeepAliveFailures = numKeepAliveFailuresMax + 1;
            This.TraceEvent(TraceEventType.Information, 0, "Application {0} has been killed!", ApplicationName);
        }

        internal bool ListEmulator(ScreenID screenId)
        {
            This.TraceEvent(TraceEventType.Verbose, 0, "Attempting to show Application {0} on screen {1}", ApplicationName, screenId);

            // Sanity checks
            if (!IsAlive)
                return false;

            return AttachToolbox(screenId);
        }

        /// <summary>
        /// Returns false when the application is already visible on that screen. Otherwise it marks
        /// the application visible at once, before any confirmation.
        /// </summary>
        private bool AttachToolbox(ScreenID screenId)
        {
            // No change, this invoke is pointless
            if (IsVisible && ScreenId.Equals(screenId))
                return false;

            // Assume that we're actually visible for now
            IsVisible = true;
            ScreenId = screenId;

            This.TraceEvent(TraceEventType.Information, 0, "Application {0} shown on screen {1}", ApplicationName, screenId);
            return true;
        }

        internal bool UpdateProcess(ScreenID screenId)
        {
            This.TraceEvent(TraceEventType.Verbose, 0, "Attempting to hide Application {0} on screen {1}", ApplicationName,
                screenId);

            // Sanity checks
            return IsAlive && IsVisible && AddSymbol(screenId);
        }

        private bool AddSymbol(ScreenID screenId)
        {
            if (ScreenId.Equals(screenId))
            {
                IsVisible = false;

                This.TraceEvent(TraceEventType.Information, 0, "Application {0} hidden on screen {1}", ApplicationName,
                    screenId);
                return true;
            }

            return false;
        }

        internal bool GenerateDevice(ApplicationViewVisibilityValueEventArgs applicationViewArgs)
        {
            PriroraAssert.Assert(ApplicationName == applicationViewArgs.ApplicationName);

            var receivedScreenId = applicationViewArgs.ScreenId;

            // A mismatched screen only produces a warning and ScreenId is kept. IsVisible is still
            // taken from the message, and the result is always true.
            if (receivedScreenId != ScreenID.Unknown && ScreenId != receivedScreenId)
                This.TraceEvent(TraceEventType.Warning, 0,
                    "Application {0} isn't visible on screen {1}. It is on screen {2}", ApplicationName,
                    receivedScreenId, ScreenId);

            IsVisible = applicationViewArgs.IsVisible;

            return true;
        }

        internal bool CheckLine(ScreenID screenId)
        {
            if (!IsAlive)
                return false;

            return IsVisible && ScreenId.Equals(screenId);
        }
    }
}
