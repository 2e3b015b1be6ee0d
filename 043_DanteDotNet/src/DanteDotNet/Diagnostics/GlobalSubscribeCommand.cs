/*
 * Registers the GSUBscribe command, which turns its mandatory channel-type argument into a global
 * ConMon subscription request. It traces the request, and DeployGroup, set as the callback, traces
 * the response.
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
	/// Globally subscribes to ConMon monitoring messages
	/// for a channel type.
	/// </summary>
	internal class GlobalSubscribeCommand : Command
	{
		public override CmdBase Cmd => new Cmd
		(
			"GSUBscribe",
			"Globally subscribe to monitoring messages",
			ExecuteGlobalSubscribe,
			MandatoryChannelTypeArg
		);

		void ExecuteGlobalSubscribe( UserArgumentValues args )
		{
			ChannelType chanType;
			// Returns without sending anything if no channel type could be extracted.
			if ( !ExtractChannelType( args, out chanType ) ) { return; }
			GlobalSubscriptionRequest gsubRequest = new GlobalSubscriptionRequest(chanType) { Callback = DeployGroup };
			DanteAPI.ConMonClient.GlobalChannelSubscriber.GlobalSubscribe(gsubRequest);
			Command.Trace.TraceEvent( TraceEventType.Information, 0,
			                          "Requested to globally-subscribe to " + chanType
			);
		}

		/// <summary>
		/// Callback for the request: traces its channel and ResultString and does nothing else.
		/// </summary>
		public static void DeployGroup( GlobalSubscriptionRequest request )
		{
			Command.Trace.TraceEvent( TraceEventType.Information, 0,
			                          "Response to request to global-subscribe to " + request.Channel +
			                          ": " + request.ResultString
			);
		}
	}
}
