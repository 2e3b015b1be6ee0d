/*
 * Tracks whether the parent device reports routing as ready, raising a change event only when the
 * flag flips. The retry base drives ResetStatus, which forces the flag to false, and
 * RequestStatusUpdate, which hands the routing-ready query builder to the parent's CheckTreeNode.
 * Replies arrive through UpdateStatus.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class DeviceRoutingReadyHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice m_parentDevice;

        /// <summary>
        /// The field is public, so writing it directly bypasses the setter and fires no event.
        /// </summary>
        public bool m_routingIsReady;

        internal DeviceRoutingReadyHandler(RoutingDevice parentDevice, TraceSource traceSource)
            : base(traceSource)
        {
            m_parentDevice = parentDevice;
        }

        public bool RoutingIsReady
        {
            get { return m_routingIsReady; }
            private set
            {
                // Equal values return early, so repeated true or false replies raise nothing.
                if (value.Equals(m_routingIsReady))
                    return;

                m_routingIsReady = value;
                OnStatusChanged();
            }
        }

        protected override void ResetStatus()
        {
            RoutingIsReady = false;
        }

        protected override void RequestStatusUpdate()
        {
            m_parentDevice.CheckTreeNode(BuildMessage, "RequestStatusUpdate");
        }

        internal void UpdateStatus(RoutingReadyStatus status)
        {
            RoutingIsReady = status.IsReady;
            // Receipt is reported to the base on every reply, even when the flag did not change.
            OnStatusUpdateReceived();
        }

        private TxMessage BuildMessage()
        {
            var txMessage =
                new RoutingReadyQueryMessageFactory().BuildMessage(m_parentDevice.ExitDevice);
            return txMessage;
        }
    }
}
