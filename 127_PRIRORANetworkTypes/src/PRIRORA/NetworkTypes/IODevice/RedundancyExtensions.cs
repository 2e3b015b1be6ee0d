using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.NetworkTypes.IODevice
{
    public static class RedundancyExtensions
    {
        /// <summary>
        /// True for the enabled backup component of an odd/even or backup pair, whose main
        /// component carries the signals in its place.
        /// </summary>
        public static bool IsOddEvenBackup(this Redundancy redundancy)
        {
            if (!redundancy.IsEnabled || redundancy.Rank != RedundancyRank.Backup)
            {
                return false;
            }

            switch (redundancy.Scheme)
            {
                case RedundancyScheme.OddEven:
                case RedundancyScheme.StrictOddEven:
                case RedundancyScheme.Backup:
                    return true;
                default:
                    return false;
            }
        }
    }
}
