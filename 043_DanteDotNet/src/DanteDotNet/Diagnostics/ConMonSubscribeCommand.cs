/*
 * Adds a SUBscribe command that takes a mandatory device name and channel type, builds a
 * SubscriptionRequest for that pair and hands it to the client's device channel subscriber. The
 * outcome is reported through Trace twice. The first report comes straight away from Subscribe's
 * boolean accept/reject result. The second comes later from the ViewDrive callback attached to the
 * request, which traces the request's ResultString when the request completes.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using System.Diagnostics;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    ///     ConMon subscription commands
    /// </summary>
    internal class ConMonSubscribeCommand : ConMon.Command
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public ConMonSubscribeCommand()
        {
        }

        /// <summary>
        ///     Command attach point
        /// </summary>
        public override CmdBase Cmd => new Cmd("SUBscribe", "Subscribe to a channel on a device", Subscribe, CommonDiagnostics.MandatoryDeviceNameArg
                                              , MandatoryChannelTypeArg);

        /// <summary>
        ///     Handle command
        /// </summary>
        /// <param name="args">User supplied argument values</param>
        void Subscribe(UserArgumentValues args)
        {
            // A null name ends the handler before any request is built or anything is traced here.
            var deviceName = ExtractMandatoryDeviceName(args);
            if (deviceName == null)
            {
                return;
            }

            // The channel is only assigned when ExtractChannelType returns true. On false the
            // handler returns, because this command cannot proceed without a channel to subscribe
            // to.
            if (!ExtractChannelType(args, out var channel))
            {
                return;
            }

            // The callback is set in the object initializer so it is already on the request when
            // the request is passed to Subscribe.
            SubscriptionRequest subscription = new SubscriptionRequest(channel, deviceName) { Callback = ViewDrive };
            if (ConMonClient.DeviceChannelSubscriber.Subscribe(subscription))
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "Request to subscribe to " + channel + " channel of " + deviceName + " accepted.");
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "Request to subscribe to " + channel + " channel of " + deviceName + " rejected.");
            }
        }

        /// <summary>
        ///     To be executed when a subscription request completes
        /// </summary>
        /// <param name="request">The completed request</param>
        public static void ViewDrive(SubscriptionRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to subscribe to " + request.Channel + " of " + request.DeviceName + ": " + request.ResultString);
        }
    }
}
