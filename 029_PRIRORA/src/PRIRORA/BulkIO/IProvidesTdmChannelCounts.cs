using PRIRORA.IONet;

namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Provides TDM channel counts.
    /// </summary>
    public interface IProvidesTdmChannelCounts
    {
        /// <summary>
        /// Gets the TDM channel count for a given sample rate and signal type.
        /// </summary>
        int GetChannelCount(int sampleRateHz, Signals signal);
    }
}
