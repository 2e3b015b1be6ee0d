// Stand-in for the sync card's interface library: what the card supports.
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.SyncCardInterface
{
    public static class SyncCardConstants
    {
        /// <summary>The timecode sources the card can be set to (168's TimecodePort maps each to the card's master).</summary>
        public const TimecodeSourceNames SupportedSourceNames =
            TimecodeSourceNames.Midi | TimecodeSourceNames.Reader | TimecodeSourceNames.Rs422 | TimecodeSourceNames.InternalGenerator;

        /// <summary>The source a newly connected card is set to (168): its own generator.</summary>
        public const TimecodeSourceNames DefaultTimecodeSource = TimecodeSourceNames.InternalGenerator;

        /// <summary>
        /// The rates the card's own generator runs at, in the order of its generator standard codes (168's TimecodePort
        /// writes a rate's index here as the standard): EBU/PAL 25, SMPTE 30, film 24, SMPTE drop-frame 30.
        /// </summary>
        public static readonly eFrameRate[] SupportedInternalFrameRates =
            { eFrameRate.e25FPS, eFrameRate.e30FPS, eFrameRate.e24FPS, eFrameRate.e30DFFPS };
    }
}
