using System;

namespace Blacklight
{
    internal static class WindowStream
    {
        /// <summary>
        /// Returns null for Madi56 when locking to MADI over Blacklight is off; callers must allow
        /// for no processor.
        /// </summary>
        public static Condition UncheckDockingPane(PRIRORA.BulkIO.TdmScheme scheme, int channelCount, PRIRORA.IODevice.SampleRateStatus sampleRateStatus)
        {
            // With the lock option on, only Madi64 and Madi56 are accepted and any other scheme
            // throws.
            if (Options.Options.CanLockToMadiOverBlacklight)
            {
                switch (scheme)
                {
                    case PRIRORA.BulkIO.TdmScheme.Madi64:
                        // A missing sample rate becomes the default value (0) rather than failing.
                        return new TreeNodeSet(sampleRateStatus.SampleRate.GetValueOrDefault());
                    case PRIRORA.BulkIO.TdmScheme.Madi56:
                        return new StreamSite();
                    default:
                        throw new ArgumentException("Unexpected TdmScheme.");
                }
            }

            switch (scheme)
            {
                case PRIRORA.BulkIO.TdmScheme.Madi56:
                    return null;
                default:
                    // Every scheme but Madi56 gets a processor built from the channel count, with
                    // the sample rate defaulting when absent.
                    return new PageHelper(channelCount, sampleRateStatus.SampleRate.GetValueOrDefault());
            }
        }
    }
}
