/*
 * Warns when a MADI port whose redundancy is enabled is out of lock. On every lock-status change
 * from the driver, it reads the driver's current lock and redundancy state. If the port is not
 * Locked and redundancy is enabled, it traces a warning and sends a long-lived status bar message
 * with the redundancy rank and the port's user-friendly name.
 */
using System.Diagnostics;
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.BulkIO.GenericControl.Reporting
{
    public class UnsafeMadiPortRedundancyReporter
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("BulkIO.UnsafeMadiPortRedundancyReporter");
        private readonly MadiPortDriver madiPortDriver;

        public UnsafeMadiPortRedundancyReporter(MadiPortDriver madiPortDriver)
        {
            this.madiPortDriver = madiPortDriver;

            this.madiPortDriver.LockStatusChanged += StatusChanged;
        }

        private void StatusChanged(object sender, SignalLockEventArgs e)
        {
            ReportLossOfLock();
        }

        private void ReportLossOfLock()
        {
            // Reads the driver's current status rather than the event's. Any status other than
            // Locked is reported, so a move from one unlocked status to another warns again.
            if (madiPortDriver.LockStatus == PortLock.Locked) { return; }

            Redundancy redundancy = madiPortDriver.Redundancy;
            if (!redundancy.IsEnabled) { return; }

            string message = string.Format("{0} {1} has lost lock", redundancy.Rank, madiPortDriver.UserFriendlyName);

            TraceSource.TraceEvent(TraceEventType.Warning, 0, message);

            StatusBar.SendMessage(
                new WarningMsgEventArgs(message, MsgAssignerArgs.StatusMessageDuration.ShowForALongWhile));
        }
    }
}
