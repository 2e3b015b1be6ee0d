/*
 * Watches one component's redundancy, compares each new state with the last processed one, and
 * traces and posts status bar messages when redundancy is enabled or disabled or the component
 * becomes active. The first change only records a baseline. A component that is a `HardwareObject`
 * but not fitted is also silent, although its state is still recorded.
 */
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;

namespace PRIRORA.IODevice.GenericControl.Reporting
{
    public sealed class RedundancyReporter
    {
        readonly IHasRedundancy _redundantComponent;

        public RedundancyReporter(IHasRedundancy redundantComponent)
        {
            _redundantComponent = redundantComponent;
            _redundantComponent.RedundancyChanged += OnRedundancyChanged;
        }

        private static readonly TraceSource TraceSource = new SeverityTraceSource("BulkIO.GenericControl.Reporting.RedundancyReporter");

        private Redundancy? LastProcessedRedundancy { get; set; }

        private string ComponentName => _redundantComponent.UserFriendlyName;

        private bool ShouldReport
        {
            get
            {
                if (!LastProcessedRedundancy.HasValue) return false;
                // Non-hardware components skip this check and are reported whenever a baseline
                // exists.
                if (_redundantComponent is HardwareObject hardware && !hardware.IsFitted) return false;
                return true;
            }
        }

        private void ProcessRedundancy()
        {
            Redundancy rdi = _redundantComponent.Redundancy;
            if (ShouldReport)
            {
                ReportEnabledChange(rdi);
                ReportActiveChange(rdi);
            }
            // The state is recorded even when nothing was reported, so later comparisons use the
            // latest state rather than the last one reported.
            LastProcessedRedundancy = rdi;
        }

        private void ReportEnabledChange(Redundancy redundancy)
        {
            // Components with read-only redundancy never report enable or disable changes.
            if (redundancy.IsReadOnly) return;

            if (LastProcessedRedundancy.HasValue)
                if (LastProcessedRedundancy.Value.IsEnabled == redundancy.IsEnabled)
                    return;

            string message = $"Redundancy has been {(redundancy.IsEnabled ? "enabled" : "disabled")} on {ComponentName}.";
            TraceSource.TraceEvent(TraceEventType.Information, 0, message);

            StatusBar.SendMessage(new StatusMsgEventArgs(message));
        }

        private void ReportActiveChange(Redundancy redundancy)
        {
            if (!redundancy.IsEnabled) return;
            if (!redundancy.RedundancyStatus.IsActive()) return;

            // The report is skipped only when both the enabled flag and the status match the
            // previous state. For example, going from disabled to enabled and active reports both
            // an enable message and this warning.
            if (LastProcessedRedundancy.HasValue)
                if (LastProcessedRedundancy.Value.IsEnabled == redundancy.IsEnabled)
                    if (LastProcessedRedundancy.Value.RedundancyStatus == redundancy.RedundancyStatus)
                        return;

            string message = $"{ComponentName} has become the active resource in its redundant pair.";
            TraceSource.TraceEvent(TraceEventType.Warning, 0, message);

            StatusBar.SendMessage(new WarningMsgEventArgs(message));
        }

        private void OnRedundancyChanged(object sender, RedundancyEventArgs e)
        {
            ProcessRedundancy();
        }
    }
}
