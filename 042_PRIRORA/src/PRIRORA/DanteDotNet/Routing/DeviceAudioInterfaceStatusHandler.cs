/*
 * Records whether an audio interface status has arrived for one RoutingDevice since the last
 * invalidation, and counts how often a status query was requested. UpdateStatus sets the received
 * flag and raises StatusChanged, InvalidateStatus clears the flag, and ValidateStatus only
 * increments the counter. The event carries no payload, so subscribers must fetch any status
 * details themselves.
 */
using System;
using System.Diagnostics;

using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Handles notifications and query attempts of audio interface status
    /// </summary>
    public class DeviceAudioInterfaceStatusHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice device;
        private readonly TraceSource traceSource;

        internal DeviceAudioInterfaceStatusHandler(RoutingDevice device, TraceSource traceSource)
        {
            this.device = device;
            this.traceSource = traceSource;
        }
        
        private RoutingDevice ParentDevice => device;
        private TraceSource TraceSource => traceSource;

        /// <summary>
        /// Tracks the number of times that a status query has been requested
        /// </summary>
        public int StatusQueryAttempts
        {
            // Only ever incremented here, by ValidateStatus; nothing in this class resets it.
            get => statusQueryAttempts;
            private set => statusQueryAttempts = value;
        }
        private int statusQueryAttempts;

        public bool HasReceivedStatus
        {
            get => hasReceivedStatus;
            private set => hasReceivedStatus = value;
        }
        private bool hasReceivedStatus;

        public event EventHandler StatusChanged;

        /// <summary>
        /// Updates the status of this handler
        /// </summary>
        internal void UpdateStatus(AudioInterfaceStatus status)
        {
            // The ShouldTrace check skips building the interpolated message and calling
            // Description when Verbose tracing is off; the null-coalescing guards against a null
            // description.
            if( TraceSource.Switch.ShouldTrace( System.Diagnostics.TraceEventType.Verbose))
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"DeviceAudioInterfaceStatusHandler UpdateStatus for {ParentDevice}");
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, status.Description() ?? "");
            }

            // StatusChanged is raised on every update, even when the new status matches the
            // previous one.
            HasReceivedStatus = true;
            OnStatusChanged();
        }

        protected virtual void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public void InvalidateStatus()
        {
            // Clears only the flag; the query counter is left unchanged.
            HasReceivedStatus = false;
        }

        /// <summary>
        /// Latch a request for status updates.
        /// </summary>
        public void ValidateStatus()
        {
            StatusQueryAttempts++;
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
