/* Stand-in for Windows' multimedia timer library (winmm.dll), built as libwinmm.so so that the
 * [DllImport("winmm.dll")] declarations of Utils.NativeInterop (194) bind to it under Mono unchanged.
 * It holds only the entry point called (timeBeginPeriod). Linux timers need no resolution request, so
 * the stand-in does what winmm checks and keeps: a period outside the range winmm supports
 * (1 ms to 1000000 ms) is refused with TIMERR_NOCANDO; a period within it is counted as requested, the
 * finest one asked for kept, and TIMERR_NOERROR returned. */
#include <stdint.h>

enum { TIMERR_NOERROR = 0, TIMERR_NOCANDO = 97 };
enum { PERIOD_MIN = 1, PERIOD_MAX = 1000000 };

static uint32_t requests;
static uint32_t finest_period;

uint32_t timeBeginPeriod(uint32_t period)
{
    if (period < PERIOD_MIN || period > PERIOD_MAX)
        return TIMERR_NOCANDO;
    if (requests == 0 || period < finest_period)
        finest_period = period;
    requests++;
    return TIMERR_NOERROR;
}
