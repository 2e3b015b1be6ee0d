using System;

namespace DanteFacade
{
    //==============================================================================
    partial class HotThrottler : IThrottles
    {
        private double m_heatUpAmount;
        private ulong m_coolDownDelayMs;
        private double m_coolDownRate;
        private ulong m_prevTickCount;
        private double m_temp;


        //==============================================================================
        public override bool ShouldThrottle()
        {
            // The tick difference is unsigned. After ResetState zeroes the previous tick, the
            // first call sees a very large elapsed time, which fully cools the state.
            ulong tickCount = Module1.GetTickCount64();
            
            ulong prevTickCount = m_prevTickCount;
            
            ulong elapsedMs = tickCount - prevTickCount;
            
            m_prevTickCount = tickCount;
            
            ulong delayMs = m_coolDownDelayMs;
            
            if (elapsedMs > delayMs)
            {
                // Cooling starts only after the delay. For example, with 1500 ms elapsed, a 500 ms
                // delay and a rate of 1.0 per second, the temperature drops by 1.0.
                ulong coolingTimeMs = elapsedMs - delayMs;

                m_temp = Math.Max(m_temp - m_coolDownRate * (coolingTimeMs * 0.001), 0.0);
            }

            double val = m_temp;

            // Throttling uses the temperature from before this call is added. With an increment of
            // 0.01 and no cooling, 100 calls reach 1.0 and the 101st call is throttled.
            bool bThrottle = val >= 1.0;
            
            // Capped at 1.0, so after a burst the cooling time is bounded by the delay plus 1.0
            // divided by the rate.
            m_temp = Math.Min(m_heatUpAmount + val, 1.0);

            return bThrottle;
        }


        //==============================================================================
        public override void ResetState()
        {
            // While the temp will naturally go down over time, it also needs to be reset
            // when there are changes to the registration.  Since there is a chance the
            // callbacks have completely stopped flowing (e.g. due to unsubscriptions),
            // it needs to be reset right away.

            m_prevTickCount = 0;
            // Zeroing both fields means the next call is never throttled.
            m_temp = 0.0;
        }
    }
}
