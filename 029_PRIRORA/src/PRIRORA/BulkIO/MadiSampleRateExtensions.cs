using PRIRORA.NetworkTypes;

namespace PRIRORA.BulkIO
{
    public static class MadiSampleRateExtensions
    {
        /// <summary>
        /// Audio channels in one direction of a MADI connection: 64 at single speed (up to 48 kHz),
        /// 32 at double speed (up to 96 kHz), none at other rates.
        /// </summary>
        public static ushort MadiConnectionChannelCount(this SampleRate sampleRate)
        {
            switch (sampleRate)
            {
                case SampleRate.Rate32KHZ:
                case SampleRate.Rate38_4KHZ:
                case SampleRate.Rate44_1KHZ:
                case SampleRate.Rate48KHZ:
                    return 64;
                case SampleRate.Rate64KHZ:
                case SampleRate.Rate88_2KHZ:
                case SampleRate.Rate96KHZ:
                    return 32;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Each unit on a MADI port takes 32 channels, so units can be daisy-chained only when the
        /// connection holds more than one unit's channels.
        /// </summary>
        public static bool AllowsDaisyChaining(this SampleRate sampleRate)
        {
            return sampleRate.MadiConnectionChannelCount() > 32;
        }
    }
}
