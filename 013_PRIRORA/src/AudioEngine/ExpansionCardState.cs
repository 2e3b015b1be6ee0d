using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;

namespace AudioEngine
{
    /// <summary>
    /// Represents the current state in a HC device driving an attached Expansion AoIP port, tracking this state, 
    /// and allowing blocking until the state changes.
    /// </summary>
    internal class ExpansionCardState : SampleRateStatus
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ExpansionCardState() { }

        /// <summary>
        /// Called on calling thread to set the sample rate.
        /// </summary>
        /// <param name="sampleRate">Rate to set.</param>
        internal void SetSampleRate(SampleRate sampleRate)
        {
            // set sample rate
            SampleRate = sampleRate;
        }
    }
}
