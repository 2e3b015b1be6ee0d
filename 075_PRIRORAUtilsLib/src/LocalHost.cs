using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// The network interfaces of this machine.
    /// </summary>
    public static class LocalHost
    {
        /// <summary>
        /// Every interface of the machine except loopback ones.
        /// </summary>
        public static IEnumerable<NetworkInterface> GetAllNonLoopbackInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }

        /// <summary>
        /// MAC address, in PhysicalAddress.ToString() form ("001B44113AB7"), of the first non-loopback
        /// interface with a six-byte address that is not all zero; empty when there is none.
        /// </summary>
        public static string GetFirstHardwareMacAddress()
        {
            var address = GetAllNonLoopbackInterfaces()
                .Select(i => i.GetPhysicalAddress())
                .FirstOrDefault(a => a != null && a.GetAddressBytes().Length == 6 && a.GetAddressBytes().Any(b => b != 0));
            return address?.ToString() ?? string.Empty;
        }
    }
}
