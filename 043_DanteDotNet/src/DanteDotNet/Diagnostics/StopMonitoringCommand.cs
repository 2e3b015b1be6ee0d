/*
 * Implements a "STOP" connection-monitoring command that asks the ConMon channel registrar to stop
 * delivering monitoring messages for one channel type and direction. Both mandatory arguments must
 * parse before anything is sent. A StopContext carries the request description into the callback,
 * which logs the registrar's result string.
 */
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal class StopMonitoringCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
    {
        public override PRIRORA.CmdInterp.CmdBase Cmd => new PRIRORA.CmdInterp.Cmd(
            "STOP", "Stop receiving inbound/outbound monitoring messages",
            StopMonitoring,
            MandatoryChannelTypeArg,
            MandatoryChannelDirectionArg);

        private class StopContext
        {
            public string description;

            internal void OnResponse(MonitoringMessageRequest request)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to stop receiving " + this.description + ": " + request.ResultString);
            }
        }

        private void StopMonitoring(UserArgumentValues args)
        {
            // The context is created first but filled in only after both arguments parse. If
            // parsing fails, it is simply dropped.
            StopContext stopContext = new StopContext();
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
            stopContext.description = channelDirection.ToString() + " " + channelType.ToString() + " monitoring messages";
            MonitoringMessageRequest request = new MonitoringMessageRequest(channelType, channelDirection, false)
            {
                Callback = stopContext.OnResponse
            };
            // Stopping goes through the same RequestReceiveMonitoringMessages call as starting;
            // only the false flag passed above differs.
            PRIRORA.DanteDotNet.DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(request);
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Requested to stop receiving " + stopContext.description);
        }
    }
}
