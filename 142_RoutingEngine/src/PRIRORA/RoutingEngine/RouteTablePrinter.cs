/*
 * Prints routes to the console as a table of one row per route. A single Tabulator is built in the
 * constructor, with column definitions that read each route's id, signal, decorated source,
 * destination and client addresses, status fields, layer and formatted timestamps. The two print
 * methods feed that same tabulator, so one route and many routes share the same column layout.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine
{
    internal sealed class RouteTablePrinter
    {
        /// <summary>
        /// Day-first with milliseconds. For example, 5 March at 14:07:09.042 prints as "05/03/yyyy
        /// 14:07:09.042".
        /// </summary>
        private const string TimestampFormat = "dd/MM/yyyy HH:mm:ss.fff";

        private readonly Tabulator<Route> tabulator;

        public RouteTablePrinter()
        {
            tabulator = CreateTabulator(NetManager.Instance);
        }

        private static Tabulator<Route> CreateTabulator(NetManager netManager)
        {
            PriroraAssert.Assert(netManager != null, "netManager != null");

            // Source, destination and client are all shown through their decorated string form.
            Func<INetDecoratable, string> decorate = address => address.ToDecoratedString();

            return new Tabulator<Route>(
                new ColumnDefinition<Route>("id", r => r.RuntimeUid),
                new ColumnDefinition<Route>("signal", r => r.RoutedSignal),
                new ColumnDefinition<Route>("source", r => decorate(r.Source.Address)),
                new ColumnDefinition<Route>("destination", r => decorate(r.Destination.Address)),
                new ColumnDefinition<Route>("client", r => decorate(r.ClientID)),
                new ColumnDefinition<Route>("ownership", r => r.OwnershipStatus),
                new ColumnDefinition<Route>("layer", r => r.Layer),
                new ColumnDefinition<Route>("creation time", r => r.Timestamp.ToString(TimestampFormat)),
                new ColumnDefinition<Route>("activity", r => r.ActivityStatus),
                new ColumnDefinition<Route>("init time", r => r.InitTimestamp.HasValue ? r.InitTimestamp.Value.ToString(TimestampFormat) : null));
        }

        public void PrintRoute(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");

            // The single route is wrapped in a one-element array so that it goes through the same
            // tabulation as PrintRoutes.
            Console.WriteLine(tabulator.Tabulate(new[] { route }, false));
        }

        public void PrintRoutes(
            IEnumerable<Route> routes)
        {
            PriroraAssert.Assert(routes != null, "routes != null");

            Console.WriteLine(tabulator.Tabulate(routes, false));
        }
    }
}
