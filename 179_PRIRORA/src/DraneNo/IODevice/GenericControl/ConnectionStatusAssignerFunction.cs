/*
 * Tracks the routing device of the current device driver, and allows output only while that device
 * has a latest manufacturer-versions status. When the driver changes, the routing-device-changed
 * handler moves to the new driver's host and the status handler is re-bound to its current routing
 * device. Either event then calls Refresh so the result is recomputed.
 */
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;
using System;

namespace DraneNo.IODevice.GenericControl
{
    /// <summary>
    ///     A <see cref="DeviceStatusAssignerFunction" /> statuses ok-ness based on the device's connectedness.
    /// </summary>
    abstract class ConnectionStatusAssignerFunction : DeviceStatusAssignerFunction
    {
        RoutingDevice routingDevice;

        protected ConnectionStatusAssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs valueArgs = null) : base(functionId, displayAs, valueArgs) { }

        /// <summary>
        /// This is false when there is no routing device or no latest status, because the helper
        /// then returns default(bool).
        /// </summary>
        protected override bool CanGenerateOutput =>
            base.CanGenerateOutput &&
            GetManufacturerVersionsStatus(status => status != null); // is connected

        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            UpdateRoutingDeviceHostSubscription(oldDeviceDriver);

            // The field is re-bound before the base handling runs, so it already matches the new
            // driver at that point.
            UpdateRoutingDevice();

            base.HandleDeviceChanged(oldDeviceDriver);
        }

        void UpdateRoutingDeviceHostSubscription(DanteDeviceDriver oldDeviceDriver)
        {
            if (oldDeviceDriver != null)
                oldDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged -= OnRoutingDeviceChanged;

            if (DanteDeviceDriver != null)
                DanteDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged += OnRoutingDeviceChanged;
        }

        void UpdateRoutingDevice()
        {
            // Unsubscribing first means a replaced routing device no longer triggers Refresh.
            if (routingDevice != null)
                routingDevice.ManufacturerVersionsHandler.StatusChanged -= OnManufacturerVersionsStatusChanged;

            routingDevice = DanteDeviceDriver?.DanteRoutingDeviceHost.RoutingDevice;

            if (routingDevice != null)
                routingDevice.ManufacturerVersionsHandler.StatusChanged += OnManufacturerVersionsStatusChanged;
        }

        /// <summary>
        /// Returns default(TResult), such as false for bool, when there is no device or no status,
        /// so the selector never receives null.
        /// </summary>
        protected TResult GetManufacturerVersionsStatus<TResult>(Func<DeviceManufacturerVersionsStatus, TResult> selector)
        {
            if (routingDevice == null)
                return default(TResult);

            var status = routingDevice.ManufacturerVersionsHandler.LatestStatus;

            if (status == null)
                return default(TResult);

            return selector(status);
        }

        void OnRoutingDeviceChanged(object sender, EventArgs e)
        {
            // The device is re-bound before Refresh so that the recomputed status reads the new
            // device rather than the old one.
            UpdateRoutingDevice();
            Refresh();
        }

        void OnManufacturerVersionsStatusChanged(object sender, EventArgs e)
        {
            Refresh();
        }
    }
}
