using System;

namespace Blacklight
{
    internal static class TdmLayoutFactory
    {
        /// <summary>
        /// Returns null for InterleavedPorts when locking to MADI over Blacklight is off; callers must allow
        /// for no processor.
        /// </summary>
        public static TdmLayout CreateLayout(PRIRORA.BulkIO.TdmScheme scheme, int channelCount, PRIRORA.IODevice.SampleRateStatus sampleRateStatus)
        {
            // With the lock option on, only Block and InterleavedPorts are accepted and any other scheme
            // throws.
            if (Options.Options.CanLockToMadiOverBlacklight)
            {
                switch (scheme)
                {
                    case PRIRORA.BulkIO.TdmScheme.Block:
                        // A missing sample rate becomes the default value (0) rather than failing.
                        return new BlockTdmLayout(sampleRateStatus.SampleRate.GetValueOrDefault());
                    case PRIRORA.BulkIO.TdmScheme.InterleavedPorts:
                        return new DefaultTdmLayout();
                    default:
                        throw new ArgumentException("Unexpected TdmScheme.");
                }
            }

            switch (scheme)
            {
                case PRIRORA.BulkIO.TdmScheme.InterleavedPorts:
                    return null;
                default:
                    // Every scheme but InterleavedPorts gets a processor built from the channel count, with
                    // the sample rate defaulting when absent.
                    return new StartSlotTdmLayout(channelCount, sampleRateStatus.SampleRate.GetValueOrDefault());
            }
        }
    }
}
