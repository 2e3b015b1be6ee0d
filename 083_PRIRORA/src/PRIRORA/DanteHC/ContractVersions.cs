namespace PRIRORA.DanteHC
{
    using System.Collections.Generic;
    using WelveZo;

    /// <summary>
    /// The versions of HC
    /// </summary>
    public static class ContractVersions
    {
        /// <summary>
        /// Indicates that the Device Contract version is unspecified.  This is typically the case for
        /// any Device that relies on the implicit Contract that was released as part of DNS version 2.1.x.  The
        /// implicit Contract defined at that time was superseded by version 1.0 of the HC Device Contract.
        /// </summary>
        public static readonly Version PreContractsImplicitVersion = Version.None;

        /// <summary>
        /// Version 1.0 of the HC Device Contract.
        /// </summary>
        public static readonly Version VersionOnePointZero = new Version(1, 0);

        /// <summary>
        /// Version 2.0 of the HC Device Contract.
        /// </summary>
        public static readonly Version VersionTwoPointZero = new Version(2, 0);

        /// <summary>
        /// Yields every contract version, oldest first, starting with the implicit pre-contract
        /// version.
        /// </summary>
        public static IEnumerable<Version> History
        {
            get
            {
                // The implicit version comes first so that features added before any numbered
                // contract still have a place in the sequence.
                yield return PreContractsImplicitVersion;
                yield return VersionOnePointZero;
                // A new contract version must be appended here, or the contracts attribute built
                // from this list will not include it.
                yield return VersionTwoPointZero;
            }
        }
    }
}
