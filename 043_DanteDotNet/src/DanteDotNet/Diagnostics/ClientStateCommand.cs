/*
 * Defines a console diagnostic command that prints a one-row table describing the ConMon client
 * held by DanteAPI. A static tabulator holds the column definitions, each a selector that turns
 * one part of the client into a cell. The Cmd property wraps Print in a command descriptor, and
 * Print hands the single client to the tabulator and writes the finished table to the console.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    sealed internal class ClientStateCommand : Command
    {
        public ClientStateCommand()
        {}

        /// <summary>
        /// Built once and shared by every instance of the command, and the column order here is the
        /// order of the printed table. Each selector reads the client, its channel registrar or its
        /// global subscriber only when Tabulate runs, so every call to Print shows current values.
        /// </summary>
        private static readonly Tabulator<PRIRORA.DanteDotNet.ConMon.Client> tabulator =
            new Tabulator<PRIRORA.DanteDotNet.ConMon.Client>( new []
                                                   {
                                                       new ColumnDefinition<PRIRORA.DanteDotNet.ConMon.Client>( "name", c => c.Name ),
                                                       new ColumnDefinition<PRIRORA.DanteDotNet.ConMon.Client>( "state", c => c.State ),
                                                       new ColumnDefinition<PRIRORA.DanteDotNet.ConMon.Client>( "rx ctrl?", c => c.ChannelRegistrar.ReceivingControlMessages.ToCheckMarkString() ),
                                                       new ColumnDefinition<PRIRORA.DanteDotNet.ConMon.Client>( "rx mon", c => c.ChannelRegistrar.InboundMonitoringChannels.AsString( false, false, " " ) ),
                                                       new ColumnDefinition<PRIRORA.DanteDotNet.ConMon.Client>( "tx mon", c => c.ChannelRegistrar.OutboundMonitoringChannels.AsString( false, false, " " ) ),
                                                       new ColumnDefinition<PRIRORA.DanteDotNet.ConMon.Client>( "num subs", c => c.NumSubscriptions ),
                                                       new ColumnDefinition<PRIRORA.DanteDotNet.ConMon.Client>( "max subs", c => c.MaxSubscriptions ),
                                                       new ColumnDefinition<PRIRORA.DanteDotNet.ConMon.Client>( "global subs", c => c.GlobalChannelSubscriber.AllSubscriptions.AsString( false, false, " " ) )
                                                   } );

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd( "STate", "Show client state.", Print );
            }
        }

        private void Print()
        {
            // The client is wrapped in a one-element array because the tabulator works on a
            // sequence of rows, so the table always has exactly one data row.
            Console.WriteLine( tabulator.Tabulate( new[] { DanteAPI.ConMonClient }, false ) );
        }
    }
}
