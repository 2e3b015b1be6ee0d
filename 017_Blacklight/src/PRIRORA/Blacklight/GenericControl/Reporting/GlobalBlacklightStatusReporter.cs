/*
 * Aggregates Blacklight port error state per DSP core redundancy rank. When composed, the shared
 * global reporter builds one error status reporter for each rank value. Each of those subscribes
 * to the per-port reporters whose DSP core has that rank, and keeps lists of ports in device error
 * and in lock error. It raises HasErrorsChanged only when the combined state flips. The per-port
 * reporter mirrors its driver's monitor flags, raises its own change events only on real changes,
 * and then posts warnings to the trace and the status bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.Blacklight.GenericControl.Reporting
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GlobalBlacklightStatusReporter
    {
        [ImportingConstructor]
        private GlobalBlacklightStatusReporter(GlobalBlacklightController globalBlacklightController)
        {
            // Capacity matches the number of rank values, one entry per rank.
            _blacklightErrorStatusReporters = new Dictionary<RedundancyRank, BlacklightErrorStatusReporter>(Enum.GetValues(typeof(RedundancyRank)).Length);

            foreach (RedundancyRank redundancyRank in Enum.GetValues(typeof(RedundancyRank)))
            {
                _blacklightErrorStatusReporters.Add(redundancyRank, new BlacklightErrorStatusReporter(redundancyRank, globalBlacklightController));
            }
        }

        public BlacklightErrorStatusReporter GetReporterByCoreRank(RedundancyRank dspCoreRedundancyRank)
        {
            // A rank not added in the constructor throws KeyNotFoundException.
            return _blacklightErrorStatusReporters[dspCoreRedundancyRank];
        }

        private readonly Dictionary<RedundancyRank, BlacklightErrorStatusReporter> _blacklightErrorStatusReporters;
    }

    public class BlacklightErrorStatusReporter
    {
        internal BlacklightErrorStatusReporter(RedundancyRank redundancyRank, GlobalBlacklightController globalBlacklightController)
        {
            _devicesWithErrored   = new List<BlacklightPortErrorStateReporter>();
            _devicesWithoutLocked = new List<BlacklightPortErrorStateReporter>();

            var rrCopy = redundancyRank;

            // Ports are chosen once, at construction, and ToList snapshots the matching set. Each
            // chosen port's reporter is hooked for both device and lock changes.
            foreach (var blacklightPortState in globalBlacklightController.PrintAddin.Where(s => s.SaveAddin.DspCoreRedundancyRank == rrCopy).ToList())
            {
                blacklightPortState.BlacklightPortErrorStateReporter.DeviceErrorStateChanged += BlacklightPortErrorStateReporter_DeviceErrorStateChanged;
                blacklightPortState.BlacklightPortErrorStateReporter.LockErrorStateChanged += BlacklightPortErrorStateReporter_LockErrorStateChanged;
            }
        }

        public bool HasErrors
        {
            get
            {
                return _hasErrors;
            }
            private set
            {
                // Assigning the same value does nothing, so HasErrorsChanged fires only on a real
                // flip.
                if (_hasErrors == value) return;

                _hasErrors = value;
                OnHasErrorsChanged();
            }
        }

        private void BlacklightPortErrorStateReporter_DeviceErrorStateChanged(object sender, EventArgs e)
        {
            var reporter = sender as BlacklightPortErrorStateReporter;
            // Events from any sender that is not a port error reporter are ignored.
            if (reporter == null) return;

            if (reporter.DeviceErrorState)
            {
                // The Contains guard keeps each reporter in the list at most once, so a single
                // Remove on clearing takes it out fully.
                if (!_devicesWithErrored.Contains(reporter))
                {
                    _devicesWithErrored.Add(reporter);
                }
            }
            else
            {
                _devicesWithErrored.Remove(reporter);
            }

            UpdateHasErrors();
        }

        private void BlacklightPortErrorStateReporter_LockErrorStateChanged(object sender, EventArgs e)
        {
            var reporter = sender as BlacklightPortErrorStateReporter;
            if (reporter == null) return;

            if (reporter.LockErrorState)
            {
                if (!_devicesWithoutLocked.Contains(reporter))
                {
                    _devicesWithoutLocked.Add(reporter);
                }
            }
            else
            {
                _devicesWithoutLocked.Remove(reporter);
            }

            UpdateHasErrors();
        }

        private void UpdateHasErrors()
        {
            // Example: one port in lock error and none in device error gives true; when that lock
            // clears, both lists are empty and HasErrors drops to false.
            HasErrors = _devicesWithErrored.Any() || _devicesWithoutLocked.Any();
        }

        public event EventHandler HasErrorsChanged;

        protected virtual void OnHasErrorsChanged()
        {
            var handler = HasErrorsChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private bool _hasErrors;
        private readonly List<BlacklightPortErrorStateReporter> _devicesWithErrored;
        private readonly List<BlacklightPortErrorStateReporter> _devicesWithoutLocked;
    }


    public class BlacklightPortErrorStateReporter
    {
        public BlacklightPortErrorStateReporter(BlacklightPortDriver blacklightPortDriver)
        {
            _blacklightPortDriver = blacklightPortDriver;

            // Device error events are hooked only when the monitor is a primary port monitor;
            // every driver's monitor is hooked for lock errors.
            var primaryBoardBlacklightPortStatusMonitor = blacklightPortDriver.ErrorStateMonitor as PrimaryBlacklightPortErrorStateMonitor;
            if (primaryBoardBlacklightPortStatusMonitor != null)
            {
                primaryBoardBlacklightPortStatusMonitor.DeviceErrorStateChanged += HandleDeviceErrorStateChanged;
            }

            blacklightPortDriver.ErrorStateMonitor.LockErrorStateChanged += HandleLockErrorStateChanged;
        }

        private void HandleDeviceErrorStateChanged(object sender, EventArgs e)
        {
            // Driver and monitor types are checked again before reading; if either cast fails, the
            // flag stays unchanged.
            var primaryBlacklightPort = _blacklightPortDriver as PrimaryBlacklightPortDriver;
            if (primaryBlacklightPort == null) return;

            var primaryErrorStatusMonitor = primaryBlacklightPort.ErrorStateMonitor as PrimaryBlacklightPortErrorStateMonitor;
            if (primaryErrorStatusMonitor == null) return;

            // Setting the flag raises DeviceErrorStateChanged first, so aggregate reporters update
            // before the warning is posted. Clearing an error posts nothing.
            DeviceErrorState = primaryErrorStatusMonitor.DeviceErrorState;
            if (!DeviceErrorState) return;

            // GetValueOrDefault prints the enum's default value when no device type is configured.
            var message = string.Format("Detected device type ({0}) on {1} doesn't match configured device type ({2}).", primaryBlacklightPort.DetectedDeviceType, _blacklightPortDriver.UserFriendlyName, primaryBlacklightPort.ConfiguredDeviceType.GetValueOrDefault());

            TraceSource.TraceEvent(TraceEventType.Warning, 0, message);
            StatusBar.SendMessage(new WarningMsgEventArgs(message, MsgAssignerArgs.StatusMessageDuration.Normal));
        }

        private void HandleLockErrorStateChanged(object sender, EventArgs e)
        {
            LockErrorState = _blacklightPortDriver.ErrorStateMonitor.LockErrorState;
            if (!LockErrorState) return;
            // The lock flag is always updated, but a warning is posted only when the monitor also
            // reports a configured lock error.
            if (_blacklightPortDriver.ErrorStateMonitor.LockConfiguredErrorState)
            {
                var stringBuilder = new StringBuilder().Append(_blacklightPortDriver.UserFriendlyName).Append(" has no device locked");

                var primaryBlacklightPortDriver = _blacklightPortDriver as PrimaryBlacklightPortDriver;
                if (primaryBlacklightPortDriver != null)
                {
                    // The configured type is appended only when one is set; otherwise the message
                    // ends right after "has no device locked".
                    if (primaryBlacklightPortDriver.ConfiguredDeviceType != null)
                    {
                        stringBuilder.Append(" but configured device is ").Append(primaryBlacklightPortDriver.ConfiguredDeviceType.Value);
                    }
                }

                stringBuilder.Append(".");

                var message = stringBuilder.ToString();

                TraceSource.TraceEvent(TraceEventType.Warning, 0, message);
                StatusBar.SendMessage(new WarningMsgEventArgs(message, MsgAssignerArgs.StatusMessageDuration.Normal));
            }
        }


        public bool DeviceErrorState
        {
            get
            {
                return _deviceErrorState;
            }
            private set
            {
                // The equality guard means change events fire only when the flag actually changes.
                if (_deviceErrorState == value) return;
                _deviceErrorState = value;
                OnDeviceErrorStateChanged();
            }
        }

        public bool LockErrorState
        {
            get
            {
                return _lockErrorState;
            }
            private set
            {
                if (_lockErrorState == value) return;
                _lockErrorState = value;
                OnLockErrorStateChanged();
            }
        }

        public event EventHandler DeviceErrorStateChanged;

        protected virtual void OnDeviceErrorStateChanged()
        {
            var handler = DeviceErrorStateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler LockErrorStateChanged;

        protected virtual void OnLockErrorStateChanged()
        {
            var handler = LockErrorStateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shared by all port reporters; each warning goes here as well as to the status bar.
        /// </summary>
        private static readonly TraceSource TraceSource = new SeverityTraceSource("Blacklight.GenericControl.Reporting.BlacklightPortErrorStateReporter");

        private readonly BlacklightPortDriver _blacklightPortDriver;
        private bool _deviceErrorState;
        private bool _lockErrorState;
    }
}
