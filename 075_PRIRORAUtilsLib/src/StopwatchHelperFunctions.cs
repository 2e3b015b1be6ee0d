using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
    /// <summary>Converts between Stopwatch timestamp ticks and milliseconds.</summary>
    public static class StopwatchHelperFunctions
    {
        public static float TimestampTicksToMilliseconds(long timestampTicks)
        {
            return (float)(timestampTicks * 1000.0 / Stopwatch.Frequency);
        }

        /// <summary>Milliseconds from a Stopwatch timestamp until now.</summary>
        public static float MillisecondsSinceTimestamp(long timestamp)
        {
            return TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - timestamp);
        }
    }
}
