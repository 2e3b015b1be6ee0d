/* Stand-in for Windows' multimedia timer library (winmm.dll), built as libwinmm.so so that the
 * [DllImport("winmm.dll")] declarations of Utils.NativeInterop (194) bind to it under Mono unchanged.
 * It holds only the entry point called (timeBeginPeriod). Linux timers need no resolution request, so
 * the stand-in does what winmm checks: a period outside the range winmm supports (1 ms to 1000000 ms)
 * is refused with TIMERR_NOCANDO; a period within it returns TIMERR_NOERROR. */
#include <stdint.h>

enum { TIMERR_NOERROR = 0, TIMERR_NOCANDO = 97 };
enum { PERIOD_MIN = 1, PERIOD_MAX = 1000000 };

uint32_t timeBeginPeriod(uint32_t period)
{
    if (period < PERIOD_MIN || period > PERIOD_MAX)
        return TIMERR_NOCANDO;
    return TIMERR_NOERROR;
}
