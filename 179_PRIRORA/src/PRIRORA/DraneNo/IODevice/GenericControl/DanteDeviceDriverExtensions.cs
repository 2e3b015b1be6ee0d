using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    /// <summary>
    /// Extension method class for the DanteDeviceDriver class.
    /// </summary>
    public static class DanteDeviceDriverExtensions
    {
        /// <summary>
        /// Gets a list of the IP Addresses of the device.
        /// </summary>
        /// <returns>
        /// A list of the IP Addresses of the device as strings.
        /// </returns>
        /// <param name="danteDeviceDriver">
        /// The dante device from which to retrieve the IP Address.
        /// </param>
        public static List<string> GetIpAddressStrings(this DanteDeviceDriver danteDeviceDriver)
        {
            // A null driver is an error for callers; the assertion states the precondition.
            PriroraAssert.Assert(danteDeviceDriver != null, "danteDeviceDriver != null");

            // Offline devices give one empty string per connection, keeping the list length equal
            // to the connection count.
            Func<DeviceConnection, string> retVal =
                danteDeviceDriver.IsOnline ?
                GetIpAddressString :
                (Func<DeviceConnection, string>)(device => string.Empty); // For some reason the compile can't seem to infer the type of the ternary secondary operator.

            // Null results, used for connections with no physical address, are dropped; empty
            // strings are kept as placeholders.
            return danteDeviceDriver.NetworkConnections.Select(networkConnection => networkConnection.Value).Select(retVal).WhereNotNull().ToList();
        }

        private static string GetIpAddressString(DeviceConnection connection)
        {
            if (connection == null)
            {
                // A missing connection keeps its place in the list as an empty string.
                return string.Empty;
            }
            NetworkInterfaceStatus networkInterfaceStatus = connection.RemoteInterfaceStatus;

            // Dante devices reply as online even if there is no physical connection,
            // so a missing physical address gives null and the entry is left out.
            if (networkInterfaceStatus.MacAddress.Equals(PhysicalAddress.None))
            {
                return null;
            }

            // An interface that is down keeps its slot as an empty string instead of showing an
            // address.
            if (!networkInterfaceStatus.IsUp)
            {
                return string.Empty;
            }
            return networkInterfaceStatus.IpAddress.ToString();
        }

        /// <summary>
        /// Gets a list of the Mac Addresses of the device.
        /// </summary>
        /// <returns>
        /// A list of the Mac Addresses of the device as strings.
        /// </returns>
        /// <param name="danteDeviceDriver">
        /// The dante device from which to retrieve the Mac Address.
        /// </param>
        public static List<string> GetMacAddressStrings(this DanteDeviceDriver danteDeviceDriver)
        {
            // The caller must pass a non-null driver.
            PriroraAssert.Assert(danteDeviceDriver != null, "danteDeviceDriver != null");

            // Unlike the IP list, no entries are dropped, so there is one string per connection
            // including empty placeholders.
            return danteDeviceDriver.NetworkConnections.Select(networkConnection => networkConnection.Value).Select(GetMacAddressString).ToList();
        }

        private static string GetMacAddressString(DeviceConnection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }
            NetworkInterfaceStatus networkInterfaceStatus =connection.RemoteInterfaceStatus;

            // An interface that is down gives an empty string for its MAC address.
            if (!networkInterfaceStatus.IsUp)
            {
                return string.Empty;
            }
            return networkInterfaceStatus.MacAddress.ToString();
        }
    }
}
