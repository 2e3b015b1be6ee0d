/*
 * Handles a console command that subscribes a device's RX channel to one slot of an AES67 flow.
 * The shared activity check resolves the device and channel, the session-name and slot arguments
 * are read next, and the session name is looked up among the valid SDP descriptors. The command
 * sets the subscription using that SDP's Guid and the slot, then echoes the request as
 * "channel@device <- slot@session".
 */
using System;
using PRIRORA.CmdInterp;
using DanteDotNet.Diagnostics;
using CommonDiagnostics = PRIRORA.DanteDotNet.Diagnostics.CommonDiagnostics;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Routing;
using DanteFacade.Browsing;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    /// <summary>
    /// Implements the AES67SUBScribe command.
    /// </summary>
    internal class Aes67SubscribeCommand : SubscriptionCommandBase
    {
        #region Static members

        private static readonly Argument sessionNameArg = new MandatoryArgument("name", "Session name of the SDP describing the AES67 flow.");
        private static readonly Argument slotArg = new MandatoryArgument("slot", "Slot in the AES67 flow to subscribe to.");

        #endregion

        #region DiagnosticsCmd Members
        
        public override Cmd Cmd => new Cmd("AES67Subscribe", "Subscribes an RX channel to an AES67 flow; use SUBscribe command to clear RX channel's subscription.",
            Subscribe, keywordsSet, fontToken, sessionNameArg, slotArg);

        #endregion

        #region Command helpers

        private void Subscribe(UserArgumentValues values)
        {
            // If the device or channel can't be resolved, the command stops here and nothing is
            // subscribed.
            if (!CleanActivity(values, out RoutingDevice device, out RxChannel channel))
            {
                return;
            }

            if (!values.GetValueForArgument(sessionNameArg.Name, out string session))
            {
                return;
            }

            // A slot that is missing or isn't an integer, such as "a3", ends the command without
            // any message.
            if (!values.GetValueForArgument(slotArg.Name, out string slotString) 
             || !Int32.TryParse(slotString, out int slot))
            {
                return;
            }

            Sdp sdp = null;
            // There is no break, so if several SDPs share the session name, the last one
            // enumerated is used. The comparison is ordinal and case-sensitive.
            foreach (Sdp currentSdp in Sdp.GetAllValidSdpDescriptors())
            {
                if (currentSdp.Session.Name.Equals(session, StringComparison.Ordinal))
                {
                    sdp = currentSdp;
                }
            }

            if (sdp == null)
            {
                Console.WriteLine($"Could not find an SDP with that session name.");
                return;
            }

            string arguments = $"{channel}@{device}" + " <- " + $"{slot}@{session}";

            // The slot is parsed as an Int32 and then cast to ushort to build the subscription.
            device.SetSubscription(channel, new Aes67Subscription(sdp.Guid, (ushort)slot));

            Console.WriteLine($"Requested {arguments}");
        }

        #endregion
    }
}
