/*
 * Connects a device host to the assigner through two functions. The first accepts input events
 * that carry an index and a conflict action. For each request it creates a `ConflictResolver`,
 * runs the action and reports the outcome as a trace entry, a status message or a warning,
 * depending on the returned `Status`. The second is output only. It starts with a snapshot of the
 * host's supported classifications and, through a handler subscribed in its constructor, pushes a
 * fresh value to displays each time the host raises its change event.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using static PRIRORA.NetworkTypes.IODevice.Conflict;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.Utils;
using Action = PRIRORA.NetworkTypes.IODevice.Conflict.Action;

namespace PRIRORA.IODevice.GenericControl
{
    public sealed class ResolveDeviceConflictAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Used both to build each resolver and as the location shown in messages, so the message
        /// text depends on how the host formats as a string.
        /// </summary>
        readonly IHostsDevices _devicesHost;
        private static readonly SeverityTraceSource SeverityTraceSource =
            new SeverityTraceSource("ResolveDeviceConflictAssignerFunction", SourceLevels.Information);
        public ResolveDeviceConflictAssignerFunction(AssignerRegularity regularity, int regular, int index, IHostsDevices devicesHost)
            : base("ResolveDeviceConflict", regularity, regular, index)
        {
            _devicesHost = devicesHost;
        }

        protected override void Input(ValueEventArgs valueEventArgs)
        {
            // Any other event type, and also null, fails the pattern match and throws instead of
            // being ignored.
            if (!(valueEventArgs is DeviceConflictValueEventArgs e))
                throw new ArgumentException("Unexpected event args type", nameof(valueEventArgs));

            ResolveConflict(e.Index, e.Action);
        }

        private void ResolveConflict(int index, Action action)
        {
            // A new resolver is made for each request and disposed when the block ends, even if
            // resolving throws.
            using (ConflictResolver resolver = new ConflictResolver(_devicesHost, index))
            {
                // The resolver's `InstanceId` is used as the trace id here and in `ReportResult`,
                // which links each request to its outcome in the log.
                SeverityTraceSource.TraceEvent(TraceEventType.Information, resolver.InstanceId,
                    "Requested \"{0}\" at {1}", DisplayString(action), _devicesHost);

                Status status = resolver.ResolveConflict(action);
                ReportResult(action, status, resolver.InstanceId);
            }
        }

        private void ReportResult(Action action, Status status, int instanceId)
        {
            // Only three outcomes are handled, and any other `Status` value throws
            // `ArgumentOutOfRangeException`.
            switch (status)
            {
                case Status.NoConflict:
                    // No conflict is only traced, because nothing changed and no message goes to
                    // the user.
                    SeverityTraceSource.TraceEvent(TraceEventType.Information, instanceId,
                        @"Requested action ""{0}"" at {1}, but there was no device conflict to resolve", DisplayString(action), _devicesHost);
                    break;
                case Status.ConflictResolved:
                    string resolvedMessage = string.Format("Device conflict at {0} was resolved by action \"{1}\"", _devicesHost, DisplayString(action));
                    // The same text goes to the status message and the trace, so what the user
                    // sees matches the log.
                    SendMessage(new StatusMsgEventArgs(resolvedMessage));
                    
                    SeverityTraceSource.TraceEvent(TraceEventType.Information, instanceId, resolvedMessage);
                    break;
                case Status.ConflictNotResolved:
                    string notResolvedMessage = string.Format("Device conflict at {0} was not resolved by action \"{1}\"", _devicesHost, DisplayString(action));
                    // A failed resolution becomes a warning message and is traced at Warning level
                    // rather than Information.
                    SendMessage(new WarningMsgEventArgs(notResolvedMessage));
                    
                    SeverityTraceSource.TraceEvent(TraceEventType.Warning, instanceId, notResolvedMessage);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public sealed class SupportedDeviceClassificationsAssignerFunction : OutputOnlyAssignerFunction
    {
        public SupportedDeviceClassificationsAssignerFunction(AssignerRegularity regularity, int regular, int index, IHostsDevices devicesHost)
            : 
                base("SupportedDeviceClassifications", regularity, regular, index,
                    DisplayAs.Text,
                    new ClassificationsValueEventArgs(devicesHost.SupportedClassifications.ToArray()))
        {
            devicesHost.SupportedClassificationsChanged += OnSupportedClassificationsChanged;
        }

        private void OnSupportedClassificationsChanged(object sender, DeviceClassificationsEventArgs e)
        {
            // Each change sends a new value built from the classifications in the event, without
            // reading the host again.
            this.SendToDisplays(new ClassificationsValueEventArgs(e.Classifications));
        }
    }
}
