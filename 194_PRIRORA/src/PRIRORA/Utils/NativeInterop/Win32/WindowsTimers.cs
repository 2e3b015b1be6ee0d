using Winmm = Utils.NativeInterop.Win32.Winmm;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    /// <summary>
    /// The resolution of the Windows timers (winmm), which the sleeps and timers of the whole
    /// machine follow.
    /// </summary>
    public static class WindowsTimers
    {
        /// <summary>
        /// Asks for a timer resolution of the given milliseconds; false when the period lies
        /// outside the supported range.
        /// </summary>
        public static bool SetWindowsTimerResolution(uint periodMs)
        {
            return Winmm.NativeMethods.TimeBeginPeriod(periodMs) == (uint)Winmm.TimerResult.NoError;
        }
    }
}
