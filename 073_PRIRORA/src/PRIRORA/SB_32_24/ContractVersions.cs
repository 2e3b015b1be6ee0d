/*
 * Holds the device's three contract versions and lists them in ascending order.
 */
using PRIRORA.WelveZo;
using System.Collections.Generic;

namespace PRIRORA.SB_32_24
{
    public static class ContractVersions
    {
        public static readonly Version VersionOnePointZero = new Version(1, 0),
                                       VersionTwoPointZero = new Version(2, 0),
                                       VersionThreePointZero = new Version(3, 0);

        /// <summary>
        /// An iterator: each enumeration yields 1.0, then 2.0, then 3.0, and
        /// DeviceContractsAttribute copies them in that order.
        /// </summary>
        public static IEnumerable<Version> History
        {
            get
            {
                yield return VersionOnePointZero;
                yield return VersionTwoPointZero;
                yield return VersionThreePointZero;
            }
        }
    }
}
