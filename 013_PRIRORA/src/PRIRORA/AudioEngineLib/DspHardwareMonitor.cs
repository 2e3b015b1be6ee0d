/*
 * Turns DSP CPU temperature reports for one connection into status-bar messages and log entries.
 * The constructor builds two notifiers with the same severity texts and similar filter chains that
 * differ in their quieting value. It then subscribes to temperature events from a
 * DspHardwareMonitorMessageHandler created on the connection. Each report feeds every temperature
 * to both notifiers, with severity taken from one shared LowValueNotificationLevels instance.
 */
using AudioEngine;
using PRIRORA.AudioEngineLib;

namespace PRIRORA.AudioEngineLib
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using OpenHardwareMonitor.Hardware;
    using PRIRORA.RalneRen.Platform.HardwareMonitorLib;
    using PRIRORA.StatusBarLib;

    public class DspHardwareMonitor
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspHardwareMonitor");
        private List<HardwareHealthNotifier> hardwareHealthNotifiers;
        private NotificationLevels notificationLevels;

        public DspHardwareMonitor(Connection connection)
        {
            var displayName = connection.DisplayName;

            // The connection's display name prefixes each text, so messages from different DSPs
            // can be told apart.
            var notificationStrings = new NotificationStrings
            {
                {NotificationSeverity.Normal, displayName + " temperature is normal"},
                {NotificationSeverity.Warning, displayName + " temperature is high"},
                {NotificationSeverity.Error, displayName + " temperature is very high"}
            };

            // The filters are a frame mean, a 0.2 hysteresis and a quieting value of 180, computed
            // as (int)(3.0 * 60). The log notifier below uses 60 instead.
            var statusMessageNotifier = new StatusMessageNotifier(
                new List<NotificationFilter>
                {
                    new FrameNotificationFilter(FrameOperation.Mean),
                    new HysteresisNotificationFilter(0.2f),
                    new QuietingNotificationFilter((int) (3.0 * 60))
                },
                notificationStrings);

            // Only this notifier is wired to the status bar, through OnNotification.
            statusMessageNotifier.m_messageEventHandler += this.OnNotification;

            var logHardwareHealthNotifier = new LogHardwareHealthNotifier(
                new List<NotificationFilter>
                {
                    new FrameNotificationFilter(FrameOperation.Mean),
                    new HysteresisNotificationFilter(0.2f),
                    new QuietingNotificationFilter((int) (60))
                },
                notificationStrings);

            this.hardwareHealthNotifiers =
                new List<HardwareHealthNotifier> {statusMessageNotifier, logHardwareHealthNotifier};
            this.notificationLevels = new LowValueNotificationLevels(20, 10);

            //subscribe to hardware monitor messages from the DSP
            DspHardwareMonitorMessageHandler hardwareMonitorMessageHandler =
                new DspHardwareMonitorMessageHandler(connection);
            hardwareMonitorMessageHandler.DspCpuTempsRecvd += this.OnDspCpuTempsRecvd;
        }

        private void OnNotification(object sender, MsgEventArgs e)
        {
            StatusBar.SendMessage(e);
        }

        /// <summary>
        /// Called when we receive DSP CPU temperatures.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Additional event information.</param>
        private void OnDspCpuTempsRecvd(object sender, System.EventArgs e)
        {
            // Events that are not IntFloatDictionaryValueEventArgs are logged and ignored.
            IntFloatDictionaryValueEventArgs eventArgs = e as IntFloatDictionaryValueEventArgs;

            if (eventArgs == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OnDspCpuTempsRecvd: Parameter cast is null");

                return;
            }

            int count = 0;
            // Only the temperature values are used; the dictionary keys are not.
            foreach (KeyValuePair<int, float> keyValuePair in eventArgs.IntFloatDictionaryValue)
            {
                foreach (var healthNotifier in this.hardwareHealthNotifiers)
                {
                    var severity = this.notificationLevels.Severity(keyValuePair.Value);
                    var sensorReading = new SensorReading(SensorType.Temperature, this.notificationLevels, keyValuePair.Value, severity);
                    // count advances once per sensor, not once per notifier. So lastSensor is true
                    // only for the final dictionary entry, for both notifiers; with three
                    // temperatures, only the third pass sets it.
                    bool lastSensor = count == eventArgs.IntFloatDictionaryValue.Count - 1;
                    healthNotifier.Update(lastSensor, sensorReading);
                }
                count++;
            }
        }
    }
}
