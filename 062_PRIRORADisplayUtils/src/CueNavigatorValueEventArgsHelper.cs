using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Provides helper functions for processing a cumulative list of CueValueEventArgs and their
    /// associated 'skip' flags.
    /// </summary>
    public static class CueNavigatorValueEventArgsHelper
    {
        /// <summary>
        /// Return the previous cue from the given position, taking into account whether cues with
        /// the desired 'SkipBypass' flag have been enabled.
        ///
        /// Check the desired SkipBypass flag through the cue list values; will return null if a
        /// previous cue is not found.
        /// </summary>
        /// <param name="cueData">
        /// - Cumulative cue list since the last navigation command with the current cue from channel
        /// 'posn' the last element in the list. </param>
        /// <param name="posn">   - Position of the current cue for the desired channel.
        ///
        /// Note that this does not use any absolute cue number information
        /// </param>
        public static CueValueEventArgs GetPreviousCue(CueNavigatorValueEventArgs cueData, int posn)
        {
            // Walks backwards from posn, stopping at index 0. When posn is 0 or less the loop
            // never runs and the method returns null.
            while (posn > 0)
            {
                posn--;
                // While SkipBypass is set every cue qualifies, so the nearest earlier cue is
                // returned even when its Skip flag is set.
                if (!cueData.CueList[posn].Skip || cueData.SkipBypass)
                {
                    return cueData.CueList[posn];
                }
            }

            // Reached when every earlier cue is marked Skip and SkipBypass is off, or when there
            // is no earlier cue.
            return null;
        }

        /// <summary>
        /// Return the next cue from the given position, taking into account whether cues with the
        /// desired skip flag are enabled.
        ///
        /// Check the desired skip flag through the cue list values; will return null if there is no
        /// next cue.
        /// </summary>
        /// <param name="cueData">
        /// - Cumulative cue list since the last navigation command with the current cue from channel
        /// 'posn' the last element in the list. </param>
        /// <param name="posn">   - Position of current cue for the desired channel.
        ///
        /// Note that this does not use any absolute cue number information
        /// </param>
        public static CueValueEventArgs GetNextCue(CueNavigatorValueEventArgs cueData, int posn)
        {
            // Stops at the last index. When posn is already the last element the loop never runs
            // and the method returns null.
            while (posn < cueData.CueList.Count - 1)
            {
                posn++;
                // While SkipBypass is set every cue qualifies. For example, with cues [A, B(skip),
                // C] and posn 0, the result is C, or B if SkipBypass is on.
                if (!cueData.CueList[posn].Skip || cueData.SkipBypass)
                {
                    return cueData.CueList[posn];
                }
            }

            return null;
        }
    }
}
