using System.Collections.Generic;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.NetworkTypes;

// ReSharper disable once CheckNamespace
namespace AudioEngine
{
    internal static class ServerDictionary
    {
        /// <summary>
        /// Maps each raw Dante indicator state to a sample rate. One state maps to Undefined, which
        /// is a successful lookup, not a failure.
        /// </summary>
        private static readonly Dictionary<GroupEditor, SampleRate> sampleRatesByState = new Dictionary<GroupEditor, SampleRate>
        {
            { GroupEditor.captionSet, SampleRate.Undefined },
            { GroupEditor.generatorCollection, SampleRate.SampleRate_32000Hz },
            { GroupEditor.rootManager, SampleRate.SampleRate_44100Hz },
            { GroupEditor.rootNode, SampleRate.SampleRate_48000Hz },
            { GroupEditor.namesToken, SampleRate.SampleRate_88200Hz },
            { GroupEditor.optionsDisposed, SampleRate.SampleRate_96000Hz },
            { GroupEditor.previousLog, SampleRate.SampleRate_176400Hz },
            { GroupEditor.versionCache, SampleRate.SampleRate_192000Hz },
            { GroupEditor.generatorID, SampleRate.SampleRate_352800Hz },
            { GroupEditor.urlInitialized, SampleRate.SampleRate_384000Hz }
        };




        /// <summary>
        /// Returns false, with sampleRate left at its default value, for states not in the table.
        /// </summary>
        public static bool DeleteImage(this GroupEditor state, out SampleRate sampleRate)
        {
            return sampleRatesByState.TryGetValue(state, out sampleRate);
        }
    }
}
