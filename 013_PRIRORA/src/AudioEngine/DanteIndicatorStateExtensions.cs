using System.Collections.Generic;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.NetworkTypes;

// ReSharper disable once CheckNamespace
namespace AudioEngine
{
    internal static class DanteIndicatorStateExtensions
    {
        /// <summary>
        /// Maps each raw Dante indicator state to a sample rate. One state maps to Undefined, which
        /// is a successful lookup, not a failure.
        /// </summary>
        private static readonly Dictionary<DanteIndicatorState, SampleRate> sampleRatesByState = new Dictionary<DanteIndicatorState, SampleRate>
        {
            { DanteIndicatorState.captionSet, SampleRate.None },
            { DanteIndicatorState.generatorCollection, SampleRate.Rate32KHZ },
            { DanteIndicatorState.rootManager, SampleRate.Rate44_1KHZ },
            { DanteIndicatorState.rootNode, SampleRate.Rate48KHZ },
            { DanteIndicatorState.namesToken, SampleRate.Rate88_2KHZ },
            { DanteIndicatorState.optionsDisposed, SampleRate.Rate96KHZ },
            { DanteIndicatorState.previousLog, SampleRate.Rate176_4KHZ },
            { DanteIndicatorState.versionCache, SampleRate.Rate192KHZ },
            { DanteIndicatorState.generatorID, SampleRate.SampleRate_352800Hz },
            { DanteIndicatorState.urlInitialized, SampleRate.SampleRate_384000Hz }
        };




        /// <summary>
        /// Returns false, with sampleRate left at its default value, for states not in the table.
        /// </summary>
        public static bool TryGetSampleRate(this DanteIndicatorState state, out SampleRate sampleRate)
        {
            return sampleRatesByState.TryGetValue(state, out sampleRate);
        }
    }
}
