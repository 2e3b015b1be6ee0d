/*
 * Registers the GUNSUBscribe command, which sends its mandatory channel type to GlobalUnsubscribe
 * as a GlobalSubscriptionRequest and traces the request. SaveToolbox is set as the callback and
 * traces the response.
 */
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using CmdBase = PRIRORA.CmdInterp.CmdBase;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Disables ConMon monitoring for Dante,
	/// as enabled by <see cref="GlobalSubscribeCommand"/>.
	/// </summary>
	internal class GlobalUnsubscribeCommand : Command
	{
		public override CmdBase Cmd => new Cmd
		(
			"GUNSUBscribe",
			"Globally unsubscribe from monitoring messages",
			ExecuteGlobalUnsubscribe,
			MandatoryChannelTypeArg
		);

		void ExecuteGlobalUnsubscribe( UserArgumentValues args )
		{
			ChannelType chanType;
			// Stops before any request is sent if the channel type can't be extracted.
			if ( !ExtractChannelType( args, out chanType ) ) { return; }
			var request = new GlobalSubscriptionRequest(chanType) { Callback = SaveToolbox };
			DanteAPI.ConMonClient.GlobalChannelSubscriber.GlobalUnsubscribe(request);
			Command.Trace.TraceEvent( TraceEventType.Information, 0,
			                          "Requested to globally-unsubscribe from " + chanType
			);
		}

		/// <summary>
		/// Runs on the response and only traces the channel and ResultString.
		/// </summary>
		public static void SaveToolbox( GlobalSubscriptionRequest request )
		{
			Command.Trace.TraceEvent( TraceEventType.Information, 0,
			                          "Response to request to global-unsubscribe from " + request.Channel + ": " +
			                          request.ResultString
			);
		}
	}
}
