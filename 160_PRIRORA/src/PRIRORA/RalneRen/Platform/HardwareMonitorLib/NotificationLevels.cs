namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib {
    /// <summary> Abstract class for supplying a Severity level for a sensor reading with hysteresis. </summary>
    public abstract class NotificationLevels {
        /// <summary>
        /// Get Severity level associated with the supplied value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public abstract NotificationSeverity Severity(float value);

        /// <summary>
        /// This returns the new severity given the previous state. A state changes only when the
        /// value passes a threshold by an extra margin. Low-is-bad levels escalate to Error as soon as the
        /// value falls below the error threshold.
        /// </summary>
        public abstract NotificationSeverity SeverityHysteresis(float value, NotificationSeverity state, float hysteresisFactor);
    }

    /// <summary>
    /// Higher values are worse. This expects errorThreshold to be above warningThreshold, or else
    /// the hysteresis margin turns negative.
    /// </summary>
    public class HighValueNotificationLevels : NotificationLevels {
        private readonly float m_warningThreshold;
        private readonly float m_errorThreshold;

        /// <summary>
        /// Supply warning and error thresholds to use to determine Severity
        /// </summary>
        /// <param name="warningThreshold"></param>
        /// <param name="errorThreshold"></param>
        public HighValueNotificationLevels(float warningThreshold, float errorThreshold) {
            m_warningThreshold = warningThreshold;
            m_errorThreshold = errorThreshold;
        }
        /// <summary>
        /// Evaluate the value and return Error or Warning if above the warning and thresholds.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override NotificationSeverity Severity(float value) {
            if (value > m_errorThreshold) {
                return NotificationSeverity.Error;
            }
            return value > m_warningThreshold ? NotificationSeverity.Warning : NotificationSeverity.Normal;
        }

        public override NotificationSeverity SeverityHysteresis(float value, NotificationSeverity state, float hysteresisFactor) {
            var severity = state;
            // The margin is a fraction of the gap between the thresholds. For example, warning 70
            // and error 90 with factor 0.2 give (90-70)*0.2 = 4.
            var hysteresisLevel = (m_errorThreshold - m_warningThreshold) * hysteresisFactor;

            switch (state) {
                case NotificationSeverity.Error:
                    // The two checks run in sequence, so Error can drop straight to Normal. With
                    // 70/90/0.2 a value of 85.9 gives Warning, and 65.9 gives Normal.
                    if (value < m_errorThreshold - hysteresisLevel) {
                        severity = NotificationSeverity.Warning;
                    }
                    if (value < m_warningThreshold - hysteresisLevel) {
                        severity = NotificationSeverity.Normal;
                    }
                    break;

                case NotificationSeverity.Warning:
                    // From Warning, the value must go above 94 to escalate or below 66 to clear,
                    // using the example margin of 4.
                    if (value > m_errorThreshold + hysteresisLevel) {
                        severity = NotificationSeverity.Error;
                    } else if (value < m_warningThreshold - hysteresisLevel) {
                        severity = NotificationSeverity.Normal;
                    }
                    break;

                case NotificationSeverity.Normal:
                    // The Error check runs second so that it overrides Warning, letting Normal
                    // jump straight to Error above 94.
                    if (value > m_warningThreshold + hysteresisLevel) {
                        severity = NotificationSeverity.Warning;
                    }
                    if (value > m_errorThreshold + hysteresisLevel) {
                        severity = NotificationSeverity.Error;
                    }
                    break;
            }

            return severity;
        }
    }

    /// <summary>
    /// Lower values are worse. This expects warningThreshold to be above errorThreshold, so the
    /// margin stays positive.
    /// </summary>
    public class LowValueNotificationLevels : NotificationLevels {
        private readonly float m_warningThreshold;
        private readonly float m_errorThreshold;

        /// <summary>
        /// Supply warning and error thresholds to use to determine Severity
        /// </summary>
        /// <param name="warningThreshold"></param>
        /// <param name="errorThreshold"></param>
        public LowValueNotificationLevels(float warningThreshold, float errorThreshold) {
            m_warningThreshold = warningThreshold;
            m_errorThreshold = errorThreshold;
        }

        /// <summary>
        /// Evaluate the value and return Error or Warning or Normal if below the warning and thresholds.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override NotificationSeverity Severity(float value) {
            if (value < m_errorThreshold) {
                return NotificationSeverity.Error;
            }
            return value < m_warningThreshold ? NotificationSeverity.Warning : NotificationSeverity.Normal;
        }

        public override NotificationSeverity SeverityHysteresis(float value, NotificationSeverity state, float hysteresisFactor) {
            var severity = state;
            // For example, warning 300 and error 1 with factor 0.2 give (300-1)*0.2 = 59.8.
            var hysteresisLevel = (m_warningThreshold - m_errorThreshold) * hysteresisFactor;

            switch (state) {
                case NotificationSeverity.Error:
                    // Recovery runs in sequence: from Error, a value above 60.8 gives Warning, and
                    // a value above 359.8 gives Normal.
                    if (value > m_errorThreshold + hysteresisLevel) {
                        severity = NotificationSeverity.Warning;
                    }
                    if (value > m_warningThreshold + hysteresisLevel) {
                        severity = NotificationSeverity.Normal;
                    }
                    break;

                case NotificationSeverity.Warning:
                    // From Warning, the value must fall below the error threshold of 1 to escalate,
                    // or rise above 359.8 to clear, using the example margin of 59.8.
                    if (value < m_errorThreshold) {
                        severity = NotificationSeverity.Error;
                    } else if (value > m_warningThreshold + hysteresisLevel) {
                        severity = NotificationSeverity.Normal;
                    }

                    break;

                case NotificationSeverity.Normal:
                    if (value < m_warningThreshold - hysteresisLevel) {
                        severity = NotificationSeverity.Warning;
                    }
                    // Checked after the Warning test so that Error takes priority when both limits
                    // are crossed.
                    if (value < m_errorThreshold) {
                        severity = NotificationSeverity.Error;
                    }
                    break;
            }

            return severity;
        }
    }
}
