/*
 * Exposes a RoutingDevice and an event raised when it changes.
 */
using System;
using PRIRORA.DanteDotNet.Routing;

namespace PRIRORA.DraneNo.IODevice.Routing
{
    public interface IHasRoutingDevice
    {
        RoutingDevice RoutingDevice { get; }
        event EventHandler RoutingDeviceChanged;
    }
}
