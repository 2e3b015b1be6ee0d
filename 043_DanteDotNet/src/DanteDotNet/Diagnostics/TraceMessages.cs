/*
 * Adds a "START" console command that asks the connection-monitoring client to begin delivering
 * monitoring messages for one channel type and direction. StartReceiving reads both mandatory
 * arguments through the base-class helpers, builds a MonitoringMessageRequest with its flag set to
 * true, and logs the request through Trace. The RequestContext callback logs the result string
 * alongside the same description.
 */
using System.Diagnostics;
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
	internal class TraceMessages : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
	{
		#region ICommand Members
		public TraceMessages()
		{
		}

		public override CmdBase Cmd => new Cmd("START", "Start receiving inbound/outbound monitoring messages", StartReceiving, MandatoryChannelTypeArg, MandatoryChannelDirectionArg);
		#endregion

		#region Private methods

		private void StartReceiving(UserArgumentValues args)
		{
			RequestContext context = new RequestContext();
			// If either argument cannot be extracted, the command returns before any request is
			// built or sent.
			if (!ExtractChannelType(args, out ChannelType channelType))
			{
				return;
			}

			if (!ExtractChannelDirection(args, out ChannelDirection channelDirection))
			{
				return;
			}

            context.description = $"{channelDirection} {channelType} monitoring messages";
			MonitoringMessageRequest request = new MonitoringMessageRequest(channelType, channelDirection, true) { Callback = context.OnResponse };
			PRIRORA.DanteDotNet.DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(request);

            Trace.TraceEvent(TraceEventType.Information, 0, $"Requested to start receiving {context.description}");
		}
		#endregion

		private sealed class RequestContext
		{
			public string description;

			internal void OnResponse(MonitoringMessageRequest request)
			{
                Trace.TraceEvent(TraceEventType.Information, 0, $"Response to request to start receiving {description}: {request.ResultString}");
			}
		}
	}
}
