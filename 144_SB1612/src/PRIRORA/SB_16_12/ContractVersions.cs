using System.Collections.Generic;
using PRIRORA.WelveZo;

namespace PRIRORA.SB_16_12
{
    /// <summary>
    /// The device contract versions of the SB 16.12; the drivers declare them (DeviceContracts) as the
    /// ConMon contracts they can agree with a box.
    /// </summary>
    public static class ContractVersions
    {
        public static readonly Version VersionOnePointZero = new Version(1, 0);

        public static IEnumerable<Version> History
        {
            get { yield return VersionOnePointZero; }
        }
    }
}
