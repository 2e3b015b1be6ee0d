using OpenHardwareMonitor.Hardware;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib {
    /// <inheritdoc />
    /// <summary>
    ///     An interface to Fpp voltage sensors which will use a supplied warning level and error level
    ///     to create notification.
    /// </summary>
    public class VoltageSensorReader : SensorReader {
        protected NotificationStrings m_voltageMessages;
        public System.EventHandler<MsgEventArgs> m_messageEventHandler;

        /// <summary> Create a voltage reader for the supplied name with specified warning and error level. </summary>
        /// <param name="name">Name of sensor.  Usually 12V, 3.3V, 5V.</param>
        /// <param name="warningThreshold">A voltage value below which a WARNING should be present</param>
        /// <param name="errorThreshold">A voltage value below which an ERROR should be present</param>
        public VoltageSensorReader(string name, float warningThreshold, float errorThreshold) : base(HardwareType.SuperIO, SensorType.Voltage, name) {
            m_description = "Voltage";
            m_voltageMessages = new NotificationStrings {
                { NotificationSeverity.Normal, m_name + " voltage is good" },
                { NotificationSeverity.Warning, m_name + " voltage is low" },
                { NotificationSeverity.Error, m_name + " voltage is low" },
            };

            // Voltage is bad when low. Warning and Error share the same message text, so only the
            // severity tells them apart.
            var voltageNotificationLevels = new LowValueNotificationLevels(warningThreshold, errorThreshold);

            // The status message filters quiet repeats for 180 s, while the log filters do so for
            // 60 s.
            StatusMessageNotifier statusMessageNotifier = new StatusMessageNotifier(new System.Collections.Generic.List<NotificationFilter> {
                new FrameNotificationFilter(FrameOperation.Mean),
                new HysteresisNotificationFilter(),
                new QuietingNotificationFilter(180)
            }, m_voltageMessages);

            LogHardwareHealthNotifier logHardwareHealthNotifier = new LogHardwareHealthNotifier(new System.Collections.Generic.List<NotificationFilter> {
                new FrameNotificationFilter(FrameOperation.Mean),
                new HysteresisNotificationFilter(),
                new QuietingNotificationFilter(60)
            }, m_voltageMessages);

            System.Collections.Generic.List<HardwareHealthNotifier>notifiers = new System.Collections.Generic.List<HardwareHealthNotifier> {
                statusMessageNotifier, logHardwareHealthNotifier
            };

            // Re-raises status messages from this reader. The log notifier is not wired to the
            // event.
            statusMessageNotifier.m_messageEventHandler += (__, e) => m_messageEventHandler?.Invoke(this, e);
            SetNotification(voltageNotificationLevels, notifiers);
        }
    }
}
