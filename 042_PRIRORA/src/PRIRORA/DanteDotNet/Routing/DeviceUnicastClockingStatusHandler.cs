/*
 * Records that a unicast clocking status message arrived for a routing device and raises
 * StatusChanged. The status payload is not stored; it is only written to the trace at Verbose
 * level. HasReceivedStatus is the only state DeployView changes besides raising the event.
 * InvalidateStatus clears that flag, and ValidateStatus counts query attempts.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceUnicastClockingStatusHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice _device;
        private readonly TraceSource _traceSource;
        private int _statusQueryAttempts;
        private bool _hasStatus;

        internal DeviceUnicastClockingStatusHandler(RoutingDevice device, TraceSource traceSource)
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
        internal void DeployView(UnicastClockingStatus unicastClockingStatus)
        {
            // Checking the switch first avoids building the interpolated string and calling
            // Description when Verbose tracing is off.
            if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                TraceSource.TraceEvent(
                    TraceEventType.Verbose, 
                    0, 
                    $"DeviceUnicastClockingStatusHandler UpdateStatus for {ParentDevice}");

                TraceSource.TraceEvent(
                    TraceEventType.Verbose, 
                    0, 
                    unicastClockingStatus.Description() ?? string.Empty);
            }

            // Set before the event is raised, so subscribers already see HasReceivedStatus as
            // true.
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

        public void ValidateStatus()
        {
            // Only increments the counter; this class never resets it.
            ++StatusQueryAttempts;
        }

        public void Dispose()
        {
        }
    }
}
