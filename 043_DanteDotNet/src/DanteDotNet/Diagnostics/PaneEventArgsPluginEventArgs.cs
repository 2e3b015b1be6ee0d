/*
 * Implements SUBscribe, which sets or clears the subscription of one RX channel. Execute resolves
 * the RX device and channel through CheckTemplate. Only when both the urlLength and lastOutput
 * arguments are present does it resolve a TX device and channel and build a subscription from
 * them; otherwise it uses DanteSubscription.Blank. The request is then sent with SetSubscription
 * and echoed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class PaneEventArgsPluginEventArgs : DeviceScopePluginEventArgs
    {
        public PaneEventArgsPluginEventArgs()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "SUBscribe",
                    "Subscribes an RX channel to a TX channel; omit TX device/channel to clear RX channel's subscription.",
                    Execute,
                    dataMap,
                    childId,
                    urlLength,
                    lastOutput);
            }
        }

        private void Execute(UserArgumentValues args)
        {
            if (!CheckTemplate(args, out RoutingDevice rxDevice, out RxChannel rxChannel)) return;

            RoutingDevice txDevice = null;
            TxChannel txChannel = null;

            DanteFacade.Routing.DanteSubscription subscription;
            // Both arguments must be present; giving only one of them falls through to the blank
            // subscription rather than reporting an error.
            if (args.ArgumentIsPresent(urlLength.Name)
            && args.ArgumentIsPresent(lastOutput.Name))
            {
                if (!DisconnectNetwork(args, out txDevice, out txChannel)) return;

                subscription = new DanteFacade.Routing.DanteSubscription(txDevice.Names.ActualName, txChannel.Name);
            }
            else
            {
                subscription = DanteFacade.Routing.DanteSubscription.Blank;
            }

            // In the blank branch, txDevice and txChannel stay null, so the right side reads
            // "NULL", for example "In1@Desk <- NULL".
            string description = DescribeChannel(rxDevice, rxChannel) + " <- " + DescribeChannel(txDevice, txChannel);

            rxDevice.SetSubscription(rxChannel, subscription);

            System.Console.WriteLine("Requested " + description);
        }

        private static string DescribeChannel(RoutingDevice device, DanteFacade.Routing.Channel channel)
        {
            // A null device or channel yields "NULL"; otherwise the form is the channel name, "@",
            // then the actual device name.
            if (device == null || channel == null) return "NULL";

            return channel.Name + "@" + device.Names.ActualName;
        }
    }
}
