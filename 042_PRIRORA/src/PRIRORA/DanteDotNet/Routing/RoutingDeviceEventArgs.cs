/*
 * Event data that hands a RoutingDevice, fixed at construction, to event handlers.
 */
using System;

namespace PRIRORA.DanteDotNet.Routing
{
    public class RoutingDeviceEventArgs : EventArgs
    {
        public RoutingDeviceEventArgs(RoutingDevice routingDevice)
        {
            this.routingDevice = routingDevice;
        }

        public RoutingDevice RoutingDevice => routingDevice;
        private readonly RoutingDevice routingDevice;
    }
}
