/*
 * Event data carrying a routing device's previous and new DeviceState, both fixed at construction
 * and exposed read-only to handlers.
 */
using DanteFacade.Routing;
using System;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class RoutingDeviceStateChangeEventArgs : EventArgs
    {
        public RoutingDeviceStateChangeEventArgs(DeviceState oldState, DeviceState newState)
        {
            this.oldState = oldState;
            this.newState = newState;
        }

        public DeviceState OldState => oldState;
        public DeviceState NewState => newState;

        private readonly DeviceState oldState;
        private readonly DeviceState newState;
    }
}
