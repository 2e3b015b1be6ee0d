namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Throttles bursts of repeated log lines: each call heats the throttler by warningTime (capped at 1.0) and a
    ///     call is throttled while the heat is at 1.0. Once maxTimeMs has passed since the previous call the heat cools
    ///     by cooldownTime per second for the time beyond it.
    /// </summary>
    public class HotThrottler : IThrottles
    {
        private readonly double m_heatUpAmount;
        private readonly ulong m_coolDownDelayMs;
        private readonly double m_coolDownRate;
        private readonly object m_lock = new object();
        private ulong m_prevTickCount;
        private double m_temp;

        public HotThrottler(double warningTime, uint maxTimeMs, double cooldownTime)
        {
            m_heatUpAmount = warningTime;
            m_coolDownDelayMs = maxTimeMs;
            m_coolDownRate = cooldownTime;
        }

        public bool ShouldThrottle()
        {
            lock (m_lock)
            {
                ulong tickCount = EnvironmentEx.TickCount64;
                ulong elapsedMs = tickCount - m_prevTickCount;
                m_prevTickCount = tickCount;

                if (elapsedMs > m_coolDownDelayMs)
                    m_temp = System.Math.Max(m_temp - m_coolDownRate * ((elapsedMs - m_coolDownDelayMs) * 0.001), 0.0);

                bool throttle = m_temp >= 1.0;
                m_temp = System.Math.Min(m_temp + m_heatUpAmount, 1.0);
                return throttle;
            }
        }

        /// <summary>Cools the throttler at once: the next call passes.</summary>
        public void ResetState()
        {
            lock (m_lock)
            {
                m_prevTickCount = 0;
                m_temp = 0.0;
            }
        }
    }
}
