using OpenHardwareMonitor.Hardware;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib {
    /// <inheritdoc />
    /// <summary>
    ///     An interface to Fpp Fanspeed sensors which will use a supplied warning level and error level
    ///     to create notification.
    /// </summary>
    public class FanspeedSensorReader : SensorReader {
        protected NotificationStrings m_fanspeedMessages;
        public System.EventHandler<NetworkTypes.MsgEventArgs> m_messageEventHandler;

        /// <summary> Create a fanspeed reader for the supplied name with specified warning and error level. </summary>
        /// <param name="name">Name of sensor.  Usually Fan1, Fan2.</param>
        /// <param name="warningThreshold">A Fanspeed sensor value below which a WARNING should be present</param>
        /// <param name="errorThreshold">A Fanspeed sensor value below which an ERROR should be present</param>
        public FanspeedSensorReader(string name, float warningThreshold = 300f, float errorThreshold = 1f)
            : base(HardwareType.SuperIO, SensorType.Fan, name) {

            m_description = "Fanspeed";
            m_fanspeedMessages = new NotificationStrings {
                { NotificationSeverity.Normal, m_name + " Fanspeed is normal" },
                { NotificationSeverity.Warning, m_name + " Fanspeed is low" },
                { NotificationSeverity.Error, m_name + " Fan has stopped" },
            };
            // Fan speed is bad when low, so it uses low-value levels. With the defaults, below 300
            // is Warning and below 1 is Error.
            LowValueNotificationLevels voltageNotificationLevels = new LowValueNotificationLevels(warningThreshold, errorThreshold);

            // The notifiers get separate filter instances, because each filter keeps its own frame
            // buffer and timing state.
            StatusMessageNotifier statusMessageNotifier = new StatusMessageNotifier(new System.Collections.Generic.List<NotificationFilter> {
                new FrameNotificationFilter(FrameOperation.Mean),
                new QuietingNotificationFilter(180)
            }, m_fanspeedMessages);

            LogHardwareHealthNotifier logHardwareHealthNotifier = new LogHardwareHealthNotifier(new System.Collections.Generic.List<NotificationFilter> {
                new FrameNotificationFilter(FrameOperation.Mean),
                new QuietingNotificationFilter(60)
            }, m_fanspeedMessages);

            System.Collections.Generic.List<HardwareHealthNotifier> notifiers = new System.Collections.Generic.List<HardwareHealthNotifier> {
                statusMessageNotifier, logHardwareHealthNotifier
            };

            // Forwards status messages to this reader's subscribers, with this reader as the
            // sender. The handler is read at call time, so subscribers added later still receive
            // events.
            statusMessageNotifier.m_messageEventHandler += (__, e) => m_messageEventHandler?.Invoke(this, e);
            SetNotification(voltageNotificationLevels, notifiers);
        }
    }
}
