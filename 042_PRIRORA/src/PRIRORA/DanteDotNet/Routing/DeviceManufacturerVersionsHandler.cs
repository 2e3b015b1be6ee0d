/*
 * Keeps the latest manufacturer-versions status reported for the parent device and raises a change
 * event only when that status really differs. The retry base class calls ResetStatus and
 * RequestStatusUpdate. RequestStatusUpdate passes BuildMessage to the parent's CheckTreeNode, and
 * the query is built from the parent's ExitDevice. Replies arrive through UpdateStatus, which
 * stores the status and then reports receipt to the base.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class DeviceManufacturerVersionsHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice m_parentDevice;

        private DeviceManufacturerVersionsStatus m_latestStatus;

        internal DeviceManufacturerVersionsHandler(RoutingDevice parentDevice, TraceSource traceSource)
            : base(traceSource)
        {
            m_parentDevice = parentDevice;
        }

        public DeviceManufacturerVersionsStatus LatestStatus
        {
            get { return m_latestStatus; }
            private set
            {
                // Same instance, including both being null, means nothing changed, so no event is
                // raised.
                if (ReferenceEquals(value, m_latestStatus))
                    return;
                // A value-equal status is also skipped. A null arriving after a non-null status
                // falls through, clears the field and fires the event.
                if (value != null && value.Equals(m_latestStatus))
                    return;

                m_latestStatus = value;
                OnStatusChanged();
            }
        }

        protected override void ResetStatus()
        {
            LatestStatus = null;
        }

        protected override void RequestStatusUpdate()
        {
            m_parentDevice.CheckTreeNode(BuildMessage, "RequestStatusUpdate");
        }

        internal void UpdateStatus(DeviceManufacturerVersionsStatus status)
        {
            LatestStatus = status;
            // Receipt is reported after any change event, even when the status was a duplicate and
            // nothing changed.
            OnStatusUpdateReceived();
        }

        private TxMessage BuildMessage()
        {
            var txMessage =
                new ManufacturerVersionsQueryMessageFactory().BuildMessage(m_parentDevice.ExitDevice);
            return txMessage;
        }
    }
}
