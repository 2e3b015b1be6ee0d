/*
 * Keeps a start count and the last computed duration, and converts counter differences into
 * seconds by dividing by Frequency. Start records the count, Duration is recomputed from a fresh
 * reading while running, and Stop freezes the value. Derived timers supply ReadCount and set
 * Frequency.
 */
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform
{
    #region Synopsis
    /// <summary>
    ///     SynopsiS:
    ///         Timer base class
    ///
    ///     Details:
    ///         Measures durations from a counter and its frequency, both supplied by derived timers.
    /// </summary>
    #endregion
    public abstract class WinTimer
    {
        private bool running = false;

        private long startCount;
        private double duration;
        private long frequency;

        /// <summary>
        /// The base constructor runs InitialiseFrequency, so an override executes before the
        /// derived constructor body and cannot rely on fields that body assigns.
        /// </summary>
        protected WinTimer()
        {
            Initialise();
        }

        public long Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        public double Duration
        {
            get
            {
                if (running == true)
                {
                    UpdateDuration();
                }
                return duration;
            }
        }

        protected abstract long ReadCount();

        // Implemented by derived timers, for which frequency
        // is diferent.
        protected abstract void InitialiseFrequency();

        private void UpdateDuration()
        {
            var count = ReadCount();
            // Example: with Frequency 1000, a start count of 5000 and a current count of 7500, the
            // result is 2500 / 1000 = 2.5 seconds. A Frequency of 0 makes the double division give
            // infinity or NaN rather than throw.
            duration = (double)(count - startCount) / (double)Frequency;
        }

        public void Initialise()
        {
            InitialiseFrequency();
        }

        public void Start()
        {
            duration = 0;
            startCount = ReadCount();
            running = true;
        }

        public void Stop()
        {
            UpdateDuration();
            running = false;
        }
    }
}
