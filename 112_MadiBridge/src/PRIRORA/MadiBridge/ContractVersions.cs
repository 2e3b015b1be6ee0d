namespace PRIRORA.MadiBridge
{
    using System.Collections.Generic;
    using WelveZo;

    /// <summary>
    /// The versions of the MADI Bridge Device Contract (read by the driver's MadiBridgeDeviceContracts).
    /// </summary>
    public static class ContractVersions
    {
        /// <summary>
        /// The Device Contract version is unspecified: the implicit contract of a device that
        /// reports none.
        /// </summary>
        public static readonly Version PreContractsImplicitVersion = Version.None;

        /// <summary>
        /// Version 1.0 of the MADI Bridge Device Contract.
        /// </summary>
        public static readonly Version VersionOnePointZero = new Version(1, 0);

        /// <summary>
        /// Every contract version, oldest first.
        /// </summary>
        public static IEnumerable<Version> History
        {
            get
            {
                yield return PreContractsImplicitVersion;
                yield return VersionOnePointZero;
            }
        }
    }
}
