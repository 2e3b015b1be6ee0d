/*
 * Holds one sensor value together with its sensor type, the NotificationLevels used to grade it,
 * and a severity; notification filters take these in and return them.
 */
using OpenHardwareMonitor.Hardware;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib {
    public class SensorReading {
        private SensorType m_sensortype;
        private NotificationLevels m_notificationLevels;
        private float m_value;
        private NotificationSeverity m_severity;

        public SensorReading(SensorType sensorType, NotificationLevels notificationLevels, float value, NotificationSeverity severity) {
            NotificationLevels = notificationLevels;
            SensorType = sensorType;
            Value = value;
            Severity = severity;
        }

        public SensorType SensorType { get { return m_sensortype; } private set { m_sensortype = value; } }
        public NotificationLevels NotificationLevels { get { return m_notificationLevels; } private set { m_notificationLevels = value; } }
        public float Value { get { return m_value; } private set { m_value = value; } }

        /// <summary>
        /// Only Severity has a public setter, so it can change after construction while type,
        /// levels and value stay as the constructor set them.
        /// </summary>
        public NotificationSeverity Severity { get { return m_severity; } set { m_severity = value; } }
    }
}
