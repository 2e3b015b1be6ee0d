/*
 * Lookups over Device.GetAllValidDevices by name or by device id, each returning the first match
 * or null when nothing matches.
 */
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Browsing
{
    public static class DeviceExtensions
    {
        /// <summary>
        /// Returns null instead of throwing when the device or its instance id is null.
        /// </summary>
        public static DeviceId SafelyGetDeviceId(this Device device) => device?.DanteInstanceId?.DanteDeviceId;

        public static Device GetDevice(this string deviceName)
        {
            PriroraAssert.Assert(deviceName != null);
            // String.Equals here is an exact, case-sensitive comparison.
            return Device.GetAllValidDevices().FirstOrDefault(d => deviceName.Equals(d.Name));
        }

        public static Device GetDevice(DeviceId deviceId)
        {
            PriroraAssert.Assert(deviceId != null);
            return Device.GetAllValidDevices().FirstOrDefault(d => deviceId.Equals(d.SafelyGetDeviceId()));
        }

        public static string ResolveIdToName(DeviceId deviceId)
        {
            PriroraAssert.Assert(deviceId != null);
            // Null both when no device has the id and when the matching device has no name.
            return GetDevice(deviceId)?.Name;
        }
    }
}
