using System;
using System.Net;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Checks on IPv4 address text: dotted-quad form, and whether an address can be given to a network adapter.
    /// </summary>
    public static class IpAddressUtils
    {
        /// <summary>Four dot-separated decimal numbers 0..255.</summary>
        public static bool ValidIpv4String(string ipStr)
        {
            if (string.IsNullOrEmpty(ipStr))
                return false;
            string[] parts = ipStr.Split('.');
            if (parts.Length != 4)
                return false;
            foreach (string part in parts)
            {
                if (part.Length == 0 || part.Length > 3 || !byte.TryParse(part, out _))
                    return false;
            }
            return true;
        }

        public static bool ValidIpv4OrHostNameString(string text) =>
            ValidIpv4String(text) || Uri.CheckHostName(text) == UriHostNameType.Dns;

        /// <summary>A unicast IPv4 address: not 0.0.0.0 (unset), not 0.x, not multicast/reserved (224 and up).</summary>
        public static bool IsLegalAdapterIpv4Address(this string ipStr)
        {
            if (!ValidIpv4String(ipStr))
                return false;
            byte[] bytes = IPAddress.Parse(ipStr).GetAddressBytes();
            return bytes[0] != 0 && bytes[0] < 224;
        }

        /// <summary>The address in canonical form and valid = true, or null and valid = false.</summary>
        public static string GetValidatedIpString(string ipStr, out bool valid)
        {
            valid = ValidIpv4String(ipStr);
            return valid ? IPAddress.Parse(ipStr).ToString() : null;
        }
    }
}
