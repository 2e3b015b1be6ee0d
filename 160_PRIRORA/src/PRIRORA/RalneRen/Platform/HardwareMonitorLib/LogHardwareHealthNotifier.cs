/*
 * Writes each reading that passes the filters to the trace log. The trace level matches the
 * reading's severity, and the line holds the severity's message followed by the value formatted
 * for its sensor type.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using Severity;
	
	public class LogHardwareHealthNotifier : HardwareHealthNotifier
	{
		private readonly NotificationStrings messages;
		
		public LogHardwareHealthNotifier(List<NotificationFilter> filters, NotificationStrings messages) : base (filters)
		{
			this.messages = messages;
		}

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LogHardwareHealthNotifier", SourceLevels.Information);

		/// <summary>
		/// The message and the format are joined into a single format string, and the value fills
		/// {0}. For example, Warning with "CPU hot" and 91.456 gives "CPU hot: 91.46C". A severity
		/// missing from messages makes the dictionary indexer throw.
		/// </summary>
		protected override void Notify(SensorReading sensorReading)
		{
			float value = sensorReading.Value;
			string format = new SensorValueFormats().GetValueOrDefault(sensorReading.SensorType);
			NotificationSeverity severityLevel = sensorReading.Severity;
			switch( severityLevel )
			{
				case NotificationSeverity.Normal :
					s_trace.TraceEvent(
						TraceEventType.Information, 
						0,
						this.messages[severityLevel] + ": " + format, value);
					break;
					
				case NotificationSeverity.Warning :
					s_trace.TraceEvent(
						TraceEventType.Warning, 
						0,
						this.messages[severityLevel] + ": " + format, value);
					break;
					
				case NotificationSeverity.Error :
					s_trace.TraceEvent(
						TraceEventType.Error, 
						0,
						this.messages[severityLevel] + ": " + format, value);
					break;

				// No traces for this severity level
				default :
					break;
			}
		}
	}
}
