namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib {
    /// <inheritdoc />
    /// <summary>
    ///     Filter which implements hysteresis in the severity reduction of a sensor reading
    ///     to prevent only WARNING or ERROR level sensor readings from rapidly changing Severity.
    /// </summary>
    public class HysteresisNotificationFilter : NotificationFilter {
        /// <summary>
        /// This starts at the enum default and then holds the last severity returned. Each
        /// reading's result becomes the state used for the next reading.
        /// </summary>
        private NotificationSeverity m_lastSentSeverity;
        private readonly float m_hysteresisFactor;

        public HysteresisNotificationFilter(float hysteresisFactor = 0.2f) {
            m_hysteresisFactor = hysteresisFactor;
        }

        /// <inheritdoc />
        /// <summary>
        /// Pass <see cref="SensorReading"/> to a notification level to get severity.
        /// If the severity is not increasing, apply hysteresis
        /// </summary>
        /// <param name="frameEnd"></param>
        /// <param name="sensorReading"></param>
        /// <returns></returns>
        public override SensorReading InputValue(bool frameEnd, SensorReading sensorReading) {
            if (sensorReading == null) {
                return null;
            }

            var sensorType = sensorReading.SensorType;
            var notificationLevels = sensorReading.NotificationLevels;
            var value = sensorReading.Value;

            // The severity carried in the incoming reading is ignored. Only the raw value and the
            // previous state decide the output.
            m_lastSentSeverity = notificationLevels.SeverityHysteresis(value, m_lastSentSeverity, m_hysteresisFactor);

            return new SensorReading(sensorType, notificationLevels, value, m_lastSentSeverity);
        }
    }
}
