/*
 * Declares winmm's timeBeginPeriod, which requests a finer system timer resolution in
 * milliseconds, with names for two of its uint result codes.
 */
namespace Utils.NativeInterop.Win32
{
    internal static class Winmm
    {
        internal enum TimerResult : uint
        {
            NoError = 0x00,
            NoCanDo = 0x61
        }
        internal static class NativeMethods
        {
            [System.Runtime.InteropServices.DllImport("winmm.dll", EntryPoint = "timeBeginPeriod", ExactSpelling = true)]
            internal static extern uint TimeBeginPeriod
            (
                uint period
            );
        }
    }
}
