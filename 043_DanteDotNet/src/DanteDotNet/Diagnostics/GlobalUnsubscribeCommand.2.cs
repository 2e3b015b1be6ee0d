/*
 * Adds a console command that asks the shared ConMon client to drop a global subscription to
 * monitoring messages for one channel type. The argument is parsed into a ChannelType and sent to
 * GlobalUnsubscribe as a GlobalSubscriptionRequest, the same request type used for subscribing.
 * Its callback logs the result, so both the request and its response appear on the trace source.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics

{
    internal class GlobalUnsubscribeCommand
        : Command
    {

        public GlobalUnsubscribeCommand() {}

        [SuppressMessage("Microsoft.Maintainability", "CA1502",
            Justification = "Complex via number of possible arguments only",
            MessageId = "enum"
            )]
        public override CmdBase Cmd
        {
            get
            {
                // Built afresh on each read, mapping GUNSUBscribe to Execute with a mandatory
                // channel-type argument.
                return new Cmd(
                    "GUNSUBscribe",
                    "Globally unsubscribe from monitoring messages",
                    Execute,
                    MandatoryChannelTypeArg);
            }
        }

        /// <summary>
        /// Globally unsubscribe from monitoring messages for a specified channel type.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            ChannelType channelType;
            
            // No unsubscribe request is made if extraction fails.
            if (!ExtractChannelType(args, out channelType))
            {
                return;
            }
            
            var request = new GlobalSubscriptionRequest(channelType) {Callback = OnGlobalUnsubscribeResponse};
            DanteAPI.ConMonClient.GlobalChannelSubscriber.GlobalUnsubscribe(request);
            Trace.TraceEvent(TraceEventType.Information, 0,
                             "Requested to globally-unsubscribe from " + channelType.ToString());
        }

        /// <summary>
        /// Callback for the request; traces the channel and the ResultString it carries.
        /// </summary>
        public static void OnGlobalUnsubscribeResponse(GlobalSubscriptionRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, 
                "Response to request to global-unsubscribe from " +
                                                                              request.Channel.ToString() +
                                                                              ": " +
                                                                              request.ResultString);
        }
    }
}
