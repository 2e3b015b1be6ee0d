using System;
using PRIRORA.NetworkTypes;


namespace PRIRORA.RalneRen.Platform.TempoTapTimer
{
    /// <summary>
    /// Turns taps into a smoothed tap interval in milliseconds, clamped to the prepared range.
    /// </summary>
    public class TempoTapTimer
    {
        const double ratioNewDelta = 0.2;
        const double maxTimerRatio = 1.3;

        bool tapAccepted;
        double prevTimer;
        long prevTapTimeStamp;
        double timerMin = 1;
        double timerMax = 100;

        public TempoTapTimer()
        {
            tapAccepted = false;
            prevTimer = 0;
            prevTapTimeStamp = 0;
        }

        /// <summary>
        /// Intervals above this start over instead of counting as a tempo. With the default
        /// timerMax of 100 the limit is 350 ms.
        /// </summary>
        double hardMaxTimer => timerMax + T_HARD_MAX_TIMER_DELTA;
        const double T_HARD_MAX_TIMER_DELTA = 250;

        public RealValueEventArgs TapInput()
        {
            RealValueEventArgs tmr = null;
            long tapTimeStamp = DateTime.Now.Ticks;
            TimeSpan t = new TimeSpan(tapTimeStamp - prevTapTimeStamp);
            double time = t.TotalMilliseconds;
            // The first tap after construction measures from tick 0 and is rejected. A negative
            // interval caused by a clock change is rejected as well.
            if (time > hardMaxTimer || time < 0)
            {
                tapAccepted = false;
            }
            else
            {
                // The first acceptable interval seeds the average and produces output at once.
                // Later intervals must lie strictly within a factor of 1.3 of the average (an
                // average of 500 accepts 384.6 to 650). They are blended 20/80, so 500 followed by
                // 600 gives 520. Any other interval stops output until a new seed.
                if (!tapAccepted)
                {
                    tapAccepted = true;
                    prevTimer = time;
                }
                else if ((time < (prevTimer * maxTimerRatio)) && (time > (prevTimer / maxTimerRatio)))
                    prevTimer = ratioNewDelta * time + (1.0 - ratioNewDelta) * prevTimer;
                else
                    tapAccepted = false;

            }

            if (tapAccepted)
            {
                // With the default range, an average of 300 returns 100.
                tmr = new RealValueEventArgs(Math.Max(Math.Min(prevTimer, timerMax), timerMin));
            }
            // Updated on every tap, accepted or not, so a rejected tap starts the next interval.
            prevTapTimeStamp = tapTimeStamp;
            return tmr;
        }

        public void HandlePrepareData(RealPrepareEventArgs prepareEventArgs)
        {
            // hardMaxTimer follows the new ScaledMax.
            timerMin = prepareEventArgs.ScaledMin;
            timerMax = prepareEventArgs.ScaledMax;
        }
    }

}
