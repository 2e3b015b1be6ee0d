/*
 * Builds MADI port driver sequences for a Blacklight port from its per-port net domains. The
 * redundancy rank decides whether primary drivers are built as main or backup drivers. Secondary
 * drivers reuse each connector's indices, shifted by a shared offset. Every sequence is a lazy
 * LINQ projection, so each enumeration builds fresh driver objects and sets IndexOnHost to the
 * zero-based position in MadiPortsNetDomains.
 */
using PRIRORA.BulkIO;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Blacklight
{
  internal static class VectorOptions
  {
    /// <summary>
    /// This offset is added to a connector's index, lock status index and redundancy status index
    /// to address the secondary port. It is computed once, when the type is initialised.
    /// </summary>
    public static readonly int valuesDisposed = AssignerRegularityHelper.Max(AssignerRegularity.RightRight) * 8;

    /// <summary>
    /// Only the Primary and Secondary ranks are mapped; any other rank throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static IEnumerable<PrimaryMadiPortDriver> CreatePrimaryMadiPorts(BlacklightPortNetDomains currentBlacklightPortNetDomains, RedundancyRank redundancyRank)
    {
      switch (redundancyRank)
      {
        case RedundancyRank.Primary:

          return CreateMainDspCorePorts(currentBlacklightPortNetDomains);

        case RedundancyRank.Secondary:

          return CreateBackupDspCorePorts(currentBlacklightPortNetDomains);

        default:

          throw new ArgumentOutOfRangeException("dspCoreRedundancyRank");
      }
    }

    #region Primary Redundancy

    private static IEnumerable<MainDspCorePrimaryMadiPortDriver> CreateMainDspCorePorts(BlacklightPortNetDomains currentBlacklightPortNetDomains)
    {
      return currentBlacklightPortNetDomains.MadiPortsNetDomains.Select((madiPortNetDomains, index) =>
      {
        // Main drivers receive the whole net-domain entry with null as the second argument,
        // whereas backup drivers get only its MadiConnector.
        MainDspCorePrimaryMadiPortDriver toReturn = new MainDspCorePrimaryMadiPortDriver(madiPortNetDomains, null);

        toReturn.IndexOnHost = index;

        return toReturn;
      });
    }

    #endregion

    #region Secondary Redundancy

    private static IEnumerable<BackupDspCorePrimaryMadiPortDriver> CreateBackupDspCorePorts(BlacklightPortNetDomains currentBlacklightPortNetDomains)
    {
      return currentBlacklightPortNetDomains.MadiPortsNetDomains.Select((madiPortNetDomains, index) =>
      {
        BackupDspCorePrimaryMadiPortDriver toReturn = new BackupDspCorePrimaryMadiPortDriver(madiPortNetDomains.MadiConnector);

        toReturn.IndexOnHost = index;

        return toReturn;
      });
    }

    #endregion

    public static IEnumerable<SecondaryMadiPortDriver> CreateSecondaryMadiPorts(BlacklightPortNetDomains currentBlacklightPortNetDomains, RedundancyRank redundancyRank)
    {
      return currentBlacklightPortNetDomains.MadiPortsNetDomains.Select((madiPortNetDomains) => madiPortNetDomains.MadiConnector).Select((madiConnector, index) =>
      {
        // For example, a connector whose Index is 2 is addressed at 2 plus valuesDisposed, and its
        // two status indices are shifted the same way. The rank is passed through unchanged.
        SecondaryMadiPortDriver toReturn = new SecondaryMadiPortDriver(madiConnector.Index + VectorOptions.valuesDisposed,
                                                                       madiConnector.LockStatusIndex + VectorOptions.valuesDisposed,
                                                                       madiConnector.RedundancyStatusIndex + VectorOptions.valuesDisposed, redundancyRank);

        toReturn.IndexOnHost = index;

        return toReturn;
      });
    }
  }
}
