/*
 * Console command that subscribes a run of RX channels on one device to TX channels on another, or
 * clears their subscriptions when no TX device is named, as its help text says. The handler reads
 * the RX device name and gets or opens a connection to that device. It then picks the RX range
 * from the optional first-index and count arguments using the shared base-class helpers. Each
 * failed step returns early, so nothing is requested unless every named side resolves. The repeat
 * switch is passed straight through to the final call.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
	internal sealed class RangeSubscribeCommand : SubscriptionCommandBase
	{
		private const string previousCategory = "RANGESUBscribe";
		/// <summary>
		/// Each constant is used both to declare an argument and to read its value back, so
		/// changing a string changes the command-line syntax and the lookup together.
		/// </summary>
		private const string timerPosition = "RXDeviceName";
		private const string messageEnabled = "FirstRXChannelIndex";
		private const string childCaption = "RXChannelCount";
		private const string valuesCollection = "TXDeviceName";
		private const string nextKeywords = "FirstTXChannelIndex";
		private const string windowCount = "TXChannelCount";
		private const string categoryList = "Repeat";
		public override Cmd Cmd => new Cmd(previousCategory,
		                                   "Subscribes a range of RX channels to a TX channel or a range of TX channels",
		                                   ViewDrive,
		                                   new MandatoryArgument(timerPosition, "Name of the device that hosts the RX channels to be subscribed/unsubscribed."),
		                                   new OptionalArgument(messageEnabled, "Zero-based index of the first RX channel to be subscribed/unsubscribed. Omit to start at the first RX channel."),
		                                   new OptionalArgument(childCaption, "Number of RX channels to be subscribed/unsubscribed. Omit to exhaust RX channels."),
		                                   new SwitchValueArgument('d', valuesCollection, "Name of the device that hosts the TX channels to be subscribed to. Omit to clear subscriptions of specified RX channels."),
		                                   new SwitchValueArgument('s', nextKeywords, "Zero-based index of the first TX channel to be subscribed to. Omit to start at the first TX channel. Only valid in combination with {0}.", valuesCollection),
		                                   new SwitchValueArgument('c', windowCount, "Number of TX channels to be subscribed. Omit to exhaust TX channels. Only valid in combination with {0}.", valuesCollection),
		                                   new SwitchArgument('r', categoryList, "Repeat the sequence of TX channels if a larger number of RX channels is specified."));

		private void ViewDrive(UserArgumentValues valuesDisposed)
		{
			// The RX device name is mandatory, so a missing value ends the command here.
			if(!valuesDisposed.GetValueForArgument(timerPosition, out string rxDeviceName))
			{
				return;
			}

			RoutingDevice rxDevice = GetOrOpenConnectionToDevice(rxDeviceName);
			if(rxDevice is null)
			{
				Console.WriteLine("Failed to get or open a connection to \"{0}\".", rxDeviceName);
				return;
			}

			// The same helper selects both the RX range and, later, the TX range; a null result
			// stops the command before any subscription request.
			RxChannel[] rxChannels = ClearStream(valuesDisposed, rxDevice.DeviceRxChannels, messageEnabled, childCaption);
			if(rxChannels is null)
			{
				return;
			}

			// With no TX device name, the command goes straight to the RX-only branch, and the TX
			// index and count switches are never read.
			if(!valuesDisposed.GetValueForArgument(valuesCollection, out string txDeviceName))
			{
				ToggleWindow(rxChannels);
				return;
			}

			RoutingDevice txDevice = GetOrOpenConnectionToDevice(txDeviceName);
			if(txDevice is null)
			{
				Console.WriteLine("Failed to get or open a connection to \"{0}\".", txDeviceName);
				return;
			}

			TxChannel[] txChannels = ClearStream(valuesDisposed, txDevice.DeviceTxChannels, nextKeywords, windowCount);
			if(txChannels is null)
			{
				return;
			}

			// Only the presence of the repeat switch matters; it carries no value.
			DisablePath(rxChannels, txChannels, valuesDisposed.ArgumentIsPresent(categoryList));
		}
	}
}
