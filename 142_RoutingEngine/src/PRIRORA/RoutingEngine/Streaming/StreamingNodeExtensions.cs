/*
 * Extension methods that query a StreamingNode's four stream collections (internal, origin,
 * through and terminal). They combine them into input, output or complete views, or pick one
 * stream that matches a path's signal, source or destination and a connection's terminal. Through
 * streams appear in both the input and the output view, since they receive and also send.
 * FindInputStream is the only lookup that can do more than search: it may call
 * NominateThroughStream on a dynamic node, or AddAdditionalTerminalStream when no free terminal
 * stream matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Streaming
{
    public static class StreamingNodeExtensions
    {
        internal static IEnumerable<Stream> GetAllStreams(this StreamingNode node)
        {
            PriroraAssert.Assert(node != null, "node is null");
            // ToArray copies the combined streams into an array when the method is called, so the
            // result is a snapshot of the node's collections at that moment.
            return Enumerables.Flatten<Stream>(new IEnumerable<Stream>[] { node.InternalStreams, node.OriginStreams, node.ThroughStreams, node.TerminalStreams }).ToArray();
        }

        /// <summary>
        /// Origin and through streams are the ones with a Tx side; unlike GetAllStreams, node is
        /// not asserted here.
        /// </summary>
        internal static IEnumerable<IStreamsOut> GetOutputStreams(this StreamingNode node)
        {
            return Enumerables.Flatten<IStreamsOut>(new IEnumerable<IStreamsOut>[] { node.OriginStreams, node.ThroughStreams });
        }

        /// <summary>
        /// Terminal and through streams are the ones with an Rx side; node is not asserted here
        /// either.
        /// </summary>
        internal static IEnumerable<IStreamsIn> GetInputStreams(this StreamingNode node)
        {
            return Enumerables.Flatten<IStreamsIn>(new IEnumerable<IStreamsIn>[] { node.TerminalStreams, node.ThroughStreams });
        }

        /// <summary>
        /// Signal, source and destination must all match; returns null when no internal stream
        /// does, and path itself is not asserted.
        /// </summary>
        internal static InternalStream FindInternalStream(this StreamingNode node, Path path)
        {
            PriroraAssert.Assert(node != null, "node is null");
            return node.InternalStreams.FirstOrDefault(stream => stream.Signal == path.Signal && stream.Source == path.Source && stream.Destination == path.Destination);
        }

        internal static OriginStream FindOriginStream(this StreamingNode node, Path path, Connection txConnection)
        {
            PriroraAssert.Assert(node != null, "node is null");
            PriroraAssert.Assert(path != null, "path is null");
            PriroraAssert.Assert(txConnection != null, "txConnection is null");
            // Origin streams are told apart by the terminal they transmit from, so the same signal
            // and source leaving on two terminals gives two distinct origin streams.
            return node.OriginStreams.FirstOrDefault(stream => stream.Signal == path.Signal && stream.Source == path.Source && stream.Tx.Terminal.Equals(txConnection.FromTerminal));
        }

        internal static IStreamsIn FindInputStream(this StreamingNode node, Path path, Connection rxConnection, Connection txConnection = null)
        {
            PriroraAssert.Assert(node != null, "node is null");
            PriroraAssert.Assert(path != null, "path is null");
            PriroraAssert.Assert(rxConnection != null, "rxConnection is null");

            // A Tx connection means the path passes through this node and needs a through stream;
            // without one the path ends here and a terminal stream is wanted.
            if (txConnection != null)
            {
                var dyn = node as DynamicStreamingNode;
                if (dyn != null)
                {
                    // A dynamic node first gets to nominate a through stream for this rx/tx pair;
                    // a null result, or a node that is not dynamic, falls back to the search
                    // below.
                    var stream = dyn.NominateThroughStream(rxConnection, txConnection, path.Destination, path.Signal);

                    if (stream != null)
                        return stream;
                }

                // Only through streams with no feeding stream yet, the same signal, receiving on
                // rxConnection.ToTerminal and sending from txConnection.FromTerminal qualify; if
                // none does, null is returned and nothing is created.
                return node.ThroughStreams
                    .Unallocated()
                    .Where(input => input.Signal == path.Signal)
                    .WhereBetween(rxConnection, txConnection)
                    .FirstOrDefault();
            }

            var rxTerminal = rxConnection.ToTerminal;
            var terminalStream = node.TerminalStreams
                  .Unallocated()
                  .Where(stream => stream.Signal == path.Signal)
                  .TerminatingAt(path.Destination, rxTerminal)
                  .FirstOrDefault();

            if (terminalStream == null)
            {
                // When no unallocated terminal stream matches, one is added for this destination
                // and terminal, so a failed search does not end the lookup here.
                terminalStream = node.AddAdditionalTerminalStream(path.Destination, rxTerminal);
            }

            return terminalStream;
        }

        /// <summary>
        /// Unlike FindInputStream, FeedingStream is not checked; the first matching stream with
        /// UsageCount zero is returned, or null, and nothing is created.
        /// </summary>
        internal static TerminalStream FindTerminalStream(this StreamingNode node, Path path, Connection rxConnection, short txSlotNumber)
        {
            PriroraAssert.Assert(node != null, "node is null");
            PriroraAssert.Assert(path != null, "path is null");
            PriroraAssert.Assert(rxConnection != null, "rxConnection is null");
            
            var streams = node.TerminalStreams
                .Where(stream => stream.Signal == path.Signal)
                .TerminatingAt(path.Destination, rxConnection.ToTerminal);

            // On a real connection the receiving slot must equal the sender's slot, e.g.
            // txSlotNumber 3 only matches streams with Rx.SlotNumber 3; a virtual connection skips
            // this check.
            if (!rxConnection.IsVirtual)
                streams = streams.Where(stream => stream.Rx.SlotNumber == txSlotNumber);

            return streams.FirstOrDefault(stream => stream.UsageCount == 0);
        }

        /// <summary>
        /// Returns null for any flow other than Tx or Rx. Only the port is compared, so streams on
        /// every terminal of that port are counted. Duplicate slot numbers are kept.
        /// </summary>
        public static short[] GetSlotsAllocatedOnConnection(this StreamingNode node, Connection connection)
        {
            PriroraAssert.Assert(node != null, "node is null");
            PriroraAssert.Assert(connection != null, "connection is null");
            // Through streams can be counted for both flows, because they are in the output view
            // and in the input view.
            switch (connection.SignalFlows)
            {
                case SignalFlows.Tx:
                    return node.GetOutputStreams()
                        .Where(stream => stream.Tx.Terminal.Port == connection.FromTerminal.Port)
                        .Select(stream => stream.Tx.SlotNumber).ToArray();
                case SignalFlows.Rx:
                    return node.GetInputStreams()
                        .Where(stream => stream.Rx.Terminal.Port == connection.ToTerminal.Port)
                        .Select(stream => stream.Rx.SlotNumber).ToArray();
            }
            return null;
        }
    }
}
