using System;
using System.Management;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Reads the properties of Win32_NetworkAdapter and Win32_NetworkAdapterConfiguration objects.
    /// A missing property reads as null, false or 0.
    /// </summary>
    public static class AdapterWmiUtils
    {
        /// <summary>
        /// The adapter's MAC address is its unique identifier; empty when it has none.
        /// </summary>
        public static string GetAdapterUniqueIdentifier(ManagementBaseObject mob)
        {
            return GetMacAddress(mob) ?? string.Empty;
        }

        public static string GetNetConnectionIDName(ManagementBaseObject mob)
        {
            return GetProperty(mob, "NetConnectionID") as string;
        }

        /// <summary>
        /// Win32_NetworkAdapter calls it GUID, Win32_NetworkAdapterConfiguration SettingID.
        /// </summary>
        public static string GetGuidStr(ManagementBaseObject mob)
        {
            return (GetProperty(mob, "GUID") ?? GetProperty(mob, "SettingID")) as string;
        }

        public static bool GetIPEnabled(ManagementBaseObject mob)
        {
            return GetProperty(mob, "IPEnabled") is bool enabled && enabled;
        }

        public static uint GetIPConnectionMetric(ManagementBaseObject mob)
        {
            var metric = GetProperty(mob, "IPConnectionMetric");
            return metric == null ? uint.MaxValue : Convert.ToUInt32(metric);
        }

        public static string GetMacAddress(ManagementBaseObject mob)
        {
            return NormaliseMacAddress(GetProperty(mob, "MACAddress") as string);
        }

        /// <summary>
        /// "00:1B:44:11:3a:b7" gives "001B44113AB7", the form of PhysicalAddress.ToString(); blank gives null.
        /// </summary>
        public static string NormaliseMacAddress(string macAddress)
        {
            if (string.IsNullOrWhiteSpace(macAddress))
            {
                return null;
            }
            return macAddress.Replace(":", string.Empty).Replace("-", string.Empty).Trim().ToUpperInvariant();
        }

        private static object GetProperty(ManagementBaseObject mob, string name)
        {
            try
            {
                return mob?[name];
            }
            catch (ManagementException)
            {
                return null;
            }
        }
    }
}
