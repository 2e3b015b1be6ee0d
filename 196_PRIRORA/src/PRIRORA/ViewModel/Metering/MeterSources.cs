/*
 * Flags enum of meter tap points; each named value is its own bit, so several can be ORed
 * together, and None (0) means no bits set.
 */
using System;

namespace PRIRORA.ViewModel.Metering
{
    [Flags]
    public enum MeterSources
    {
        None = 0,
        Input = 1,
        PostTrim = 2,
        PreFader = 4,
        PostProcessing = 8
    }
}
