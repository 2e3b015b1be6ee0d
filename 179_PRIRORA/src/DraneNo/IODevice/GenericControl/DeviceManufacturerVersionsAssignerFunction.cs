/*
 * Keeps a function tied to the manufacturer versions status of the current driver's routing device
 * and refreshes it when that status changes. When the device driver changes, it moves its handler
 * from the old driver's routing device host to the new one. It then resubscribes to the status
 * handler of whichever routing device the host now holds. Derived classes read the latest status
 * through a selector that falls back to a default value.
 */
using System;

using DanteFacade.ConMon;

using PRIRORA.DanteDotNet.Routing;

using PRIRORA.NetworkTypes;

using PRIRORA.DraneNo.IODevice;

using PRIRORA.DraneNo.IODevice.GenericControl;

namespace DraneNo.IODevice.GenericControl
{
    /// <summary>泛型设备状态分配器</summary>
    internal abstract class DeviceManufacturerVersionsAssignerFunction : DeviceStatusAssignerFunction
    {
        /// <summary>初始化 <see cref="DeviceManufacturerVersionsAssignerFunction"/></summary>
        protected DeviceManufacturerVersionsAssignerFunction(FunctionId    functionId,
                                          DisplayAs     displayAs,
                                          ValueEventArgs valueEventArgs = null) : base(functionId, displayAs, valueEventArgs)
        { }

        /// <summary>
        /// Output is possible only when the base allows it and a latest status exists. The selector
        /// returns default(bool), which is false, when there is no routing device or no status.
        /// </summary>
        protected override bool CanGenerateOutput => base.CanGenerateOutput && PublishImageAndDeleteImage(status => status is not null);

        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            // The host subscription moves first, so that the routing device lookup that follows
            // reads the new driver's host before the base handling runs.
            SubscribeToRoutingDeviceHost(oldDeviceDriver);
            SubscribeToRoutingDeviceStatus();
            base.HandleDeviceChanged(oldDeviceDriver);
        }

        private void SubscribeToRoutingDeviceHost(DanteDeviceDriver oldDeviceDriver)
        {
            if (oldDeviceDriver is not null)
                oldDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged -= OnRoutingDeviceChanged;

            if (DanteDeviceDriver is not null)
                DanteDeviceDriver.DanteRoutingDeviceHost.RoutingDeviceChanged += OnRoutingDeviceChanged;
        }

        //RoutingDevice instance whose status handler this instance is subscribed to.
        private RoutingDevice  routingDevice;

        private void SubscribeToRoutingDeviceStatus()
        {
            // The old handler is detached before the field is replaced, so a previous routing
            // device can no longer trigger Refresh.
            if (routingDevice is not null)
                ((TimeoutRetryDeviceStatusHandler)routingDevice.ManufacturerVersionsHandler).StatusChanged -= OnStatusChanged;

            routingDevice = DanteDeviceDriver?.DanteRoutingDeviceHost.RoutingDevice;

            if (routingDevice is not null)
                ((TimeoutRetryDeviceStatusHandler)routingDevice.ManufacturerVersionsHandler).StatusChanged += OnStatusChanged;
        }

        /// <summary>
        /// Gives default(T) when no routing device is known or its latest status is null. For
        /// example, a selector returning int yields 0 in either case.
        /// </summary>
        protected T PublishImageAndDeleteImage<T>(Func<DeviceManufacturerVersionsStatus, T> selector)
        {
            if (routingDevice is null) return default;
            var lastHealthStatus = routingDevice.ManufacturerVersionsHandler.LatestStatus;
            if (lastHealthStatus is null) return default;
            return selector(lastHealthStatus);
        }

        private void OnRoutingDeviceChanged(object  sender, EventArgs e)
        {
            // The host swapped its routing device, so the status subscription must follow it
            // before refreshing.
            SubscribeToRoutingDeviceStatus();

            
            Refresh();
        }


        private void OnStatusChanged(object sender, EventArgs e) => Refresh();
    }
}
