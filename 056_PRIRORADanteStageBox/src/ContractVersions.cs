using System.Collections.Generic;
using PRIRORA.WelveZo;

namespace PRIRORA.DanteStageBox
{
    /// <summary>
    /// The versions of the stage box Device Contract that its feature attributes name.
    /// </summary>
    public static class ContractVersions
    {
        /// <summary>
        /// The implicit contract of stage boxes released before the numbered contracts; the original
        /// features belong to it.
        /// </summary>
        public static readonly Version PreContractsImplicitVersion = Version.None;

        public static readonly Version VersionOnePointZero = new Version(1, 0);

        public static readonly Version VersionOnePointOne = new Version(1, 1);

        public static readonly Version VersionTwoPointZero = new Version(2, 0);

        /// <summary>
        /// Every contract version, oldest first (the stage box driver's StageBoxDeviceContracts
        /// attribute declares them all).
        /// </summary>
        public static IEnumerable<Version> History
        {
            get
            {
                yield return PreContractsImplicitVersion;
                yield return VersionOnePointZero;
                yield return VersionOnePointOne;
                yield return VersionTwoPointZero;
            }
        }
    }
}
