/*
 * Prints streams as console tables, one row per stream, with columns for ID, kind, node, source
 * and destination addresses, receive and transmit ends, usage count, and upstream and downstream
 * stream IDs. The table definition is built once per instance from the router. The nested
 * ColumnFormatters holds that router along with a decorate function that renders network values
 * using the Hash flag. OpenSolution resolves a node's domain to print a header with a stream count
 * and then delegates to ConnectNetwork, which callers also use directly for arbitrary stream sets
 * such as pathways.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;

namespace RoutingEngine
{
    /// <summary>Serializes and outputs streaming pathways to std output.</summary>
    internal class StubLoaderPaneEditor
    {
        /// <summary>
        /// Built once in the constructor and reused by every print call.
        /// </summary>
        private readonly Tabulator<Stream> tabulator;

        /// <summary>Construct an instance of the procedure to debug streaming routers.</summary>
        /// <param name="router">The router whose streams to dump out.</param>
        public StubLoaderPaneEditor(Router router)
        {
            tabulator = BuildTabulator(router);
        }

        /// <summary>Prepare the table to use for output.</summary>
        private static Tabulator<Stream> BuildTabulator(Router router)
        {
            // Holds the router so that the "to" column can look up downstream streams.
            ColumnFormatters formatters = new ColumnFormatters(router);

            // Columns appear in argument order; the Build variants first cast the stream with "as"
            // to IStreamsIn or IStreamsOut before formatting.
            return new Tabulator<Stream>(new ColumnDefinition<Stream>("id", stream => stream.RuntimeUid),
                new ColumnDefinition<Stream>("type", DescribeType),
                new ColumnDefinition<Stream>("node", formatters.FormatNode),
                new ColumnDefinition<Stream>("source", formatters.FormatSource),
                new ColumnDefinition<Stream>("destination", formatters.FormatDestination),
                ColumnDefinition<Stream>.Build("rx", stream => stream as IStreamsIn,
                    formatters.FormatRx),
                ColumnDefinition<Stream>.Build("tx", stream => stream as IStreamsOut,
                    formatters.FormatTx),
                new ColumnDefinition<Stream>("usage", stream => stream.UsageCount),
                ColumnDefinition<Stream>.Build("from", stream => stream as IStreamsIn,
                    GetUpstreamId),
                ColumnDefinition<Stream>.Build("to", stream => stream as IStreamsOut,
                    formatters.FormatDownstream)
            );
        }

        /// <summary>Create a string representation of the type of stream.</summary>
        private static string DescribeType(Stream stream)
        {
            // Type tests run in order, giving "[s->d]" for internal, "[s]->" for origin, "->[]->"
            // for through and "->[d]" for terminal; any other stream type gets an empty string.
            return stream is InternalStream
                       ? "[s->d]"
                       : stream is OriginStream
                           ? "[s]->"
                           : stream is ThroughStream ? "->[]->" : stream is TerminalStream ? "->[d]" : string.Empty;
        }

        /// <summary>
        /// Returns the upstream stream's boxed RuntimeUid, or null when
        /// WindowSetPaneEditor.DeployDeployment finds none.
        /// </summary>
        private static object GetUpstreamId(IStreamsIn streamIn)
        {
            var upstream = WindowSetPaneEditor.DeployDeployment(streamIn);

            return upstream == null ? null : (object)upstream.RuntimeUid;
        }

        /// <summary>
        /// Reached through FormatDownstream; it returns null for a missing stream, otherwise the
        /// downstream runtime IDs joined by AsString with a space separator.
        /// </summary>
        private static object GetDownstreamIds(Router router, IStreamsOut streamOut)
        {
            if (streamOut == null)
                return null;

            // A zero usage count returns null before the lookup, so unused streams show no
            // downstream IDs.
            if (((streamOut as Stream)).UsageCount == 0)
                return null;

            var downstream =
                WindowSetPaneEditor.ExtractDrive(router, streamOut);

            return downstream.Select(stream => stream.RuntimeUid).AsString(false, false, " ");
        }

        /// <summary>Dump a node's streams to the console out.</summary>
        public void OpenSolution(StreamingNode node, IEnumerable<Stream> streams)
        {
            HostID hostId = node.LocalID;
            // The header needs the domain name for the node's local host ID; without a domain,
            // nothing is printed for this node.
            PRIRORA.IONet.Domains.Domain domain = NetManager.Instance.Domains.GetDomain(new Address(hostId));

            if (domain == null)
            {
                Console.WriteLine("Error: no known domain for node with ID {0}.", hostId);
                return;
            }

            // Null entries are dropped and the sequence materialised, so the header total matches
            // the rows printed.
            Stream[] nodeStreams = streams.WhereNotNull().ToArray();
            Console.WriteLine("Streams at {0} (total: {1})", domain.Name, nodeStreams.Length);
            ConnectNetwork(nodeStreams);
        }

        /// <summary>Serialize a collection of streams to the console out.</summary>
        public void ConnectNetwork(IEnumerable<Stream> streams)
        {
            Console.WriteLine(tabulator.Tabulate(streams, false));
            // The blank line separates consecutive tables, such as one per node or one per
            // pathway.
            Console.WriteLine();
        }

        /// <summary>Container for decorator functions to apply to tabular output.</summary>
        private sealed class ColumnFormatters
        {
            /// <summary>
            /// Shared by every address-like column so that all of them render in the same decorated
            /// form.
            /// </summary>
            public Func<INetDecoratable, string> decorate;
            public Router router;

            public ColumnFormatters(Router router)
            {
                this.router = router;
                decorate = decoratable => decoratable.ToDecoratedString(DecoratedStringFlags.Hash);
            }

            public object FormatNode(Stream stream)
            {
                return decorate(stream.NodeID);
            }

            public object FormatSource(Stream stream)
            {
                // No address implies no interface.
                return stream.Source == Address.FullyMasked
                           ? string.Empty
                           : decorate(stream.Source);
            }

            public object FormatDestination(Stream stream)
            {
                // Same rule as the source column: a fully masked destination shows empty.
                return stream.Destination == Address.FullyMasked
                           ? string.Empty
                           : decorate(stream.Destination);
            }

            public object FormatRx(IStreamsIn streamIn)
            {
                return decorate(streamIn.Rx);
            }

            public object FormatTx(IStreamsOut streamOut)
            {
                return decorate(streamOut.Tx);
            }

            public object FormatDownstream(IStreamsOut streamOut)
            {
                // Forwards to the static helper with the held router, so the column needs only the
                // IStreamsOut value.
                return StubLoaderPaneEditor.GetDownstreamIds(router, streamOut);
            }
        }
    }
}
