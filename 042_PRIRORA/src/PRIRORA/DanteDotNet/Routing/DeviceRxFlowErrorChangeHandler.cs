/*
 * Signals that an rx flow error change occurred on the parent device. UpdateStatus takes no data,
 * traces the call, sets HasReceivedStatus and raises StatusChanged on every call. InvalidateStatus
 * clears the received flag and ValidateStatus increments the attempt count; no query is sent by
 * either. Dispose has nothing to release.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceRxFlowErrorChangeHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice m_parentDevice;
        private readonly TraceSource m_traceSource;

        private int m_queryAttempts;
        private bool m_receivedStatus;

        internal DeviceRxFlowErrorChangeHandler(RoutingDevice parentDevice, TraceSource traceSource)
        {
            m_parentDevice = parentDevice;
            m_traceSource = traceSource;
        }

        private RoutingDevice ParentDevice
        {
            get { return m_parentDevice; }
        }

        private TraceSource TraceSource
        {
            get { return m_traceSource; }
        }

        #region Status Query Stuff

        public int StatusQueryAttempts
        {
            get { return m_queryAttempts; }
            private set { m_queryAttempts = value; }
        }

        public bool HasReceivedStatus
        {
            get { return m_receivedStatus; }
            private set { m_receivedStatus = value; }
        }

        #endregion Status Query Stuff


        public event EventHandler StatusChanged;

        internal void UpdateStatus()
        {
            // The call is not wrapped in a ShouldTrace check, so the string is formatted on every
            // update. TraceEvent itself still drops it when verbose tracing is off.
            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                    string.Format("DeviceRxFlowErrorChangeHandler UpdateStatus for {0}", ParentDevice));

            // The flag is set before the event so that handlers reading HasReceivedStatus see
            // true.
            HasReceivedStatus = true;
            OnStatusChanged();
        }

        protected virtual void OnStatusChanged()
        {
            var handler = StatusChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void InvalidateStatus()
        {
            // Only the flag is cleared; StatusQueryAttempts keeps its count.
            HasReceivedStatus = false;
        }

        public void ValidateStatus()
        {
            ++StatusQueryAttempts;
        }

        public void Dispose()
        {
        }
    }
}
