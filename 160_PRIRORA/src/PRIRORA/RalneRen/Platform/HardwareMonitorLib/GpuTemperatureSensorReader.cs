using OpenHardwareMonitor.Hardware;
using System;
using System.Collections.Generic;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib {
    /// <inheritdoc />
    /// <summary>
    ///     An interface to GPU Temperature sensors which will use a supplied warning level and error level
    ///     to create notifications.
    /// </summary>
    public class GpuTemperatureSensorReader : SensorReader {
        protected NotificationStrings m_cpuTempMessages;
        public System.EventHandler<NetworkTypes.MsgEventArgs> m_messageEventHandler;


        /// <summary>Create a temperature reader for the GPU with specified warning and error level. </summary>
        /// <param name="warningThreshold">A temperature value above which a WARNING should be present</param>
        /// <param name="errorThreshold">A temperature value above which an ERROR should be present</param>
        public GpuTemperatureSensorReader(float warningThreshold, float errorThreshold)
            : base(HardwareType.GpuAti, SensorType.Temperature, null) {

            m_description = "GPU Temperature";

            m_cpuTempMessages = new NotificationStrings {
                { NotificationSeverity.Normal, "GPU temperature is normal" },
                { NotificationSeverity.Warning, "GPU temperature is high" },
                { NotificationSeverity.Error, "GPU temperature is very high" },
            };

            HighValueNotificationLevels cpuNotificationLevels = new HighValueNotificationLevels(warningThreshold, errorThreshold);

            // This uses Max, not Mean, so a single hot GPU sensor sets the severity of the whole
            // frame.
            LogHardwareHealthNotifier logHardwareHealthNotifier = new LogHardwareHealthNotifier(new List<NotificationFilter> {
                new FrameNotificationFilter(FrameOperation.Max),
                new HysteresisNotificationFilter(),
                new QuietingNotificationFilter(60)
            }, m_cpuTempMessages);

            // The GPU has only a log notifier, so it never produces status messages.
            List<HardwareHealthNotifier> notifiers = new List<HardwareHealthNotifier> {
                logHardwareHealthNotifier
            };

            SetNotification(cpuNotificationLevels, notifiers);
        }
    }
}
