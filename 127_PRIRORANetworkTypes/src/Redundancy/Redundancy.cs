/*
 * Maps a redundancy rank to a DSP engine number and converts between a redundancy status and an
 * active flag.
 */
namespace PRIRORA.NetworkTypes.Redundancy
{
    using System;

    public enum RedundancyRank
    {
        Main = 0,
        Backup
    }

    public static class RedundancyRankEx
    {
        /// <summary>
        /// Main gives 1 and Backup gives 2; any other value cast to RedundancyRank throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static int GetDspEngineNumberFromRank(this RedundancyRank rank)
        {
            switch (rank)
            {
                case RedundancyRank.Main:
                    return 1;
                case RedundancyRank.Backup:
                    return 2;
                default:
                    throw new ArgumentOutOfRangeException("rank", rank, null);
            }
        }
    }

    public enum RedundancyStatus
    {
        Idle = 0,
        Active,
        Dormant,
        Suspended
    }

    public static class Extensions
    {
        public static bool IsActive(this RedundancyStatus redundancyStatus)
        {
            return redundancyStatus == RedundancyStatus.Active;
        }

        /// <summary>
        /// Only two of the four statuses can come out: false gives Dormant, never Idle or
        /// Suspended, so Idle gives IsActive false, which converts back to Dormant rather than
        /// Idle.
        /// </summary>
        public static RedundancyStatus ToRedundancyStatus(this bool isActive)
        {
            return isActive ? RedundancyStatus.Active : RedundancyStatus.Dormant;
        }
    }
}
