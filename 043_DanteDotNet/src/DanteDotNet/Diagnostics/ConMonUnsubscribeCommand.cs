/*
 * Adds an UNSUBscribe command that removes a device's ConMon channel subscriptions. It removes
 * either the one channel named by the optional channel argument or, when that is absent, every
 * channel the device subscriber currently lists for that device. Each removal goes through
 * RequestUnsubscribe, which builds a SubscriptionRequest carrying the AllocateEditor callback and
 * traces whether the subscriber accepted it. The callback later traces the completion result.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using System.Diagnostics;
using System.Linq;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    ///     ConMon subscription commands
    /// </summary>
    internal class ConMonUnsubscribeCommand : ConMon.Command
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public ConMonUnsubscribeCommand()
        {
        }

        /// <summary>
        ///     Command attach point
        /// </summary>
        public override CmdBase Cmd => new Cmd("UNSUBscribe", "Unsubscribe from a device", Unsubscribe, CommonDiagnostics.MandatoryDeviceNameArg
                                              , OptionalChannelTypeArg);

        /// <summary>
        ///     Handle command
        /// </summary>
        /// <param name="args">User supplied argument values</param>
        void Unsubscribe(UserArgumentValues args)
        {
            // On a null name nothing is unsubscribed or traced.
            var deviceName = ExtractMandatoryDeviceName(args);
            if (deviceName == null)
            {
                return;
            }

            // A false result here does not stop the command; it selects the all-channels path
            // below instead.
            if (ExtractChannelType(args, out var channel))
            {
                RequestUnsubscribe(channel, deviceName);
            }
            else
            {
                // Cancel any activated subscriptions
                foreach (var s in from s in ConMonClient.DeviceChannelSubscriber.AllSubscriptions
                                                                                                where s.DeviceName == deviceName
                                                                                                select s)
                {
                    // Matching uses exact string equality on DeviceName, so a name differing only
                    // in case matches nothing. A device with no listed subscriptions gets no
                    // requests and no trace output. Each matching entry yields one request for its
                    // own channel.
                    RequestUnsubscribe(s.Channel, deviceName);
                }
            }
        }

        private void RequestUnsubscribe(ChannelType channel, string deviceName)
        {
            SubscriptionRequest subscription = new SubscriptionRequest(channel, deviceName) { Callback = AllocateEditor };
            if (ConMonClient.DeviceChannelSubscriber.Unsubscribe(subscription))
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "Request to unsubscribe from " + channel + " channel of " + deviceName + " accepted.");
            }
            else
            {
                // A rejection is traced at Error level, whereas the subscribe command traces its
                // rejection as a Warning.
                Trace.TraceEvent(TraceEventType.Error, 0, "Request to unsubscribe from " + channel + " channel of " + deviceName + " rejected.");
            }
        }

        /// <summary>
        ///     To be executed when an Unsubscription request completes
        /// </summary>
        /// <param name="request">The completed request</param>
        public static void AllocateEditor(SubscriptionRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to unsubscribe from " + request.Channel + " of " + request.DeviceName + ": " + request.ResultString);
        }
    }
}
