/*
 * Prints routes to the console as a text table. The constructor builds a single tabulator once,
 * with ten columns read from each route, using the shared net manager instance. PrintRoute and
 * PrintRoutes both pass through that same tabulator and the same Tabulate call, so one route and
 * many routes come out in the same layout.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp.OutputFormatting;

namespace RoutingEngine
{
    sealed class RoutePrinter
    {
        /// <summary>
        /// Shared by the creation time and init time columns, so both show a day-first date and a
        /// time with milliseconds.
        /// </summary>
        private const string TimestampFormat = "dd/MM/yyyy hh:mm:ss.fff";
        private readonly Tabulator<Route> tabulator;
        public RoutePrinter()
        {
            tabulator = CreateTabulator(NetManager.Instance);
        }

        private static Tabulator<Route> CreateTabulator(NetManager netManager)
        {
            PriroraAssert.Assert(netManager != null, "netManager != null");
            // Source and destination addresses and the client ID are all rendered with the Minimal
            // flag, so those three cells stay short.
            Func<INetDecoratable, string> decorate = decoratable => decoratable.ToDecoratedString(DecoratedStringFlags.Minimal);
            // InitTimestamp is nullable, and the null-conditional call leaves that cell null when
            // it is unset, whereas the creation time is always formatted.
            return new Tabulator<Route>(
                new ColumnDefinition<Route>("id", route => route.RuntimeUid),
                new ColumnDefinition<Route>("signal", route => route.RoutedSignal),
                new ColumnDefinition<Route>("source", route => decorate(route.Source.Address)),
                new ColumnDefinition<Route>("destination", route => decorate(route.Destination.Address)),
                new ColumnDefinition<Route>("client", route => decorate(route.ClientID)),
                new ColumnDefinition<Route>("ownership", route => route.OwnershipStatus),
                new ColumnDefinition<Route>("layer", route => route.Layer),
                new ColumnDefinition<Route>("creation time", route => route.Timestamp.ToString(TimestampFormat)),
                new ColumnDefinition<Route>("activity", route => route.ActivityStatus),
                new ColumnDefinition<Route>("init time", route => route.InitTimestamp?.ToString(TimestampFormat)));
        }

        public void PrintRoute(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");
            // The single route is wrapped in a one-element array so that it uses exactly the table
            // layout that PrintRoutes uses.
            Console.WriteLine(tabulator.Tabulate(new[] { route }, false));
        }

        public void PrintRoutes(IEnumerable<Route> routes)
        {
            PriroraAssert.Assert(routes != null, "routes != null");
            Console.WriteLine(tabulator.Tabulate(routes, false));
        }
    }
}
