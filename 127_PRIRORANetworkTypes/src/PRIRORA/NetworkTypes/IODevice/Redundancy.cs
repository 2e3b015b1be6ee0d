using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The redundancy of a redundant component (e.g. a MADI port): whether it is enabled, the component's rank in
    /// its pair and its current status.
    /// </summary>
    public struct Redundancy
    {
        public bool IsEnabled { get; set; }

        public RedundancyRank Rank { get; set; }

        public RedundancyStatus RedundancyStatus { get; set; }

        /// <summary>
        /// Whether the enabled state is fixed, so it may not be switched (and a change is not reported).
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// How the component is backed up.
        /// </summary>
        public RedundancyScheme Scheme { get; set; }

        /// <summary>
        /// The state of the resources of the pair the component belongs to.
        /// </summary>
        public RedundantResourcesStatus ResourcesStatus { get; set; }
    }
}
