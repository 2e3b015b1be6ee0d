/*
 * Tracks a routing device's sample-rate status and sends sample-rate change requests to it. Status
 * arrives through DeployView, which stores it in LatestStatus and signals the base handler that an
 * update was received. If the rate has changed, DeployView also calls SearchClient on the device
 * with the old rate. RequestSetSampleRate checks a requested rate against the latest status before
 * it builds and sends a control message. RequestStatusUpdate and ResetStatus are the base class
 * hooks for querying and clearing that status.
 */
namespace PRIRORA.DanteDotNet.Routing
{
    using DanteFacade.ConMon;
    using System;
    using System.Diagnostics;
    using System.Linq;

    public sealed class DeviceSampleRateHandler : TimeoutRetryDeviceStatusHandler
    {
        //--------------------------------------------------------------------------------
        #region Public - construction

        internal DeviceSampleRateHandler(RoutingDevice routingDevice, TraceSource traceSource) : base(traceSource)
        {
            _routingDevice = routingDevice;
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region Public - properties

        public DeviceSampleRateStatus LatestStatus
        {
            get
            {
                return this._lastSampleRateStatus;
            }
            private set
            {
                // Notifies only on a real change. The reference test skips assigning the same
                // object, and the Equals test skips an equal copy, so an equal status causes no
                // OnStatusChanged call. Setting null over a non-null status does notify.
                if (value != _lastSampleRateStatus)
                {
                    if ((value == null) || (value.Equals(_lastSampleRateStatus) == false))
                    {
                        _lastSampleRateStatus = value; 
                        OnStatusChanged();
                    }
                }
            }
        }
        #endregion
        #region Public - operations

        /// <summary>
        /// Instructs the device to change its sample rate. This may take several seconds to come into effect.
        /// </summary>
        /// <returns>An indication of the result of sending the request.</returns>
        public SampleRateChangeRequestResult RequestSetSampleRate(uint sampleRate)
        {
            // The checks run in a fixed order, so the first one that fails decides the result.
            // With AvailableRates {44100, 48000} and CurrentRate 48000, asking for 96000 gives
            // RateUnsupported even on a fixed-mode device. Asking for 48000 gives NoChange, not
            // RateIsFixed.
            DeviceSampleRateStatus check = this.LatestStatus;
            if (check == null)
            {
                return SampleRateChangeRequestResult.StateUnestablished;
            }
            if (check.AvailableRates.Contains(sampleRate) == false)
            {
                return SampleRateChangeRequestResult.RateUnsupported;
            }
            if (check.CurrentRate == sampleRate)
            {
                return SampleRateChangeRequestResult.NoChange;
            }
            if (check.Mode == DeviceSampleRateMode.Fixed)
            {
                return SampleRateChangeRequestResult.RateIsFixed;
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, "Sending request to set sample rate of {0} to {1}.", this._routingDevice, sampleRate);
            // Ok only means CheckTreeNode returned true for the message. The new rate is seen
            // later, when a status with that CurrentRate reaches DeployView.
            if (this._routingDevice.CheckTreeNode(() => new SampleRateControlMessageFactory().BuildControlMessage(this._routingDevice.ExitDevice, sampleRate), "RequestSetSampleRate") == false)
            {
                return SampleRateChangeRequestResult.CommsFailed;
            }

            return SampleRateChangeRequestResult.Ok;
        }

        #endregion
        #region Private - inherited operations

        protected override void ResetStatus()
        {
            // Going through the property calls OnStatusChanged when a status was held.
            // RequestSetSampleRate then answers StateUnestablished until a new status arrives.
            this.LatestStatus = null;
        }

        /// <summary>
        /// Starting point for the process.
        /// </summary>
        protected override void RequestStatusUpdate()
        {
            // The query builder is passed as a delegate rather than as a built message, and the
            // bool that CheckTreeNode returns is ignored here.
            this._routingDevice.CheckTreeNode(this.BuildStatusQueryMessage, "RequestStatusUpdate");
        }

        internal void DeployView(DeviceSampleRateStatus status)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "DeviceSampleRateHandler.UpdateStatus {0} {1}.", 
                this._routingDevice.DebugName, status);

            // The old status is captured before the setter replaces it, because the rate
            // comparison below needs it. The first status ever received has no old value, so it
            // never triggers SearchClient.
            DeviceSampleRateStatus oldStatus = this.LatestStatus;
            this.LatestStatus = status;
            this.OnStatusUpdateReceived();

            if (oldStatus != null && oldStatus.CurrentRate != status.CurrentRate)
            {
                this._routingDevice.SearchClient(oldStatus.CurrentRate);
            }
        }

        #endregion
        #region Private - operations

        private TxMessage BuildStatusQueryMessage()
        {
            return new SampleRateControlMessageFactory().BuildQueryMessage(this._routingDevice.ExitDevice);
        }

        #endregion

        //-------------------------------------------------------------------------------
        #region Private - data members

        private readonly RoutingDevice _routingDevice;
        /// <summary>
        /// Stays null until the first DeployView and again after ResetStatus.
        /// </summary>
        private DeviceSampleRateStatus _lastSampleRateStatus;

        #endregion
    }
}
