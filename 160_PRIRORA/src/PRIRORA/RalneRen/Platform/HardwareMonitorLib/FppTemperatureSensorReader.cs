using OpenHardwareMonitor.Hardware;
using System;
using System.Collections.Generic;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib {
    /// <inheritdoc />
    /// <summary>
    ///     An interface to Fpp CPU Temperature sensors which will use a supplied warning level and error level
    ///     to create notifications.
    /// </summary>
    public class FppTemperatureSensorReader : SensorReader {
        protected NotificationStrings m_cpuTempMessages;
        public System.EventHandler<NetworkTypes.MsgEventArgs> m_messageEventHandler;


        /// <summary>Create a temperature reader for the FPP CPU with specified warning and error level. </summary>
        /// <param name="warningThreshold">A temperature value above which a WARNING should be present</param>
        /// <param name="errorThreshold">A temperature value above which an ERROR should be present</param>
        public FppTemperatureSensorReader(float warningThreshold, float errorThreshold)
            : base(HardwareType.CPU, SensorType.Temperature, null) {

            m_description = "FPP CPU Temperature";

            m_cpuTempMessages = new NotificationStrings {
                { NotificationSeverity.Normal, "FPP temperature is normal" },
                { NotificationSeverity.Warning, "Elevated FPP temperature" },
                { NotificationSeverity.Error, "FPP temperature is high" },
            };

            HighValueNotificationLevels cpuNotificationLevels = new HighValueNotificationLevels(warningThreshold, errorThreshold);

            // Only the status message path applies the sustained filter. A 10 minute window at 85%
            // means about 8.5 minutes at a level before it is reported.
            TemperedStatusMessageNotifier statusMessageNotifier = new TemperedStatusMessageNotifier(new List<NotificationFilter> {
                new FrameNotificationFilter(FrameOperation.Mean),
                new HysteresisNotificationFilter(),
                new SustainedSeverityNotificationFilter(TimeSpan.FromMinutes(10), 85.0f),
                new QuietingNotificationFilter(180)
            }, m_cpuTempMessages);

            // The health log skips the sustained filter, so it records changes sooner than the
            // status messages do.
            LogHardwareHealthNotifier logHardwareHealthNotifier = new LogHardwareHealthNotifier(new List<NotificationFilter> {
                new FrameNotificationFilter(FrameOperation.Mean),
                new HysteresisNotificationFilter(),
                new QuietingNotificationFilter(60)
            }, m_cpuTempMessages);

            List<HardwareHealthNotifier> notifiers = new List<HardwareHealthNotifier> {
                statusMessageNotifier, logHardwareHealthNotifier
            };

            statusMessageNotifier.m_messageEventHandler += (__, e) => m_messageEventHandler?.Invoke(this, e);
            SetNotification(cpuNotificationLevels, notifiers);
        }
    }
}
