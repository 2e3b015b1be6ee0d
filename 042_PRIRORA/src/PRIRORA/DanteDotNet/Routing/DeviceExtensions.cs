using System;
using System.Linq;

using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    public static class DeviceExtensions
    {
        /// <summary>
        /// Finds a device by name.
        /// </summary>
        /// <param name="deviceName">The name to find</param>
        /// <returns>The device if it indeed exists, null otherwise</returns>
        public static RoutingDevice ResolveNameToDevice(string deviceName)
        {
            return Device.GetAllOpenDevices()
                .FirstOrDefault(device => string.Equals(device.Names.ProvisionalName, deviceName)) as RoutingDevice;
        }
    }
}
