/*
 * Holds four float thresholds and sorts a reading into one of five levels. GetLevel tests the high
 * thresholds before the low ones, so the first test that matches decides the level.
 */
namespace AudioEngine
{
    internal class AlarmThresholds
    {
		public AlarmThresholds()
		{
		}

		public float HighAlarm
		{
			get
			{
				return this.highAlarm;
			}
			set
			{
				this.highAlarm = value;
			}
		}

		public float HighWarning
		{
			get
			{
				return this.highWarning;
			}
			set
			{
				this.highWarning = value;
			}
		}

		public float LowWarning
		{
			get
			{
				return this.lowWarning;
			}
			set
			{
				this.lowWarning = value;
			}
		}

		public float LowAlarm
		{
			get
			{
				return this.lowAlarm;
			}
			set
			{
				this.lowAlarm = value;
			}
		}

		/// <summary>
		/// The checks run HighAlarm, HighWarning, LowAlarm, LowWarning. With 90/80/20/10, a reading
		/// of 85 gives HighWarning, 15 gives LowWarning, 10 gives LowAlarm and 50 gives Normal. If
		/// the fields are left at their default of 0, any non-negative reading returns HighAlarm.
		/// </summary>
		public AlarmThresholds.AlarmLevel GetLevel(float value)
		{
			if (value >= this.HighAlarm)
			{
				return AlarmThresholds.AlarmLevel.HighAlarm;
			}
			if (value >= this.HighWarning)
			{
				return AlarmThresholds.AlarmLevel.HighWarning;
			}
			if (value <= this.LowAlarm)
			{
				return AlarmThresholds.AlarmLevel.LowAlarm;
			}
			if (value <= this.LowWarning)
			{
				return AlarmThresholds.AlarmLevel.LowWarning;
			}
			return AlarmThresholds.AlarmLevel.Normal;
		}

		private float highAlarm;

		private float highWarning;

		private float lowWarning;

		private float lowAlarm;

		internal enum AlarmLevel
		{
			Normal,
			HighAlarm,
			HighWarning,
			LowWarning,
			LowAlarm
		}
	}
}
