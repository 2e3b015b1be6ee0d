/*
 * Builds the primary and secondary MADI port drivers for one Blacklight port from its per-port
 * network domains. The DSP core's redundancy rank picks the kind of primary driver. Main-core
 * drivers take each port's whole net domains, while backup-core drivers take only its MADI
 * connector. Secondary drivers reuse each connector's index, lock-status index and
 * redundancy-status index, each shifted up by SecondaryPortIndexOffset. Every driver gets
 * IndexOnHost equal to its position in MadiPortsNetDomains.
 */
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Blacklight;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace Blacklight
{
    /// <summary>
    /// Create instances of <see cref="MadiPortDriver"/> objects to drive the physical MADI ports
    /// on MADI blacklight devices.
    /// </summary>
    internal static class MadiPortCollectionFactory
    {
        /// <summary>
        /// Secondary ports sit above every primary index, so a secondary connector index is the
        /// primary index plus Max(BlacklightPort) times 8.
        /// </summary>
        public static readonly int SecondaryPortIndexOffset = AssignerRegularityHelper
                                                 .Max(AssignerRegularity.BlacklightPort) * 8;

        #region Primary MADI Ports

        /// <summary>
        /// The result is a lazy Select query, so drivers are built only when the sequence is
        /// enumerated. Enumerating it twice builds a second set of driver objects.
        /// </summary>
        public static IEnumerable<PrimaryMadiPortDriver> CreatePrimaryMadiPorts(BlacklightPortNetDomains blacklightPortNetDomains, RedundancyRank dspCoreRedundancyRank)
        {
            // Only Main and Backup have a primary driver kind; any other rank throws before any
            // enumeration happens.
            switch (dspCoreRedundancyRank)
            {
                case RedundancyRank.Main:
                    return CreateMainDspCorePrimaryMadiPorts(blacklightPortNetDomains);
                case RedundancyRank.Backup:
                    return CreateBackupDspCorePrimaryMadiPorts(blacklightPortNetDomains);
                default:
                    throw new ArgumentOutOfRangeException("dspCoreRedundancyRank");
            }
        }

        private static IEnumerable<MainDspCorePrimaryMadiPortDriver> CreateMainDspCorePrimaryMadiPorts(BlacklightPortNetDomains blacklightPortNetDomains)
        {
            // Main-core drivers get the whole net domains object and null as the second argument.
            // The Select index becomes IndexOnHost, so the third entry gets 2.
            return blacklightPortNetDomains.MadiPortsNetDomains.Select((originalPortNetDomains, index) => new MainDspCorePrimaryMadiPortDriver(originalPortNetDomains, null) { IndexOnHost = index });
        }

        private static IEnumerable<BackupDspCorePrimaryMadiPortDriver> CreateBackupDspCorePrimaryMadiPorts(BlacklightPortNetDomains blacklightPortNetDomains)
        {
            // Backup-core drivers see only the connector, not the rest of the port's net domains.
            return blacklightPortNetDomains.MadiPortsNetDomains.Select((originalPortNetDomains, index) => new BackupDspCorePrimaryMadiPortDriver(originalPortNetDomains.MadiConnector) { IndexOnHost = index });
        }

        #endregion

        #region Secondary MADI Ports

        public static IEnumerable<SecondaryMadiPortDriver> CreateSecondaryMadiPorts(BlacklightPortNetDomains blacklightPortNetDomains, RedundancyRank dspCoreRedundancyRank)
        {
            // IndexOnHost stays unshifted; only the three connector indices move. Example: if
            // Max(BlacklightPort) is 4, the offset is 32, so a connector at index 3 gives a
            // secondary at 35, and its lock and redundancy status indices also move up by 32.
            return blacklightPortNetDomains.MadiPortsNetDomains.Select(x => x.MadiConnector).Select((madiConnector, index) => new SecondaryMadiPortDriver(madiConnector.Index + SecondaryPortIndexOffset, madiConnector.LockStatusIndex + SecondaryPortIndexOffset, madiConnector.RedundancyStatusIndex + SecondaryPortIndexOffset, dspCoreRedundancyRank) { IndexOnHost = index });
        }

        #endregion
    }
}
