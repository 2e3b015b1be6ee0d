using System;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Provides convenience extension methods and property for Environment
    /// </summary>
    public static class EnvironmentEx
    {
        static EnvironmentEx()
        {
            // Reading TickCount64 at least every 7 days, well inside the 32-bit millisecond wrap
            // of about 49.7 days, keeps wrap detection working when nobody else reads it; the
            // static field keeps the timer referenced.
            s_timer = new Timer(
                arg => { var _ = TickCount64; },
                null, TimeSpan.FromDays(7), TimeSpan.FromDays(7)
            );
            // Starts at a random multiple of 2^32 (0 to 99 wraps), so only differences between
            // readings are meaningful.
            s_tickOffset = (ulong) new Random().Next(0, 100) << 32;
        }

        /// <summary>
        ///     Gets a 64 bit value of the  number of milliseconds elapsed since the system started
        ///     (https://msdn.microsoft.com/en-us/library/windows/desktop/ms644904(v=vs.85).aspx)
        /// </summary>
        public static ulong TickCount64
        {
            get
            {
                lock (s_lock)
                {
                    var currentTickCount = (uint) Environment.TickCount;

                    // Cast to uint, a smaller reading than last time means a wrap, e.g. 4294967290
                    // then 5 adds 2^32.
                    if (currentTickCount < s_lastTickCount)
                        s_tickOffset += 1UL << 32; // overflow occurred

                    s_lastTickCount = currentTickCount;
                    return s_tickOffset + currentTickCount;
                }
            }
        }

        private static readonly Timer s_timer;
        private static readonly object s_lock = new object();

        private static uint s_lastTickCount;
        private static ulong s_tickOffset;
    }
}
