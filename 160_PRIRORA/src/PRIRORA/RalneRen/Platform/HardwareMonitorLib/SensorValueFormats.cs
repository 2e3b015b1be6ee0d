/*
 * Holds a composite format string per sensor type, used to render reading values.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using System.Collections.Generic;
	using OpenHardwareMonitor.Hardware;
	
	public class SensorValueFormats : Dictionary<SensorType, string>
	{
        private string defaultFormat = "{0}";

		public SensorValueFormats()
		{
			this.Add(SensorType.Temperature, "{0:0.00}C");
			this.Add(SensorType.Fan, "{0:0}RPM");
			this.Add(SensorType.Voltage, "{0:0.00}V");
			this.Add(SensorType.Power, "{0:0.00}W");
		}
		
		/// <summary>
		/// Types without an entry, such as Load, fall back to "{0}"; for example, Temperature
		/// 71.456 renders as "71.46C".
		/// </summary>
		public string GetValueOrDefault(SensorType key)
		{
			string value;
			return this.TryGetValue(key, out value) ? value : this.defaultFormat;
		}
	}
}
