/*
 * Adds a "STOP" console command, the counterpart of START. It sends the same kind of
 * MonitoringMessageRequest through the channel registrar, but with the flag false, asking to stop
 * delivery of monitoring messages for one channel type and direction.
 */
using System.Diagnostics;
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
	internal class TraceMessagesOff : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
	{
		#region ICommand Members
		public TraceMessagesOff()
		{
		}

		public override CmdBase Cmd => new Cmd("STOP", "Stop receiving inbound/outbound monitoring messages", StopReceiving, MandatoryChannelTypeArg, MandatoryChannelDirectionArg);
		#endregion

		#region Private methods

		private void StopReceiving(UserArgumentValues args)
		{
            RequestContext context = new RequestContext();
            // If either argument cannot be extracted, nothing is sent and nothing is traced.
            if (!ExtractChannelType(args, out ChannelType channelType))
			{
				return;
			}

			if (!ExtractChannelDirection(args, out ChannelDirection channelDirection))
			{
				return;
			}

            // The description is stored before the request is sent, so the callback's log line
            // names the same channel as the request line below.
            context.description = $"{channelDirection} {channelType} monitoring messages";
			// The only difference from START is this false argument; both commands go through
			// RequestReceiveMonitoringMessages.
			MonitoringMessageRequest request = new MonitoringMessageRequest(channelType, channelDirection, false) { Callback = context.OnResponse };
			PRIRORA.DanteDotNet.DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(request);

            Trace.TraceEvent(TraceEventType.Information, 0, $"Requested to stop receiving {context.description}");
		}
		#endregion

		private sealed class RequestContext
		{
			public string description;

			internal void OnResponse(MonitoringMessageRequest request)
			{
                Trace.TraceEvent(TraceEventType.Information, 0, $"Response to request to stop receiving {description}: {request.ResultString}");
			}
		}
	}
}
