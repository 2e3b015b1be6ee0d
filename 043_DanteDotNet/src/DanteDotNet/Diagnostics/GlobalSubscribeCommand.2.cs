/*
 * Adds a console command that asks the shared ConMon client to globally subscribe to monitoring
 * messages for one channel type. The argument is parsed into a ChannelType and wrapped in a
 * GlobalSubscriptionRequest whose callback logs the outcome. The request then goes to the global
 * channel subscriber. Both the request and its response are written to the trace source.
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
    internal class GlobalSubscribeCommand
        : Command
    {

        public GlobalSubscribeCommand() {}

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502",
            Justification = "Complex by virtue of the number of command-line variations that are supported",
            MessageId = "enum"
            )]
        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd is built on every read, binding the GSUBscribe name to Execute and
                // requiring a channel-type argument.
                return new Cmd(
                    "GSUBscribe",
                    "Globally subscribe to monitoring messages",
                    Execute,
                    MandatoryChannelTypeArg);
            }
        }

        /// <summary>
        /// Globally subscribe to monitoring messages for a specified channel type.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            ChannelType channelType;
            
            // Nothing is sent to the subscriber when the channel type cannot be extracted.
            if (!ExtractChannelType(args, out channelType))
            {
                return;
            }
            
            var request = new GlobalSubscriptionRequest(channelType) {Callback = OnGlobalSubscribeResponse};
            DanteAPI.ConMonClient.GlobalChannelSubscriber.GlobalSubscribe(request);
            Trace.TraceEvent(TraceEventType.Information, 0,
                             "Requested to globally-subscribe to " + channelType.ToString());
        }

        /// <summary>
        /// Runs as the request's callback and only traces the channel and the ResultString reported
        /// for it.
        /// </summary>
        public static void OnGlobalSubscribeResponse(GlobalSubscriptionRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, 
                "Response to request to global-subscribe to " +
                                                                              request.Channel.ToString() +
                                                                                                            ": " +
                                                                              request.ResultString);
        }
    }
}
