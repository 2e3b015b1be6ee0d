/*
 * Notes that an rx channel rx error message arrived for the parent device and tells subscribers
 * each time. It works like the master status handler. UpdateStatus traces the message description
 * at verbose level, marks status as received and raises StatusChanged for every message, without
 * comparing against earlier ones, since nothing from the message is stored. InvalidateStatus and
 * ValidateStatus only touch the received flag and the attempt counter, so callers must send any
 * query themselves. Dispose does nothing.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceRxChannelRxErrorHandler : IDeviceStatusHandler, IDisposable
    {
        private readonly RoutingDevice m_parentDevice;
        private readonly TraceSource m_traceSource;

        private int m_queryAttempts;
        private bool m_receivedStatus;

        internal DeviceRxChannelRxErrorHandler(RoutingDevice parentDevice, TraceSource traceSource)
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

        /// <summary>
        /// Set true by each message and only set false again by InvalidateStatus.
        /// </summary>
        public bool HasReceivedStatus
        {
            get { return m_receivedStatus; }
            private set { m_receivedStatus = value; }
        }

        #endregion Status Query Stuff


        public event EventHandler StatusChanged;

        internal void UpdateStatus(RxChannelRxErrorMessage status)
        {
            // Both trace lines sit behind one switch check, so the description is computed only
            // when verbose output is wanted.
            if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                       string.Format("DeviceRxChannelRxErrorHandler UpdateStatus for {0}", ParentDevice));
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, status.Description() ?? "");
            }

            HasReceivedStatus = true;
            // The event carries EventArgs.Empty, so a subscriber learns only that a message came,
            // not its content.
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
            HasReceivedStatus = false;
        }

        public void ValidateStatus()
        {
            // Counts attempts only; the received flag is left untouched.
            ++StatusQueryAttempts;
        }

        public void Dispose()
        {
        }
    }
}
