using System;

namespace PRIRORA.UtilsLib.Ranges
{
    public static class RangeLimitHelper
    {
        /// <summary>The value held to min..max: below min gives min, above max gives max.</summary>
        public static T RangeLimit<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                return min;
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }
    }
}
