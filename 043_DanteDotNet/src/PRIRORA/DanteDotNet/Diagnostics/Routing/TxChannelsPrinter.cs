/*
 * Prints transmit channels as a console table for a plain list, for one device under a heading
 * with its names, or for each of several devices in turn. One static Tabulator holds the column
 * definitions, and every overload ends in its Tabulate call, passing the verbose flag through.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
    public static class TxChannelsPrinter
    {
        /// <summary>
        /// The Tabulator is given two column sets. The num column adds one to Index, so index 0
        /// shows as 1. The disabled column inverts IsEnabled, so a check mark means the channel is
        /// disabled.
        /// </summary>
        private static readonly Tabulator<TxChannel> Printer = new Tabulator<TxChannel>(
            new[]
            {
                new ColumnDefinition<TxChannel>("num", x => x.Index + 1), new ColumnDefinition<TxChannel>("name", x => x.DebugName),
                new ColumnDefinition<TxChannel>("labels", x => x.Labels.Values.AsString(false, true, " "))
            },
            new[]
            {
                new ColumnDefinition<TxChannel>("disabled", x => (!x.IsEnabled).ToCheckMarkString()),
                new ColumnDefinition<TxChannel>("muted", x => x.MuteStatus.ToCheckMarkString()),
                new ColumnDefinition<TxChannel>("formats", x => x.Formats), new ColumnDefinition<TxChannel>("raw name", x => x.Name)
            });

        public static void Print(IEnumerable<TxChannel> txChannels, bool verbose)
        {
            PriroraAssert.Assert(txChannels != null);
            Console.WriteLine(Printer.Tabulate(txChannels, verbose));
        }

        public static void Print(RoutingDevice device, bool verbose)
        {
            PriroraAssert.Assert(device != null);
            Console.WriteLine("Transmit channels of \"{0}\":", device.Names);
            Print(device.DeviceTxChannels.AllChannels, verbose);
        }

        public static void Print(RoutingDevice[] allDevices, bool verbose)
        {
            PriroraAssert.Assert(allDevices != null);

            foreach (var device in allDevices)
            {
                Print(device, verbose);
            }
        }
    }
}
