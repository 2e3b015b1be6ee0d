using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Exponential back-off for repeated log lines: the 1st, 2nd, 4th, 8th... occurrence passes, the others are
    ///     throttled. The static form takes the caller's own count; an instance counts its own calls.
    /// </summary>
    public class ExpBackoffThrottler
    {
        private int m_count;

        public static bool ShouldThrottle(int count) => count > 1 && (count & (count - 1)) != 0;

        public bool ShouldThrottle() => ShouldThrottle(Interlocked.Increment(ref m_count));
    }

    /// <summary>
    ///     Lets the first maxCount occurrences pass after each ResetState, and throttles the rest.
    /// </summary>
    public class MaxCountThrottler
    {
        private readonly int m_maxCount;
        private int m_count;

        public MaxCountThrottler(int maxCount)
        {
            m_maxCount = maxCount;
        }

        public bool ShouldThrottle() => Interlocked.Increment(ref m_count) > m_maxCount;

        public void ResetState() => Interlocked.Exchange(ref m_count, 0);
    }
}
