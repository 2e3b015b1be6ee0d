/*
 * Records that a topology-change notification arrived for a routing device and notifies
 * subscribers through StatusChanged. The notification carries no data, so DeployView only sets
 * HasReceivedStatus and raises the event. InvalidateStatus clears that flag, and ValidateStatus
 * counts query attempts.
 */
using System;
using System.Diagnostics;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceTopologyChangeHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice _device;
        private readonly TraceSource _traceSource;
        private int _statusQueryAttempts;
        private bool _hasStatus;

        internal DeviceTopologyChangeHandler(RoutingDevice device, TraceSource traceSource)
        {
            _device = device;
            _traceSource = traceSource;
        }

        private RoutingDevice ParentDevice
        {
            get { return _device; }
        }

        private TraceSource TraceSource
        {
            get { return _traceSource; }
        }

        public int StatusQueryAttempts
        {
            get { return _statusQueryAttempts; }
            private set { _statusQueryAttempts = value; }
        }

        public event EventHandler StatusChanged;

        public bool HasReceivedStatus
        {
            get { return _hasStatus; }
            private set { _hasStatus = value; }
        }

        /// <summary>
        /// Updates device status, raises <see cref="StatusChanged"/> event.
        /// </summary>
        internal void DeployView()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                $"DeviceTopologyChangeHandler UpdateStatus for {ParentDevice}");

            // The flag stays true until InvalidateStatus clears it, and every repeated
            // notification raises the event again.
            HasReceivedStatus = true;

            OnStatusChanged();
        }

        protected virtual void OnStatusChanged()
        {
            // With no subscribers, the null-conditional call does nothing.
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public void InvalidateStatus()
        {
            HasReceivedStatus = false;
        }

        public void ValidateStatus()
        {
            // Only increments the counter. This class never resets it, and no query is sent from
            // here.
            ++StatusQueryAttempts;
        }

        public void Dispose()
        {
        }
    }
}
