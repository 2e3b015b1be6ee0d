/*
 * Caches the latest clocking status of one RoutingDevice and sends preferred-master and
 * external-sync change requests to it. It derives from TimeoutRetryDeviceStatusHandler and
 * supplies ResetStatus and RequestStatusUpdate. Both request methods check the cached status
 * first: they return StateUnestablished when nothing has arrived yet, and NoChange when the device
 * already matches the request. Otherwise they pass a factory-built control message through
 * ParentDevice.CheckTreeNode. Ok means only that CheckTreeNode returned true; LatestStatus changes
 * only when UpdateStatus later receives a status.
 */
using System;
using System.Diagnostics;

using DanteFacade.ConMon;


namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceClockingStatusHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice device;

        internal DeviceClockingStatusHandler(RoutingDevice device, TraceSource traceSource)
            : base(traceSource)
        {
            this.device = device;
        }
        
        private RoutingDevice ParentDevice => device;

        public ClockingStatus LatestStatus
        {
            get => latestStatus;
            private set
            {
                // A reference match, including both values being null, leaves the status as is and
                // raises no event.
                if (value == latestStatus)
                {
                    return;
                }

                // An equal but distinct status also raises no event. Setting null over a non-null
                // status passes both checks, so the value is stored and StatusChanged fires.
                if (value != null && value.Equals(latestStatus))
                {
                    return;
                }

                latestStatus = value;
                OnStatusChanged();
            }
        }
        private ClockingStatus latestStatus;

        public ClockStatusChangeRequestResult RequestClockingControlSetPreferredMaster(bool preferredMaster)
        {
            var latest = LatestStatus;
            if (latest == null)
            {
                return ClockStatusChangeRequestResult.StateUnestablished;
            }
            // PreferredMasterToBool throws ArgumentException for any value other than 0 or 1, and
            // that exception propagates out of this method.
            if (PreferredMasterToBool(latest.PreferredMaster) == preferredMaster)
            {
                return ClockStatusChangeRequestResult.NoChange;
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, "Sending request to set clocking status preferred master of {0} to {1}.", ParentDevice, preferredMaster);
            return
                ParentDevice.CheckTreeNode(
                    () =>
                    new ClockingStatusControlMessageFactory().BuildPreferredMasterControlMessage(
                        ParentDevice.ExitDevice, preferredMaster), "RequestClockingControlSetPreferredMaster")
                    ? ClockStatusChangeRequestResult.Ok
                    : ClockStatusChangeRequestResult.CommsFailed;
        }

        public ClockStatusChangeRequestResult RequestClockingControlSetSyncExternal(bool syncExternal)
        {
            var latest = LatestStatus;
            if (latest == null)
            {
                return ClockStatusChangeRequestResult.StateUnestablished;
            }
            // Any non-zero clock source counts as external: 0 gives false, while 2 gives true.
            if (IsExternalClockSource(latest.ClockSource) == syncExternal)
            {
                return ClockStatusChangeRequestResult.NoChange;
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, "Sending request to set ext sync of {0} to {1}.", ParentDevice, syncExternal);
            return
                ParentDevice.CheckTreeNode(
                    () =>
                    new ClockingStatusControlMessageFactory().BuildSyncExternalControlMessage(ParentDevice.ExitDevice,
                                                                                              syncExternal),
                    "RequestClockingControlSetSyncExternal")
                    ? ClockStatusChangeRequestResult.Ok
                    : ClockStatusChangeRequestResult.CommsFailed;
        }

        /// <summary>
        /// Updates the clocking status of this device
        /// </summary>
        internal void UpdateStatus(ClockingStatus status)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "DeviceSampleRateHandler.UpdateStatus {0} {1}.", ParentDevice.DebugName, status);
            
            // The previous status is captured before the assignment so the preferred-master
            // comparison below can use it.
            ClockingStatus previous = LatestStatus;
            
            LatestStatus = status;

            OnStatusUpdateReceived();

            // Runs only when an earlier status existed, for example when PreferredMaster goes from
            // 0 to 1; ReplaceOutline then receives the old status.
            if( previous != null &&
                previous.PreferredMaster != status.PreferredMaster)
            {
                ParentDevice.ReplaceOutline(previous);
            }
        }

        protected override void ResetStatus()
        {
            LatestStatus = null;
        }

        protected override void RequestStatusUpdate()
        {
            // The CheckTreeNode result is ignored here.
            ParentDevice.CheckTreeNode(() => new ClockingStatusControlMessageFactory().BuildQueryMessage(ParentDevice.ExitDevice), "RequestStatusUpdate");
        }

        private static bool PreferredMasterToBool(uint preferredMaster)
        {
            if (preferredMaster == 0)
            {
                return false;
            }
            if (preferredMaster == 1)
            {
                return true;
            }
            throw new ArgumentException("PreferredMaster can only be 1 or 0", "preferredMaster");
        }

        private static bool IsExternalClockSource(ushort clockSource)
        {
            return clockSource != 0;
        }
    }
}
