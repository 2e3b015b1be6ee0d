/*
 * Base for the filters a HardwareHealthNotifier chains: InputValue returns the reading to pass on,
 * or null to stop it.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using Severity;

	public abstract class NotificationFilter
	{
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NotificationFilter");

		public abstract SensorReading InputValue(bool frameEnd, SensorReading sensorReading);
	}
}
