/*
 * Compares gains or levels with an absolute tolerance of 0.001, so 1.0 and 1.0009 count as equal
 * while 1.0 and 1.0011 do not.
 */
using System;

namespace PRIRORA.IODevice.Parameter
{
    public class DecibelUtils
    {
        public const double GainDeltaThreshold = 0.001;
        public const double LevelDeltaThreshold = 0.001;

        public static bool GainsAreConsideredEqual(double first, double second)
        {
            return Math.Abs(first - second) < GainDeltaThreshold;
        }

        public static bool LevelsAreConsideredEqual(double first, double second)
        {
            return Math.Abs(first - second) < LevelDeltaThreshold;
        }
    }
}
