using PRIRORA.NetworkTypes;
using Options;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Channel counts per sample rate used for Blacklight MADI connections.
    /// </summary>
    public static class BlacklightSampleRateExtensions
    {
        /// <summary>
        /// Gets number of channels to be associated with Blacklight MADI cables.
        /// Blacklight lite device sample rates:
        /// - "48k": 512 audio channels.
        /// - "96k": 256 audio channels.
        /// </summary>
        /// <param name="sampleRate">The <see cref="SampleRate"/>.</param>
        public static ushort BlacklightConnectionChannelCount(this SampleRate sampleRate)
        {
            // The live family always uses 256, whatever the rate.
            if (Options.Options.IsLiveFamily)
            {
                return 256;
            }
            switch (sampleRate)
            {
                case SampleRate.Rate48KHZ:
                    {
                        return 512;
                    }

                case SampleRate.Rate96KHZ:
                    {
                        return 256;
                    }
            }

            // Unsupported rates give 0, which makes BlockTdmLayout connect no connectors.
            return 0;
        }
    }
    
}
