/*
 * Records that a master status message arrived for the parent device and notifies subscribers each
 * time one does. It keeps no status value. UpdateStatus traces the message's description, sets
 * HasReceivedStatus and raises StatusChanged on every call, identical repeats included.
 * InvalidateStatus only clears the received flag and ValidateStatus only bumps an attempt counter,
 * so neither sends a query. Dispose holds nothing to release.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceMasterStatusHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice m_parentDevice;
        private readonly TraceSource m_traceSource;

        private int m_queryAttempts;
        private bool m_receivedStatus;

        internal DeviceMasterStatusHandler(RoutingDevice parentDevice, TraceSource traceSource)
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

        internal void UpdateStatus(MasterStatus status)
        {
            // The check skips building the format string and calling Description when verbose
            // tracing is off.
            if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       string.Format("DeviceMasterStatusHandler UpdateStatus for {0}", ParentDevice));
                // The null-coalesce makes a null description trace as an empty line rather than
                // passing null.
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, status.Description() ?? "");
            }

            HasReceivedStatus = true;
            OnStatusChanged();
        }

        protected virtual void OnStatusChanged()
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null dereference.
            var handler = StatusChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void InvalidateStatus()
        {
            HasReceivedStatus = false;
        }

        public void ValidateStatus()
        {
            // The count only ever grows here; no shown member resets it.
            ++StatusQueryAttempts;
        }

        public void Dispose()
        {
        }
    }
}
