using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
    /// <inheritdoc />
    /// <summary>
    /// This filter uses buffering to filter notifications until a severity exceeds the specified percentage
    /// threshold over the period of buffering.  For example, using duration of 20s and percentageMinimum of 80.0f
    /// means that the filter "triggers" whenever Severity is above the specified levels for an aggregate 16s.  This
    /// allows the system to filter out temporary spikes in sensors but still respond to STEADY elevation above a particular
    /// threshold.
    /// The filter is very similar in spirit to an Area Under the Curve constraint, and might be easily changed to that
    /// mathematical constraint via a different IsAboveTrigger function.
    /// </summary>
    public class SustainedSeverityNotificationFilter : NotificationFilter
    {
        /// <summary>
        /// Holds one severity per input reading. After the first window has elapsed, each new input
        /// dequeues one old entry, so the count stays fixed and tracks readings, not time.
        /// </summary>
        private readonly Queue<NotificationSeverity> m_severityQueue = new Queue<NotificationSeverity>();
        private readonly float m_percentageMinimum;
        private readonly TimeSpan m_windowDuration;
        /// <summary>
        /// This is set on the first input and is never moved afterwards.
        /// </summary>
        private DateTime? m_windowStart;


        /// <summary>
        /// Create an instance of SustainedSeverityNotificationFilter
        /// </summary>
        /// <param name="windowDuration">Window duration to use</param>
        /// <param name="percentageMinimum">Minimum percentage required to exceed Severity constraint defined in IsAboveTrigger</param>
        public SustainedSeverityNotificationFilter(TimeSpan windowDuration, float percentageMinimum)
        {
            this.m_percentageMinimum = percentageMinimum;
            this.m_windowDuration = windowDuration;
        }


        /// <inheritdoc />
        /// <summary>
        ///     Evaluate input to a Severity using the supplied notification levels and then buffer that Severity.
        ///     If the queue is over the window, then evaluate the buffered Severities.
        ///     If over the window, output the highest supplied severity which percentage of queue >= percentageMinimum
        ///     Otherwise, output Severity.NORMAL
        /// </summary>
        /// <param name="frameEnd"></param>
        /// <param name="sensorReading"></param>
        /// <returns></returns>
        public override SensorReading InputValue(bool frameEnd, SensorReading sensorReading)
        {
            if (sensorReading == null) {
                return null;
            }
            var sensorType = sensorReading.SensorType;
            var notificationLevels = sensorReading.NotificationLevels;
            var value = sensorReading.Value;

            // The severity is recomputed from the value, so severities set by upstream filters,
            // including hysteresis, are discarded here.
            var severity = notificationLevels.Severity(value);
            // This uses DateTime.Now, which is local wall-clock time. A clock change can shorten
            // or lengthen the first window.
            var now = DateTime.Now;
            m_severityQueue.Enqueue(severity);
            if (m_windowStart == null) {
                m_windowStart = now;
            }

            // Until the first window has elapsed, the output is always Normal, and every reading
            // is kept to fill the buffer.
            if (now > m_windowStart + m_windowDuration) {
                m_severityQueue.Dequeue();
            } else {
                return new SensorReading(sensorType, notificationLevels, value, NotificationSeverity.Normal);
            }

            NotificationSeverity maxSeverity = NotificationSeverity.Normal;

            // Enum.GetValues returns the values in ascending order, so the last severity that
            // meets the percentage wins. Normal always reaches 100%.
            foreach (NotificationSeverity sev in Enum.GetValues(typeof (NotificationSeverity))) {

                NotificationSeverity selectedSeverity = sev;
                // This is the share of buffered entries at or above sev. For example, 9 Warning or
                // worse out of 10 gives 90%, which passes an 85% minimum.
                var percent = (float) m_severityQueue.Where(val => val >= selectedSeverity).Count() / m_severityQueue.Count * 100;
                if (percent >= m_percentageMinimum) {
                    maxSeverity = sev;
                }
            }
            return new SensorReading(sensorType, notificationLevels, value, maxSeverity);
        }
    }
}
