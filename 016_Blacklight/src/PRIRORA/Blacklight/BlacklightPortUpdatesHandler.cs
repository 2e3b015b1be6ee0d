/*
 * Reacts to three kinds of hardware notification for Blacklight ports once StartHandlingUpdates
 * subscribes it: device detection, signal lock changes and redundancy status. Each handler finds
 * the affected driver through BlacklightPortDriversRegistry or BlacklightPortLookup, drops events
 * that do not apply in the current mode or configuration, and traces what it does. It then writes
 * the new value onto the driver and refreshes the driver's error state monitor. In redundant mode,
 * a lock change also compares the two ports of a pair and flags any mismatch on both. Which
 * notifications are handled depends on Options flags read at subscription time.
 */
using System.Diagnostics;
using Blacklight;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight
{
    public sealed class BlacklightPortUpdatesHandler 
    {
        private readonly BlacklightPortDriversManager _blacklightPortDriversManager;
        private readonly BlacklightDeviceDetectionAnnouncer _deviceDetectionAnnouncer;
        /// <summary>
        /// Owned by this handler and exposed so the lock status source can feed it; its events
        /// reach this class only when lock status support is on.
        /// </summary>
        private readonly HardwareRangeSignalLockUpdateHandler _signalLockUpdateHandler = new HardwareRangeSignalLockUpdateHandler();
        private static readonly TraceSource TraceSource = new SeverityTraceSource("Blacklight.BlacklightPortUpdatesHandler");

        public BlacklightPortUpdatesHandler(BlacklightPortDriversManager blacklightPortDriversManager,
                                                   BlacklightDeviceDetectionAnnouncer deviceDetectionAnnouncer)
        {
            _blacklightPortDriversManager = blacklightPortDriversManager;
            _deviceDetectionAnnouncer = deviceDetectionAnnouncer;
        }

        public HardwareRangeSignalLockUpdateHandler SignalLockUpdateHandler
        {
            get { return _signalLockUpdateHandler; }
        }

        public RedundancyController RedundancyController
        {
            get { return _blacklightPortDriversManager.RedundancyEnabledController; }
        }

        /// <summary>
        /// Nothing is handled until this is called; each call adds the handlers again, so a second
        /// call would process every event twice.
        /// </summary>
        public void StartHandlingUpdates()
        {
            _deviceDetectionAnnouncer.DetectedDeviceChanged += DeviceDetectionAnnouncer_DetectedDeviceChanged;

            // The Options flags are read only here; turning one on later does not subscribe the
            // matching handler.
            if (Options.Options.SupportsBlacklightLockStatus)
            {
                SignalLockUpdateHandler.SignalLockStatusChanged += SignalLockUpdateHandler_SignalLockStatusChanged;
            }

            if (Options.Options.SupportsRedundantBlacklight)
            {
                RedundancyController.ReceivedUpdateFromHardware += RedundancyController_ReceivedUpdateFromHardware;
            }
        }

        private void DeviceDetectionAnnouncer_DetectedDeviceChanged(object sender,
                                                                    BlacklightDeviceSpecificationEventArgs eventArgs)
        {
            var deviceSpecification = eventArgs.BlacklightDeviceSpecification;
            // The event names a port by redundancy rank and port index; the cast to
            // PrimaryBlacklightPortDriver makes a secondary or unknown port come back as null.
            var port = BlacklightPortDriversRegistry.GetPortByGlobalIndex(deviceSpecification.EnvironmentRedundancyRank, deviceSpecification.BlacklightPortIndex) as PrimaryBlacklightPortDriver;

            if (port == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "DeviceDetectionAnnouncer_DetectedDeviceChanged {0}: invalid Blacklight port.", eventArgs);
                return;
            }

            if (TraceSource.Switch.ShouldTrace(TraceEventType.Information))
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "DeviceDetectionAnnouncer_DetectedDeviceChanged {0} for {1} ({2}).", deviceSpecification, GetPortDescription(port), GetRedundancyDescription());
            }

            // The detected type is stored before the error state is refreshed; error monitors of
            // other kinds are left untouched.
            port.DetectedDeviceType = deviceSpecification.DeviceType;

            var errorStateMonitor = port.ErrorStateMonitor as PrimaryBlacklightPortErrorStateMonitor;

            if (errorStateMonitor != null)
            {
                errorStateMonitor.UpdateDeviceErrorState();
            }
        }

        private void SignalLockUpdateHandler_SignalLockStatusChanged(object sender, SignalLockEventArgs eventArgs)
        {
            BlacklightPortDriver port;

            // Validation also returns the driver the event refers to, so the port is looked up
            // only once here.
            if (!ValidateSignalLockEventArgs(eventArgs, out port)) return;

            if (TraceSource.Switch.ShouldTrace(TraceEventType.Information))
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "SignalLockUpdateHandler_SignalLockStatusChanged {0} for {1} ({2}).", eventArgs, GetPortDescription(port), GetRedundancyDescription());
            }

            // The new status is stored even when the port has no error state monitor.
            port.LockStatus = eventArgs.Status;

            if (port.ErrorStateMonitor != null)
            {
                // Any lock status change that arrives in redundant mode refreshes the pair flag.
                if (_blacklightPortDriversManager.IsRedundancyEnabled)
                {
                    var partner = BlacklightPortLookup.GetOppositePort(_blacklightPortDriversManager, port);
                    if (partner != null)
                    {
                        // Sets the flag on both ports at once: if this port is locked and its
                        // partner is not, both flags become true; once their statuses match again,
                        // both become false.
                        port.ErrorStateMonitor.LockStatusRedundancyPairErrorState = partner.ErrorStateMonitor.LockStatusRedundancyPairErrorState = !(port.LockStatus == partner.LockStatus);
                    }
                }

                // The configured device type, not the detected one, decides the lock error state.
                var deviceType = BlacklightPortLookup.GetConfiguredDeviceType(_blacklightPortDriversManager, port);
                port.ErrorStateMonitor.UpdateLockConfiguredErrorState(deviceType);
            }
        }

        /// <summary>
        /// Checks run in this order: unknown port (traced as an error), secondary port in split
        /// mode, no configured device, then the two Internal device types. The first check that
        /// fails returns false and traces the reason.
        /// </summary>
        private bool ValidateSignalLockEventArgs(SignalLockEventArgs signalLockEventArgs, out BlacklightPortDriver port)
        {
            PriroraAssert.Assert(signalLockEventArgs != null, "signalLockEventArgs != null");

            port = BlacklightPortLookup.GetPortByEventIndex(signalLockEventArgs);

            if (port == null)
            {
                TraceIgnoredEvent(signalLockEventArgs, "specified port is invalid", TraceEventType.Error);
                return false;
            }

            if (BlacklightPortLookup.IsRedundancyDisabled(_blacklightPortDriversManager) && port is SecondaryBlacklightPortDriver)
            {
                TraceIgnoredEvent(signalLockEventArgs, "port is secondary and system is in split mode");
                return false;
            }

            if (BlacklightPortLookup.GetConfiguredDeviceType(_blacklightPortDriversManager, port) == BlacklightDeviceType.NoDevice)
            {
                TraceIgnoredEvent(signalLockEventArgs, "no device is configured");
                return false;
            }

            var deviceType = BlacklightPortLookup.GetConfiguredDeviceType(_blacklightPortDriversManager, port);
            if (deviceType == BlacklightDeviceType.BlacklightPlusInternalMadi || deviceType == BlacklightDeviceType.BlacklightPlusInternal)
            {
                TraceIgnoredEvent(signalLockEventArgs, "configured device is Internal");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs only for events that pass validation; the status is applied through the driver's
        /// IHasRedundancy implementation.
        /// </summary>
        private void RedundancyController_ReceivedUpdateFromHardware(object sender, RedundancyStatusEventArgs eventArgs)
        {
            BlacklightPortDriver port;

            if (!ValidateRedundancyStatusEventArgs(eventArgs, out port)) return;

            if (TraceSource.Switch.ShouldTrace(TraceEventType.Information))
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "RedundancyController_ReceivedUpdateFromHardware {0} for {1} ({2}).", eventArgs, GetPortDescription(port), GetRedundancyDescription());
            }

            ((IHasRedundancy)port).UpdateRedundancyStatus(eventArgs.RedundancyStatus);
        }

        private bool ValidateRedundancyStatusEventArgs(RedundancyStatusEventArgs redundancyStatusEventArgs, out BlacklightPortDriver port)
        {
            PriroraAssert.Assert(redundancyStatusEventArgs != null, "redundancyStatusEventArgs != null");

            port = BlacklightPortLookup.GetPortByEventIndex(redundancyStatusEventArgs);

            if (port == null)
            {
                TraceIgnoredEvent(redundancyStatusEventArgs, "specified port is invalid", TraceEventType.Error);
                return false;
            }

            // Unlike lock events, split mode drops redundancy updates for primary and secondary
            // ports alike.
            if (BlacklightPortLookup.IsRedundancyDisabled(_blacklightPortDriversManager))
            {
                TraceIgnoredEvent(redundancyStatusEventArgs, "system is in split mode");
                return false;
            }

            if (BlacklightPortLookup.GetConfiguredDeviceType(_blacklightPortDriversManager, port) == BlacklightDeviceType.NoDevice)
            {
                TraceIgnoredEvent(redundancyStatusEventArgs, "no device is configured");
                return false;
            }

            var deviceType = BlacklightPortLookup.GetConfiguredDeviceType(_blacklightPortDriversManager, port);
            if (deviceType == BlacklightDeviceType.BlacklightPlusInternalMadi || deviceType == BlacklightDeviceType.BlacklightPlusInternal)
            {
                TraceIgnoredEvent(redundancyStatusEventArgs, "configured device is Internal");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives "redundant" or "split" for trace messages, read from the driver manager at the
        /// moment of tracing.
        /// </summary>
        private string GetRedundancyDescription()
        {
            return "global Blacklight mode: " + (_blacklightPortDriversManager.IsRedundancyEnabled ? "redundant" : "split");
        }

        /// <summary>
        /// The port role is "Main" for a primary driver and "Backup" for any other driver type.
        /// </summary>
        private string GetPortDescription(BlacklightPortDriver port)
        {
            PriroraAssert.Assert(port != null, "port != null");

            return string.Format("{0} port {1} (global index: {2}, configured device: {3})",
                                 port is PrimaryBlacklightPortDriver ? "Main" : "Backup",
                                 port.IndexInRange,
                                 port.GlobalIndex,
                                 BlacklightPortLookup.GetConfiguredDeviceType(_blacklightPortDriversManager, port));
        }

        /// <summary>
        /// Severity defaults to Information; only an unknown port is traced as Error. The trace
        /// switch is checked first, so the port lookup is skipped when the message would not be
        /// written.
        /// </summary>
        private void TraceIgnoredEvent(RedundantDspResourceEventArgs eventArgs, string reason, TraceEventType severity = TraceEventType.Information)
        {
            PriroraAssert.Assert(eventArgs != null, "eventArgs != null");
            PriroraAssert.Assert(reason != null, "reason != null");

            if (!TraceSource.Switch.ShouldTrace(severity)) return;

            var port = BlacklightPortLookup.GetPortByEventIndex(eventArgs);

            // An invalid port leaves no role or index to report, so the shorter message is used.
            if (port == null)
            {
                TraceSource.TraceEvent(severity, 0, "Ignoring {0} because {1}.", eventArgs, reason);
                return;
            }

            var blacklightRole = port is PrimaryBlacklightPortDriver ? "Main" : "Backup";

            TraceSource.TraceEvent(severity, 0, "Ignoring {0} on {1} port {2} because {3}.", eventArgs, blacklightRole, port.IndexInRange, reason);
        }
    }
}
