/*
 * Passes each sensor reading through the filters in list order. Each filter may replace the
 * reading or return null, which stops the chain. Only a reading that survives every filter reaches
 * the subclass's Notify.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using System.Collections.Generic;
	using NetworkTypes;

    public abstract class HardwareHealthNotifier
	{
		private readonly List<NotificationFilter> filters;

		protected HardwareHealthNotifier (List<NotificationFilter> filters)
		{
			this.filters = filters;
		}

		public void Update(bool frameEnd, SensorReading sensorReading)
		{
			foreach (NotificationFilter it in this.filters)
			{
				sensorReading = it.InputValue(frameEnd, sensorReading);
				// A null from any filter drops the reading, so later filters never see it.
				if (sensorReading == null)
				{
					break;
				}
			}

			if (sensorReading != null)
			{
				this.Notify(sensorReading);
			}
		}

		protected abstract void Notify(SensorReading sensorReading);
	}
}
