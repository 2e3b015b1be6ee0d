/*
 * Implements a RANGESUBscribe console command that applies one subscription operation to a
 * contiguous range of RX channels on one device. Execute first resolves the RX device and slices
 * its RX channels. If no TX device name was given, it hands that slice to UnregisterSolution.
 * Otherwise it resolves the TX device, slices its TX channels and passes both arrays plus the
 * repeat flag to DetachQueue. Any failed device lookup or null slice ends the command early, and
 * nothing is applied in that case.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ActivityListPluginEventArgs : DeviceScopePluginEventArgs
    {
        /// <summary>
        /// Argument names are kept as constants because the same strings both register arguments in
        /// Cmd and look up values in Execute; changing one side alone would break the lookup.
        /// </summary>
        private const string CommandName = "RANGESUBscribe";
        private const string RxDeviceNameArg = "RXDeviceName";
        private const string FirstRxChannelIndexArg = "FirstRXChannelIndex";
        private const string RxChannelCountArg = "RXChannelCount";
        private const string TxDeviceNameArg = "TXDeviceName";
        private const string FirstTxChannelIndexArg = "FirstTXChannelIndex";
        private const string TxChannelCountArg = "TXChannelCount";
        private const string RepeatArg = "Repeat";

        public ActivityListPluginEventArgs()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                // A fresh Cmd is built on each get. The 's' and 'c' switches also receive
                // TxDeviceNameArg, which matches the {0} placeholder in their help text.
                return new Cmd(
                    CommandName,
                    "Subscribes a range of RX channels to a TX channel or a range of TX channels",
                    Execute,
                    new MandatoryArgument(
                                    RxDeviceNameArg,
                                    "Name of the device that hosts the RX channels to be subscribed/unsubscribed."),
                    new OptionalArgument(
                                    FirstRxChannelIndexArg,
                                    "Zero-based index of the first RX channel to be subscribed/unsubscribed. Omit to start at the first RX channel."),
                    new OptionalArgument(
                                    RxChannelCountArg,
                                    "Number of RX channels to be subscribed/unsubscribed. Omit to exhaust RX channels."),
                    new SwitchValueArgument(
                                    'd',
                                    TxDeviceNameArg,
                                    "Name of the device that hosts the TX channels to be subscribed to. Omit to clear subscriptions of specified RX channels."),
                    new SwitchValueArgument(
                                    's',
                                    FirstTxChannelIndexArg,
                                    "Zero-based index of the first TX channel to be subscribed to. Omit to start at the first TX channel. Only valid in combination with {0}.",
                                    TxDeviceNameArg),
                    new SwitchValueArgument(
                                    'c',
                                    TxChannelCountArg,
                                    "Number of TX channels to be subscribed. Omit to exhaust TX channels. Only valid in combination with {0}.",
                                    TxDeviceNameArg),
                    new SwitchArgument(
                                    'r',
                                    RepeatArg,
                                    "Repeat the sequence of TX channels if a larger number of RX channels is specified."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // Returns silently if the mandatory RX device name has no value; no message is printed
            // here.
            if (!args.GetValueForArgument(RxDeviceNameArg, out string rxDeviceName)) return;

            var rxDevice = GetOrOpenConnectionToDevice(rxDeviceName);
            if (rxDevice == null)
            {
                System.Console.WriteLine(
                    "Failed to get or open a connection to \"{0}\".",
                    rxDeviceName);
                return;
            }

            // The RX range is checked before any TX argument is read, so an invalid RX range stops
            // the command even when TX arguments are also given. A null result ends execution.
            RxChannel[] rxChannels = CheckTreeNode(args, rxDevice.DeviceRxChannels, FirstRxChannelIndexArg, RxChannelCountArg);
            if (rxChannels == null) return;

            // An absent TX device name selects the other branch: the RX slice goes to
            // UnregisterSolution, and the TX index, count and repeat arguments are never read.
            if (!args.GetValueForArgument(TxDeviceNameArg, out string txDeviceName))
            {
                UnregisterSolution(rxChannels);
                return;
            }

            RoutingDevice txDevice = GetOrOpenConnectionToDevice(txDeviceName);
            if (txDevice == null)
            {
                System.Console.WriteLine(
                    "Failed to get or open a connection to \"{0}\".",
                    txDeviceName);
                return;
            }

            TxChannel[] txChannels = CheckTreeNode(args, txDevice.DeviceTxChannels, FirstTxChannelIndexArg, TxChannelCountArg);
            if (txChannels == null) return;

            // ArgumentIsPresent turns the 'r' switch into a bool; the switch carries no value, so
            // only its presence matters.
            DetachQueue(rxChannels, txChannels, args.ArgumentIsPresent(RepeatArg));
        }
    }
}
