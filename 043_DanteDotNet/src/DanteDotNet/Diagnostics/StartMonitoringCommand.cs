/*
 * Implements a "START" connection-monitoring command that asks the ConMon channel registrar to
 * begin delivering monitoring messages for one channel type and direction. Both mandatory
 * arguments are parsed by helpers from the base command, and if either fails no request is sent. A
 * StartContext carries a description of the request into the response callback, which logs the
 * registrar's result string through the base command's Trace.
 */
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal class StartMonitoringCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
    {
        public override CmdBase Cmd => new Cmd(
            "START", "Start receiving inbound/outbound monitoring messages",
            StartMonitoring,
            MandatoryChannelTypeArg,
            MandatoryChannelDirectionArg);

        /// <summary>
        /// This class lets the callback reach the description built in StartMonitoring. The Trace
        /// it uses is the one reached through the base ConMon Command type.
        /// </summary>
        private class StartContext
        {
            public string description;

            internal void OnResponse(MonitoringMessageRequest request)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to start receiving " + this.description + ": " + request.ResultString);
            }
        }

        private void StartMonitoring(UserArgumentValues args)
        {
            StartContext startContext = new StartContext();
            ChannelType channelType;
            if (!ExtractChannelType(args, out channelType))
            {
                return;
            }
            ChannelDirection channelDirection;
            if (!ExtractChannelDirection(args, out channelDirection))
            {
                return;
            }
            // The description must be set before the request is sent, because OnResponse reads it.
            // It takes the form "<direction> <type> monitoring messages".
            startContext.description = channelDirection.ToString() + " " + channelType.ToString() + " monitoring messages";
            // The third argument is true here, while the stop command builds the same request with
            // false.
            MonitoringMessageRequest request = new MonitoringMessageRequest(channelType, channelDirection, true)
            {
                Callback = startContext.OnResponse
            };
            PRIRORA.DanteDotNet.DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(request);
            PRIRORA.DanteDotNet.Diagnostics.ConMon.Command.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Requested to start receiving " + startContext.description);
        }
    }
}
