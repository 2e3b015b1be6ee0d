/*
 * Tracks whether interface statistics have arrived for one RoutingDevice since the last
 * invalidation, alongside a count of requested status queries. A received statistics update sets
 * HasReceivedStatus and raises a payload-free StatusChanged. InvalidateStatus resets the flag, and
 * ValidateStatus just bumps the counter. Listeners must read the statistics from elsewhere.
 */
using System;
using System.Diagnostics;

using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Handles notifications and query attempts of interface stats
    /// </summary>
    public class DeviceInterfaceStatsHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice device;
        private readonly TraceSource traceSource;

        internal DeviceInterfaceStatsHandler(RoutingDevice device, TraceSource traceSource)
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
            // Increases by one per ValidateStatus call and is never reset within this class.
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
        internal void UpdateStatus(IfStatsStatus status)
        {
            // Guarding on the Verbose switch level avoids formatting both trace messages when they
            // would be dropped; a null description is traced as an empty string.
            if( TraceSource.Switch.ShouldTrace( System.Diagnostics.TraceEventType.Verbose))
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"DeviceInterfaceStatsHandler UpdateStatus for {ParentDevice}");
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, status.Description() ?? "");
            }

            // The flag stays true until InvalidateStatus is called, and the event fires even when
            // the statistics are unchanged.
            HasReceivedStatus = true;
            OnStatusChanged();
        }

        protected virtual void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public void InvalidateStatus()
        {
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
        /// Empty, because the handler holds nothing that needs disposing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
