/*
 * Maps each notification severity to the message text a notifier reports for it.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using System.Collections.Generic;
	
	public class NotificationStrings : Dictionary<NotificationSeverity, string>
	{
		public NotificationStrings() {}
	}
}
