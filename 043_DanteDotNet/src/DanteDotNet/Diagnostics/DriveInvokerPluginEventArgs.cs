/*
 * Provides a REQuests command that prints outstanding routing API requests for open routing
 * devices, optionally filtered by a partial name. Also provides a static RxChannelsPrinter that
 * renders receive channels as a table. Execute obtains matching devices from GetMatchingDevices
 * and prints, for each one, its ToString line followed by its request diagnostic string.
 * RxChannelsPrinter's Print overloads chain from a device array to a single device to that
 * device's channels, all ending in one shared Tabulator.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DriveInvokerPluginEventArgs : Command
    {
        public DriveInvokerPluginEventArgs()
        {
        }

        private static readonly Argument nameFilterArg
            = new OptionalArgument(
                "name",
                "Partial name filter.");

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "REQuests",
                    "Print outstanding routing API requests.",
                    Execute,
                    nameFilterArg);
            }
        }

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice[] devices = GetMatchingDevices(args);
            // An empty result, whether from no open devices or from a filter that matches none,
            // prints "No devices." instead of an empty listing.
            if (devices.Length == 0)
            {
                Console.WriteLine("No devices.");
                return;
            }

            // Each device gets its own StringBuilder holding two lines. Console.WriteLine then
            // adds one more line break, so device blocks are separated by a blank line.
            foreach (StringBuilder description in devices.Select(device => new StringBuilder()
                .AppendLine(device.ToString())
                .AppendLine(device.GetRequestsDiagnosticString())))
            {
                Console.WriteLine(description);
            }
        }

        private static RoutingDevice[] GetMatchingDevices(UserArgumentValues args)
        {
            string nameFilter;

            var devices = RoutingDevice.GetAllOpenRoutingDevices().AsEnumerable();

            // Without a filter, every open device is returned. The match uses string.Contains,
            // which is ordinal and case-sensitive: filter "Mix" matches "Mixer-1" but not
            // "mixer-1". A device matches on either its Name or its ActualName.
            if (args.GetValueForArgument(nameFilterArg.Name, out nameFilter))
            {
                devices = devices.Where(device => device.Names.Name.Contains(nameFilter)
                    || device.Names.ActualName.Contains(nameFilter));
            }

            return devices.ToArray();
        }
    }
}

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
    public static class RxChannelsPrinter
    {
        /// <summary>
        /// Shared column layout. The first array holds num, name and subscription; the second holds
        /// the latency, mute, format, status and raw-name columns. Both arrays are handed to
        /// Tabulate together with the verbose flag. The num column shows the index plus one, so
        /// index 0 appears as 1.
        /// </summary>
        private static readonly Tabulator<RxChannel> tabulator
            = new Tabulator<RxChannel>(
                new[]
                {
                    new ColumnDefinition<RxChannel>(
                        "num",
                        channel => channel.Index + 1),
                    new ColumnDefinition<RxChannel>(
                        "name",
                        channel => channel.DebugName),
                    new ColumnDefinition<RxChannel>(
                        "subscription",
                        channel => channel.SubscriptionName)
                },
                new[]
                {
                    new ColumnDefinition<RxChannel>(
                        "latency",
                        channel => string.Format("{0}ms", channel.SubscriptionLatency)),
                    new ColumnDefinition<RxChannel>(
                        "muted",
                        channel => channel.MuteStatus.ToCheckMarkString()),
                    new ColumnDefinition<RxChannel>("formats", channel => channel.Formats),
                    new ColumnDefinition<RxChannel>("sub status", GetSubscriptionStatus),
                    new ColumnDefinition<RxChannel>("raw name", channel => channel.Name)
                });

        /// <summary>
        /// Maps the None status to null so the cell carries no value instead of the word None;
        /// every other status is returned unchanged.
        /// </summary>
        private static object GetSubscriptionStatus(RxChannel channel)
        {
            DanteFacade.RxStatus status = channel.SubscriptionStatus;
            switch (status)
            {
                case DanteFacade.RxStatus.None:
                    return null;
                default:
                    return status;
            }
        }

        public static void Print(System.Collections.Generic.IEnumerable<RxChannel> rxChannels, bool verbose)
        {
            UtilsLib.PriroraAssert.Assert(rxChannels != null);
            Console.WriteLine(tabulator.Tabulate(rxChannels, verbose));
        }

        /// <summary>
        /// Prints a heading naming the device, then all of its RX channels as one table.
        /// </summary>
        public static void Print(RoutingDevice device, bool verbose)
        {
            UtilsLib.PriroraAssert.Assert(device != null);
            Console.WriteLine("Receive channels of \"{0}\":", device.Names);
            Print(device.DeviceRxChannels.AllChannels, verbose);
        }

        public static void Print(RoutingDevice[] allDevices, bool verbose)
        {
            UtilsLib.PriroraAssert.Assert(allDevices != null);
            foreach (RoutingDevice cur in allDevices)
            {
                Print(cur, verbose);
            }
        }
    }
}
