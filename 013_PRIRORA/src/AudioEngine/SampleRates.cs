using PRIRORA.NetworkTypes;

namespace AudioEngine
{
    /// <summary>
    /// A sample rate as the DSP engine codes it in its messages (the HC port setup's device rate);
    /// the codes are those of the Dante indicator states (DanteIndicatorStateExtensions).
    /// </summary>
    internal enum DspSampleRate
    {
    }

    internal static class SampleRates
    {
        /// <summary>
        /// The sample rate of a DSP rate code; false, with sampleRate at its default, for a code
        /// with no rate.
        /// </summary>
        public static bool TryConvert(DspSampleRate dspSampleRate, out SampleRate sampleRate)
        {
            return ((DanteIndicatorState)(int)dspSampleRate).TryGetSampleRate(out sampleRate);
        }
    }
}
