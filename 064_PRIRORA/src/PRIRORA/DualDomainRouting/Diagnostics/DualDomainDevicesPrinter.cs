/*
 * Prints dual-domain device configurations as a console table with one row per device. The columns
 * are the TDM port, the name, and the channel count and starting offset of both the input and the
 * output channel configurations. One static Tabulator holds all column definitions, and both Print
 * overloads go through it. The single-device overload wraps its argument in a one-element array.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting.Diagnostics
{
    public static class DualDomainDevicesPrinter
    {
        /// <summary>
        /// The column order here is the printed order. Adding or moving a column changes the table
        /// layout for every caller of Print.
        /// </summary>
        private static readonly Tabulator<ISpecifiesDualDomainDevice> tabulator =
            new Tabulator<ISpecifiesDualDomainDevice>(
                new ColumnDefinition<ISpecifiesDualDomainDevice>("port",
                    deviceConfiguration => deviceConfiguration.TdmPortNumber),
                new ColumnDefinition<ISpecifiesDualDomainDevice>("name",
                    deviceConfiguration => deviceConfiguration.DeviceName),
                ColumnDefinition<ISpecifiesDualDomainDevice>.Build<ISpecifiesDualDomainChannelsConfiguration>(
                    "inputs ddr count",
                    deviceConfiguration => deviceConfiguration.DualDomainChannelsInputConfiguration,
                    ddrConfiguration =>
                        ddrConfiguration.ChannelCount),
                ColumnDefinition<ISpecifiesDualDomainDevice>.Build<ISpecifiesDualDomainChannelsConfiguration>(
                    "inputs ddr offset",
                    deviceConfiguration => deviceConfiguration.DualDomainChannelsInputConfiguration,
                    ddrConfiguration =>
                        ddrConfiguration.StartingChannelOffset),
                ColumnDefinition<ISpecifiesDualDomainDevice>.Build<ISpecifiesDualDomainChannelsConfiguration>(
                    "outputs ddr count",
                    deviceConfiguration => deviceConfiguration.DualDomainChannelsOutputConfiguration,
                    ddrConfiguration =>
                        ddrConfiguration.ChannelCount),
                ColumnDefinition<ISpecifiesDualDomainDevice>.Build<ISpecifiesDualDomainChannelsConfiguration>(
                    "outputs ddr offset",
                    deviceConfiguration => deviceConfiguration.DualDomainChannelsOutputConfiguration,
                    ddrConfiguration =>
                        ddrConfiguration.StartingChannelOffset));

        public static void Print(IEnumerable<ISpecifiesDualDomainDevice> specifiers)
        {
            Console.WriteLine(tabulator.Tabulate(specifiers, false));
        }

        public static void Print(ISpecifiesDualDomainDevice specifier)
        {
            Print(new[] { specifier });
        }
    }
}
