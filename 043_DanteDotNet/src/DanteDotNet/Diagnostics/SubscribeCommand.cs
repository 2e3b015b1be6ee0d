/*
 * Console command that subscribes one RX channel to one TX channel, or sets a blank subscription
 * when the TX arguments are incomplete. Base-class helpers resolve the devices and channels. The
 * subscription is built from the TX device's actual name and the channel name, and a summary is
 * printed after the request is made through the RX device.
 */
using System;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;
using TxChannel = PRIRORA.DanteDotNet.Routing.TxChannel;

namespace DanteDotNet.Diagnostics
{
	internal sealed class SubscribeCommand : SubscriptionCommandBase
	{
		public override Cmd Cmd => new Cmd("SUBscribe",
		                                   "Subscribes an RX channel to a TX channel; omit TX device/channel to clear RX channel's subscription.",
				ViewDrive,
		                                   keywordsSet,
		                                   fontToken,
		                                   reasonToken,
		                                   userDataSet);

		private void ViewDrive(UserArgumentValues valuesDisposed)
		{
			if(!CleanActivity(valuesDisposed, out RoutingDevice rxDevice, out RxChannel rxChannel))
			{
				return;
			}

			RoutingDevice txDevice = null;
			TxChannel txChannel = null;
			DanteSubscription arg;
			// Both TX arguments must be present; if only one is given, the blank subscription is
			// used.
			if(valuesDisposed.ArgumentIsPresent(reasonToken.Name) && valuesDisposed.ArgumentIsPresent(userDataSet.Name))
			{
				if(!AddTextFile(valuesDisposed, out txDevice, out txChannel))
				{
					return;
				}

				arg = new DanteSubscription(txDevice.Names.ActualName, txChannel.Name);
			}			
			else
			{
				arg = DanteSubscription.Blank;
			}

			// In the blank case both TX variables are still null, so the right side reads "NULL",
			// for example "Ch1@Amp <- NULL".
			string message = ResolveAssembly(rxDevice, rxChannel) + " <- " + ResolveAssembly(txDevice, txChannel);
			rxDevice.SetSubscription(rxChannel, arg);
			Console.WriteLine("Requested " + message);
		}

		private static string ResolveAssembly(RoutingDevice valuesDisposed, Channel currentPath) =>
			valuesDisposed is null || currentPath is null ? "NULL" : currentPath.Name + "@" + valuesDisposed.Names.ActualName;
	}
}
