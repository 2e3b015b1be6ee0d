using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
    /// <inheritdoc />
    /// <summary>
    ///     This filter groups sensor readings together in "frames" of unknown length and applies the requested
    ///     <see cref="T:PRIRORA.RalneRen.Platform.HardwareMonitorLib.FrameOperation" /> to find a value representing the readings in each
    ///     frame.  It will then pass the result to downstream filters.  Note that all notification filters downstream
    ///     from a frame filter will effectively shift to a level of "frames"; each frame is treated as an atomic value.
    ///     <para />
    ///     For example:  averaging values by frame and then applying <see cref="T:PRIRORA.RalneRen.Platform.HardwareMonitorLib.SustainedSeverityNotificationFilter" />
    ///     will mean "Has the average sensor frame been at WARNING or ERROR Severity during this time period".
    /// </summary>
    public class FrameNotificationFilter : NotificationFilter
    {
        /// <summary>
        /// Buffers the readings of the current frame. It is cleared only after a successful
        /// aggregation, so a frame rejected below stays buffered and merges into the next one.
        /// </summary>
        private readonly List<SensorReading> m_frameSet = new List<SensorReading>();
        private readonly FrameOperation m_operation;
        private readonly object m_sync = new object();

        /// <summary>
        ///     Create a FrameSensorFilter using <see cref="T:PRIRORA.RalneRen.Platform.HardwareMonitorLib.FrameOperation" /> parameter.
        /// </summary>
        /// <param name="operation">Operation to perform on frames</param>
        public FrameNotificationFilter(FrameOperation operation)
        {
            m_operation = operation;
        }

        /// <inheritdoc />
        /// <summary>
        ///     Add one sensor reading to the class storage.  If not frameEnd, then do nothing
        ///     If frameEnd is true, then process all the stored sensor readings and apply the operation.
        ///     The result will be passed on to the next notification processor
        ///     When done, clear the storage.
        /// </summary>
        /// <param name="frameEnd">True if this is the end of the frame</param>
        /// <param name="sensorReading"></param>
        /// <returns>Result of operation</returns>
        public override SensorReading InputValue(bool frameEnd, SensorReading sensorReading)
        {
            if (sensorReading == null)
            {
                return null;
            }

            // The lock keeps the add, the aggregation and the clear as one step when several
            // threads feed the same filter.
            lock (m_sync)
            {
                m_frameSet.Add(sensorReading);

                // Readings before the frame end produce no output, so downstream filters see one
                // value per frame.
                if (!frameEnd)
                {
                    return null;
                }

                // First() is safe here because the current reading was just added, so the set is
                // never empty.
                var type = m_frameSet.First().SensorType;
                if (m_frameSet.Any(reading => reading.SensorType != type))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Invalid frame: inconsistent SensorTypes");
                    return null;
                }

                var warningLevels = m_frameSet.First().NotificationLevels;
                // This compares NotificationLevels by reference, so each reading must carry the
                // same levels instance, not just an equal one.
                if (m_frameSet.Any(reading => reading.NotificationLevels != warningLevels))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Invalid frame: inconsistent NotificationLevels");
                    return null;
                }

                float value;
                switch (m_operation)
                {
                    case FrameOperation.Min:
                        value = m_frameSet.Min(readingValue => readingValue.Value);
                        break;

                    case FrameOperation.Max:
                        value = m_frameSet.Max(readingValue => readingValue.Value);
                        break;

                    case FrameOperation.Mean:
                        // The mean is the float sum divided by the count. For example, readings
                        // 1000, 1200 and 1400 give 3600 / 3 = 1200.
                        value = m_frameSet.Sum(readingValue => readingValue.Value) / m_frameSet.Count;
                        break;

                    default:
                        throw new InvalidOperationException(string.Format("The FrameOperation {0} is not supported", m_operation));
                }

                m_frameSet.Clear();

                // The severity is computed again from the aggregated value, because the severities
                // of the single readings no longer apply to it.
                var severity = warningLevels.Severity(value);

                return new SensorReading(type, warningLevels, value, severity);
            }
        }
    }
}
