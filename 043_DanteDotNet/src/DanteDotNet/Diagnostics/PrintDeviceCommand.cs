/*
 * Prints the device channel subscriptions held by the client, narrowed by optional filters. Two
 * static helpers map single-letter switches to ChannelType and RxStatus values. CreateArguments
 * turns those helpers, plus a device-name argument, into the command's argument list, and
 * PrintSubscriptions reads the same helpers back to learn which switches were given. Filters are
 * chained onto one deferred query, and the result is materialised once and passed to
 * ClientSubscriptionsPrinter.ConnectDevice.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    ///     ConMon subscription commands
    /// </summary>
    sealed class PrintDeviceCommand : ConMon.Command
    {
        /// <summary>
        ///     Device name
        /// </summary>
        const string DeviceArg = "device";

        /// <summary>
        ///     Constructor
        /// </summary>
        public PrintDeviceCommand()
        {
        }

        /// <summary>
        ///     Channel type argument helper
        /// </summary>
        static readonly EnumSwitchArgumentsHelper<ChannelType> channelSwitches = new EnumSwitchArgumentsHelper<ChannelType>
            (new Dictionary<char, ChannelType>
                {
                    {'k', ChannelType.KeepAlive}
                    ,
                    {'m', ChannelType.Monitoring}
                    ,
                    {'s', ChannelType.Status}
                    ,
                    {'c', ChannelType.Control}
                    ,
                    {'l', ChannelType.Local}
                    ,
                    {'b', ChannelType.Broadcast}
                    ,
                    {'v', ChannelType.VendorBroadcast}
                    ,
                    {'e', ChannelType.Metering}
                    ,
                    {'a', ChannelType.Serial}
                }
            );

        /// <summary>
        ///     Status argument helper
        /// </summary>
        static readonly EnumSwitchArgumentsHelper<RxStatus> statusSwitches = new EnumSwitchArgumentsHelper<RxStatus>
            (new Dictionary<char, RxStatus>
                {
                    {'o', RxStatus.ActiveMulticast}
                    ,
                    {'i', RxStatus.ActiveMatch}
                    ,
                    {'t', RxStatus.Timeout}
                    ,
                    {'n', RxStatus.ActiveMismatch}
                    ,
                    {'z', RxStatus.Unsubscribed}
                    ,
                    {'p', RxStatus.Pending}
                    ,
                    {'r', RxStatus.Resolving}
                    ,
                    {'x', RxStatus.Failed}
                    ,
                    {'u', RxStatus.Underflow}
                    ,
                    {'d', RxStatus.Subscribed}
                }
            );

        /// <summary>
        ///     Builds the command arguments
        /// </summary>
        static IEnumerable<Argument> CreateArguments()
        {
            // Arguments are yielded in this order: the device name, then one per channel switch,
            // then one per status switch. Both switch helpers feed the same list, and their letter
            // sets do not overlap (channel k m s c l b v e a, status o i t n z p r x u d).
            yield return new OptionalArgument(DeviceArg, "Whole or partial device name to filter by.");

            // The lambda builds each switch's help text from its enum value; for example,
            // Monitoring gives "Filter by the Monitoring channel."
            foreach (var o in channelSwitches.BuildArguments(type => $"Filter by the {type} channel."))
            {
                yield return o;
            }

            foreach (var o in statusSwitches.BuildArguments(status => $"Filter by the {status} receive status."))
            {
                yield return o;
            }
        }

        /// <summary> See <see cref="ICmd" />. </summary>
        public override CmdBase Cmd => new Cmd("PrintDevice", "Print device ConMon channel subscriptions; omit switches to print all subscribed channels."
                                               , PrintSubscriptions, CreateArguments().ToArray()
            );

        /// <summary>
        ///     Handle command
        /// </summary>
        /// <param name="args">User supplied argument values</param>
        void PrintSubscriptions(UserArgumentValues args)
        {
            // Starting from every subscription means that with no switches and no device name the
            // whole list is printed.
            var o = ConMonClient.DeviceChannelSubscriber.AllSubscriptions.AsEnumerable();

            var channels = channelSwitches.GetPresentEnumEntries(args);
            // Switches within a group are OR-ed through Contains, and each group adds its own
            // Where, so the groups combine with AND. For example, the m and s switches plus the o
            // switch keep subscriptions on the Monitoring or Status channel whose RxStatus is
            // ActiveMulticast.
            if (channels.Length > 0)
            {
                Console.WriteLine("Filtering by ConMon channel {0}.", channels.AsString(false, false));
                o = o.Where(c => channels.Contains(c.Channel));
            }

            var status = statusSwitches.GetPresentEnumEntries(args);
            if (status.Length > 0)
            {
                Console.WriteLine("Filtering by rx status {0}.", status.AsString(false, false));
                o = o.Where(c => status.Contains(c.RxStatus));
            }

            if (args.GetValueForArgument(DeviceArg, out var deviceFilter))
            {
                Console.WriteLine("Filtering by device name {0}.", deviceFilter);

                // Both sides are lower-cased so the partial-name match ignores case; for example,
                // the filter "amp" keeps a device named "Stage-AMP-2".
                var filter = deviceFilter.ToLower();
                o = o.Where(c => c.DeviceName.ToLower().Contains(filter));
            }

            // ToArray runs the deferred Where chain once, against the subscriptions as they stand
            // at this point, before anything is printed.
            ClientSubscriptionsPrinter.ConnectDevice(o.ToArray());
        }
    }
}
