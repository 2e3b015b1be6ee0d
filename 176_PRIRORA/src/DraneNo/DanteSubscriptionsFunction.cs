/*
 * Takes a string list whose first entry names a device, finds the open routing device with that
 * provisional name, and sends the displays a list of that name followed by each receive channel's
 * subscription name. Input of another type, an empty or missing name, or no matching device
 * returns without sending anything.
 */
namespace DraneNo
{
	using System;
	using System.Linq;
	using PRIRORA.AssignerLib;
	using PRIRORA.DanteDotNet.Routing;
	using PRIRORA.NetworkTypes;

	internal class DanteSubscriptionsFunction : AssignerFunction
	{
		public DanteSubscriptionsFunction()
			: base("DanteSubscriptionsFunction", AssignerRegularity.Frequent, 0, 0, DisplayAs.TwoState, null, InputValidity.NotGreyed, OutputValidity.NotGreyed, DisplayUnits.Boolean, LedColourType.Red, true)
		{
		}
		
		protected override void Input(ValueEventArgs e)
		{
			if (!(e is StringListValueEventArgs stringListValueEventArgs))
			{
				return;
			}

			var deviceName = stringListValueEventArgs.StringListValue.FirstOrDefault();

			if (string.IsNullOrEmpty(deviceName))
			{
				return;
			}

			var device = RoutingDevice.GetAllOpenRoutingDevices().FirstOrDefault(_ => _.Names.ProvisionalName == deviceName);
			
			if (device == null)
			{
				return;
			}
			
			// A channel with no subscription contributes an empty string, so the list keeps one
			// entry per channel.
			var enumerable = device.DeviceRxChannels.AllChannels.Select(channel => channel.SubscriptionName ?? string.Empty);

			var list = enumerable?.ToList();

			if (list == null)
			{
				return;
			}

			// Example: device "A" with two channels, one subscribed to "X" and one unsubscribed,
			// sends ["A", "X", ""].
			list.Insert(0, deviceName);

			SendToDisplays(new StringListValueEventArgs(list));
		}
	}
}
