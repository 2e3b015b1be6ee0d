namespace PRIRORA.BulkIO
{
    using IODevice;
    using NetworkTypes;
    using NetworkTypes.IODevice;
    using NetworkTypes.Redundancy;
    using System;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// MADI port range SigNet device driver.
    /// </summary>
    /// <remarks>Derived driver classes for each device containing MADI ports will typically implement an indexer property
    /// to make individual MADI port drivers retrievable.
    /// Similarly instantiated drivers which include redundant MADI port pairs will typically implement an indexed property
    /// to make individual redundant pair drivers retrievable.</remarks>
    public abstract partial class MadiPortRangeDriver : Card, IRedundantDspCoreComponent
    {
        /// <summary>
        ///     Array of primary MADI port drivers in this instance.
        /// </summary>
        private readonly PrimaryMadiPortDriver[] primaryMadiPorts;
        /// <summary>
        ///     Array of secondary MADI port drivers in this instance.
        /// </summary>
        private readonly SecondaryMadiPortDriver[] secondaryMadiPorts;
        /// <summary>
        /// Array of redundant port-pair drivers in this instance.
        /// </summary>
        /// <remarks>
        /// Only intantiated at construction time if all the correct redundant ports are present
        /// for there to be at least one redundant pair.
        /// </remarks>
        private readonly RedundantMadiPortPairDriver[] madiPortPairs;

        /// <summary>
        ///     Property Store ID.
        /// </summary>
        private readonly int propStoreID;

        /// <summary>
        /// Backing field for the Regularity property.
        /// </summary>
        private AssignerRegularity regularity;

        /// <summary>
        /// Backing field for the DspCoreRedundancyRank property.
        /// </summary>
        private RedundancyRank dspCoreRedundancyRank;
    }
}
