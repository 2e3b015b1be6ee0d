/*
 * Finds or creates the terminal stream where a path ends, on the node that rxConnection arrives
 * at. The stream list given to the constructor holds the stream that feeds it, and that stream's
 * Tx slot decides which terminal stream is acceptable. An existing free match is used first; after
 * that only a dynamic node can build one.
 */
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    class TerminalStreamAllocator : PathAllocator
    {
        readonly List<Stream> streams;

        public TerminalStreamAllocator(PRIRORA.RoutingEngine.Path path, List<Stream> streams) : base(path)
        {
            this.streams = streams;
        }

        public PRIRORA.RoutingEngine.Result AllocateTerminalStream(Connection rxConnection, out TerminalStream terminalStream)
        {
            PriroraAssert.Assert(rxConnection != null, "rxConnection is null");

            terminalStream = null;

            var node = PRIRORA.RoutingEngine.Router.Instance.RouteStreamer.Nodes.Get(rxConnection.ToTerminal.HostID);

            if (node == null)
            {
                return PRIRORA.RoutingEngine.Result.UnknownNode;
            }

            // The last stream in the list must be able to transmit; if it is not an IStreamsOut
            // the cast gives null and the method returns NoStream.
            var feedingStream = StreamListExtensions.GetLastStream(this.streams) as IStreamsOut;

            if (feedingStream == null)
            {
                PriroraAssert.Fail("feedingStream is null");
                return PRIRORA.RoutingEngine.Result.NoStream;
            }

            // E.g. a feeding stream transmitting on slot 5 only matches terminal streams receiving
            // on slot 5 when the connection is not virtual.
            var txSlotNumber = feedingStream.Tx.SlotNumber;
            terminalStream = node.FindTerminalStream(Path, rxConnection, txSlotNumber);

            if (terminalStream != null)
            {
                return PRIRORA.RoutingEngine.Result.Ok;
            }

            // A static node is never asked to build a stream, so a failed search ends with
            // NoStream.
            if (node is StaticStreamingNode)
            {
                return PRIRORA.RoutingEngine.Result.NoStream;
            }

            var dynamicStreamingNode = node as DynamicStreamingNode;

            if (dynamicStreamingNode != null)
            {
                // The builder sets terminalStream, and its Result is passed back unchanged.
                return dynamicStreamingNode.StreamBuilder.CreateTerminalStream(NetManager.Instance.LocalId, Path, rxConnection, txSlotNumber, out terminalStream);
            }

            return PRIRORA.RoutingEngine.Result.NoStream;
        }
    }
}
