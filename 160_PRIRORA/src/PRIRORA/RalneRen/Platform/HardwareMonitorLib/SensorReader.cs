using System.Collections.Generic;
using OpenHardwareMonitor.Hardware;
using PRIRORA.Severity;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
    /// <summary> Base class for a SensorReader. This class will search for a sensor based on hardware and process severities of values.</summary>
    public class SensorReader
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SensorReader");

        protected readonly HardwareType? m_hardwareType;
        protected readonly SensorType? m_sensorType;
        protected readonly string m_name;
        protected string m_description = "";


        private NotificationLevels m_notificationLevels;
        private readonly List<ISensor> m_sensors = new List<ISensor>();
        private List<HardwareHealthNotifier> m_notifiers;


        /// <summary>
        /// Create SensorReader of type, name, with level and notifer for notifications
        /// </summary>
        /// <param name="hardwareType"></param>
        /// <param name="sensorType"></param>
        /// <param name="name"></param>
        public SensorReader(HardwareType? hardwareType, SensorType? sensorType, string name)
        {
            m_hardwareType = hardwareType;
            m_sensorType = sensorType;
            m_name = name;
        }


        /// <summary>
        /// Create SensorReader of type, name, with level and notifer for notifications
        /// </summary>
        /// <param name="hardwareType"></param>
        /// <param name="sensorType"></param>
        /// <param name="name"></param>
        /// <param name="notificationLevels"></param>
        /// <param name="notifiers"></param>
        public SensorReader(HardwareType? hardwareType, SensorType? sensorType, string name, NotificationLevels notificationLevels, List<HardwareHealthNotifier> notifiers)
            : this(hardwareType, sensorType, name)
        {
            m_notificationLevels = notificationLevels;
            m_notifiers = notifiers;

        }

        public void SetNotification(NotificationLevels notificationLevels, List<HardwareHealthNotifier> notifiers) {
            m_notificationLevels = notificationLevels;
            m_notifiers = notifiers;
        }

        /// <summary> Read list of sensors stored and create notifications, eventually. </summary>
        public void Update()
        {
            // Each notifier receives one call per sensor, and the last sensor's call ends the
            // frame. If there are no sensors, no frame is ever closed.
            for (var i = 0; i < m_sensors.Count; i++)
            {
                // This can return null for a sensor with no value. The frame filter then drops it,
                // but if it is the last sensor the frame is not closed.
                var sensorReading = OutputLogging(m_sensors[i], i);
                // This expects SetNotification to have run first, or m_notifiers is null and this
                // throws.
                foreach (HardwareHealthNotifier notifier in m_notifiers)
                {
                    notifier.Update(i==m_sensors.Count-1, sensorReading);
                }
            }
        }

        /// <summary>  Gets current sensor readings. </summary>
        /// <returns> The current readings. </returns>
        public List<SensorReading> GetCurrentReadings()
        {
            var readings = new List<SensorReading>();
            for (var i = 0; i < m_sensors.Count; i++)
            {
                // A null entry here means the sensor had no value, so the list keeps one slot per
                // sensor.
                var reading = OutputLogging(m_sensors[i], i);
                readings.Add(reading);
            }
            return readings;
        }


        private SensorReading OutputLogging(ISensor s, int n) {
            if (s.Value != null)
            {
                var value = (float)s.Value;

                var sensorType = s.SensorType;
                // This is the plain threshold severity, with no hysteresis. Filters downstream may
                // recompute it.
                var severity = m_notificationLevels.Severity(value);
                var sensorReading = new SensorReading(sensorType, m_notificationLevels, value, severity);
                var traceString = new SensorValueFormats().GetValueOrDefault(sensorType);

                // Argument {0} is the value, used by the format string taken from
                // SensorValueFormats; {1} is the label and {2} the sensor index.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("{1} {2}: " + traceString, value, Label, n));
                return sensorReading;
            }
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Sensor {0} has no value", s.Name);
            return null;
        }

        /// <summary> Find sensor using object specified by Name, HardwareType and SensorType </summary>
        /// <param name="computer"></param>
        public void FindSensorsAndAdd(Computer computer)
        {
            var sensorVisitor = new FindSensorsVisitor(m_name, m_sensorType, m_hardwareType);
            computer.Accept(sensorVisitor);

            if (sensorVisitor.Found.Count == 0)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Cannot find any sensors of type '{0}' in hardware '{1}' with the name of {2}", m_sensorType.ToString(), m_hardwareType.ToString(), m_name);
                return;
            }

            // Calling this again appends the same sensors a second time, which makes frames
            // larger.
            Sensors.AddRange(sensorVisitor.Found);
        }


        public void AddSensor(ISensor sensor)
        {
            m_sensors.Add(sensor);
        }


        public void RemoveSensor(ISensor sensor)
        {
            m_sensors.Remove(sensor);
        }

        public List<ISensor> Sensors {
            get { return m_sensors; }

        }
        public string Label
        {
            get
            {
                string spacer = "";
                // The space is added only when both parts are present. For example, "Voltage 12V",
                // or just "Voltage" when the name is null.
                if (!string.IsNullOrEmpty(m_name) && !string.IsNullOrEmpty(m_description))
                {
                    spacer = " ";
                }

                return m_description + spacer + m_name;
            }
        }
    }
}
