using PRIRORA.IONet;

namespace PRIRORA.BulkIO
{
    /// <summary>
    /// A protocol that carries signals in the time slots of a TDM stream (MADI, ...); how many
    /// channels a stream holds depends on the sample rate.
    /// </summary>
    public abstract class TdmCommunicationsProtocol : CommunicationsProtocol, IProvidesTdmChannelCounts
    {
        protected TdmCommunicationsProtocol(string title)
            : base(title)
        {
        }

        public abstract int GetChannelCount(int sampleRateHz, Signals signal);
    }
}
