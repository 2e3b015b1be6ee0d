using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Something redundant on a DSP core.
    /// </summary>
    public interface IRedundantDspCoreComponent
    {
        /// <summary>
        /// Gets the redundancy rank of the component.
        /// </summary>
        RedundancyRank DspCoreRedundancyRank { get; }
    }
}
