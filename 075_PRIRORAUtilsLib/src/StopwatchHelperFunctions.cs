using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
    /// <summary>Converts between Stopwatch timestamp ticks and milliseconds.</summary>
    public static class StopwatchHelperFunctions
    {
        public static float TimestampTicksToMilliseconds(this long timestampTicks)
        {
            return (float)(timestampTicks * 1000.0 / Stopwatch.Frequency);
        }

        public static long MillisecondsToTimestampTicks(double milliseconds)
        {
            return (long)(milliseconds * Stopwatch.Frequency / 1000.0);
        }

        /// <summary>Milliseconds from a Stopwatch timestamp until now.</summary>
        public static float MillisecondsSinceTimestamp(long timestamp)
        {
            return TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - timestamp);
        }
    }
}
