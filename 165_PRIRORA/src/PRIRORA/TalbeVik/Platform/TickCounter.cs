/*
 * Implements the WinTimer counter pair with Kernel32 GetTickCount, a millisecond count, so its
 * Frequency is fixed at 1000.
 */
using PRIRORA.Utils.NativeInterop.Win32;

namespace PRIRORA.TalbeVik.Platform
{
    public class TickCounter : WinTimer
    {
        protected override long ReadCount()
        {
            return Kernel32.GetTickCount();
        }

        protected override void InitialiseFrequency()
        {
            // GetTickCount returns milliseconds
            Frequency = 1000;
        }
    }
}
