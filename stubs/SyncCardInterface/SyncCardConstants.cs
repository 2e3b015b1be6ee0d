// Stand-in for the sync card's interface library: what the card supports.
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.SyncCardInterface
{
    public static class SyncCardConstants
    {
        /// <summary>The timecode sources the card can be set to (168's TimecodePort maps each to the card's master).</summary>
        public const TimecodeSourceNames SupportedSourceNames =
            TimecodeSourceNames.Midi | TimecodeSourceNames.Reader | TimecodeSourceNames.Rs422 | TimecodeSourceNames.InternalGenerator;
    }
}
