using System;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
    /// <summary> Notification filter which quiets severity transition below a supplied interval. </summary>
    public class QuietingNotificationFilter : NotificationFilter
    {
        private readonly int m_intervalLengthMilliSeconds;
        private NotificationSeverity m_lastSentSeverity;
        /// <summary>
        /// This starts at 0, so the first repeated non-Normal severity right after startup depends
        /// on the current tick count.
        /// </summary>
        private int m_lastSentTimeTick;

        public QuietingNotificationFilter(int intervalNumSeconds = 180)
        {
            // The interval is given in seconds and stored as milliseconds, so the default of 180
            // gives 180000.
            m_intervalLengthMilliSeconds = intervalNumSeconds * 1000;
        }


        /// <summary>
        /// Input sensorReading into quiet processor.  If this is the first input or
        /// the severity of this reading is different than the last, then reset the lastSeverity.
        /// If this severity isn't different, then evaluate the time between now and the lastSeverity.
        /// If the time since last SEVERITY transition is above the interval, then reset lastSeverity.
        /// Otherwise, output a NULL result.
        /// </summary>
        /// <param name="frameEnd"></param>
        /// <param name="sensorReading"></param>
        /// <returns></returns>
        public override SensorReading InputValue(bool frameEnd, SensorReading sensorReading)
        {
            if (sensorReading == null) {
                return null;
            }

            // Environment.TickCount wraps after about 24.9 days. The int subtraction still gives
            // the right elapsed time across a single wrap.
            int curTime = Environment.TickCount;

            if (sensorReading.Severity == m_lastSentSeverity)
            {
                // A repeated non-Normal severity is sent again only once the interval has passed.
                // A repeated Normal (0 or below) is always suppressed.
                if (curTime - m_lastSentTimeTick < m_intervalLengthMilliSeconds
                    || sensorReading.Severity <= 0) //Dont't let OK Severity quiet
                {
                    return null;
                }
            }

            m_lastSentTimeTick = curTime;
            m_lastSentSeverity = sensorReading.Severity;
            return sensorReading;
        }
    }
}
