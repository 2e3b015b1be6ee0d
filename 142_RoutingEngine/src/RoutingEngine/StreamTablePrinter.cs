/*
 * Renders streams as a console table. The constructor builds one Tabulator whose columns each map
 * a Stream to a cell, and both print methods reuse it. PrintNodeStreams looks up the node's domain
 * to write a header and then hands the streams to PrintStreams, which writes the table followed by
 * a blank line. The "to" column captures the router given at construction, so fed-stream lookups
 * use that router for the whole life of the printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal class StreamTablePrinter
    {
        private readonly Tabulator<Stream> tabulator;

        public StreamTablePrinter(Router router)
        {
            this.tabulator = CreateTabulator(router);
        }

        private static Tabulator<Stream> CreateTabulator(Router router)
        {
            // Shared by the node, address and rx/tx columns, so each cell asks for a name where
            // one is available instead of the raw identifier.
            Func<INetDecoratable, string> decorate =
                d => d.ToDecoratedString(DecoratedStringFlags.NameIfPossible);

            return new Tabulator<Stream>(
                new ColumnDefinition<Stream>("id",
                    s => s.RuntimeUid),
                new ColumnDefinition<Stream>("type",
                    s =>
                    {
                        // The kinds are tested in this order, and a stream matching none of the
                        // four gets an empty type cell.
                        if (s is InternalStream) return "[s->d]";
                        if (s is OriginStream) return "[s]->";
                        if (s is ThroughStream) return "->[]->";
                        if (s is TerminalStream) return "->[d]";
                        return string.Empty;
                    }),
                new ColumnDefinition<Stream>("node",
                    s => decorate(s.NodeID)),
                new ColumnDefinition<Stream>("source",
                    s =>
                    {
                        // A fully masked source is shown as a blank cell rather than being
                        // decorated.
                        if (s.Source == Address.FullyMasked)
                            return string.Empty;

                        return decorate(s.Source);
                    }),
                new ColumnDefinition<Stream>("destination",
                    s =>
                    {
                        // Same rule as the source column: a fully masked destination is left
                        // blank.
                        if (s.Destination == Address.FullyMasked)
                            return string.Empty;

                        return decorate(s.Destination);
                    }),
                ColumnDefinition<Stream>.Build<IStreamsIn>("rx", s => s as IStreamsIn,
                    rx => decorate(rx.Rx),
                    (object) null
                ),
                ColumnDefinition<Stream>.Build<IStreamsOut>("tx", s => s as IStreamsOut,
                    tx => decorate(tx.Tx),
                    (object) null
                ),

                new ColumnDefinition<Stream>("usage",
                    s => s.UsageCount
                ),
                ColumnDefinition<Stream>.Build<IStreamsIn>("from", s => s as IStreamsIn,
                    source =>
                    {
                        // Shows the runtime ID of the stream feeding this stream's input, or null
                        // when GetFeedingStream finds none.
                        var stream = RouterExtensions.GetFeedingStream(source);
                        if (stream == null) return null;

                        return stream.RuntimeUid;
                    },
                    (object) null
                ),
                ColumnDefinition<Stream>.Build<IStreamsOut>("to", s => s as IStreamsOut,
                    destination =>
                    {
                        // The cast to IStreamsOut yields null for streams without an output, so
                        // this guard covers them.
                        if (destination == null) return null;

                        // An unused stream skips the router lookup and yields null, so it shows no
                        // fed streams.
                        if ((destination as Stream).UsageCount == 0) return null;

                        // Collects the runtime IDs of every stream the router reports as fed by
                        // this one into a single string, using a space as the separator argument.
                        return RouterExtensions.GetFedStreams(router, destination)
                            .Select(s => s.RuntimeUid)
                            .AsString(false, false, " ", null, null);
                    },
                    (object) null
                )
            );
        }

        public void PrintNodeStreams(StreamingNode node, IEnumerable<Stream> streams)
        {
            // The node's local ID is wrapped in an Address so the domain registry can be searched
            // for the name used in the header.
            var hostID = node.LocalID;

            var domain = NetManager.Instance.Domains.GetDomain(new Address(hostID));
            // Without a domain there is no name for the header, so the node's streams are not
            // printed at all.
            if (domain == null)
            {
                Console.WriteLine("Error: no known domain for node with ID {0}.", hostID);
                return;
            }

            // Materialised once so the header count and the printed rows come from the same array,
            // with null entries dropped first.
            var streamArray = streams.WhereNotNull().ToArray();

            Console.WriteLine("Streams at {0} (total: {1})", domain.Name, streamArray.Length);
            PrintStreams(streamArray);
        }

        public void PrintStreams(IEnumerable<Stream> streams)
        {
            Console.WriteLine(this.tabulator.Tabulate(streams, false));
            // The blank line separates consecutive tables, such as one per pathway or one per
            // node.
            Console.WriteLine();
        }
    }
}
