/*
 * Finds or creates the through stream that carries a path across one node, from where rxConnection
 * arrives to where txConnection leaves. The feeding stream is the last element of the stream list
 * and must be an OriginStream. A through stream already fed by that origin and leaving from the
 * same terminal is reused. Otherwise the dynamic transit node is asked for one. Missing nodes, a
 * static next node and an unsuitable feeding stream each return a Result code.
 */
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    class ThroughStreamAllocator : PathAllocator
    {
        readonly List<Stream> streams;

        public ThroughStreamAllocator(PRIRORA.RoutingEngine.Path path, List<Stream> streams):base(path)
        {
            PriroraAssert.Assert(streams != null);
            this.streams = streams;
        }

        StreamingNode GetTransitNode(Connection rxConnection, Connection txConnection)
        {
            var hostId = rxConnection.ToTerminal.HostID;

            // Both connections must meet on the same host; if they do not, an ArgumentException is
            // thrown instead of returning a Result.
            if (hostId != txConnection.FromTerminal.HostID)
            {
                throw new System.ArgumentException("Invalid combination of connections");
            }

            return PRIRORA.RoutingEngine.Router.Instance.RouteStreamer.Nodes.Get(hostId);
        }

        public PRIRORA.RoutingEngine.Result AllocateThroughStream(Connection rxConnection, Connection txConnection, out ThroughStream throughStream)
        {
            PriroraAssert.Assert(rxConnection != null, "rxConnection is null");
            PriroraAssert.Assert(txConnection != null, "txConnection is null");

            throughStream = null;

            var transitNode = GetTransitNode(rxConnection, txConnection);
            if (transitNode == null)
            {
                return PRIRORA.RoutingEngine.Result.UnknownNode;
            }

            var nextNode = PRIRORA.RoutingEngine.Router.Instance.RouteStreamer.Nodes.Get(txConnection.ToTerminal.HostID);
            if (nextNode == null)
            {
                return PRIRORA.RoutingEngine.Result.UnknownNode;
            }

            // The next node is checked before the transit node's own type, so a static next hop
            // gives NotSupported even when the transit node is dynamic.
            if (nextNode is StaticStreamingNode)
            {
                return PRIRORA.RoutingEngine.Result.NotSupported;
            }

            var dynamicStreamingNode = transitNode as DynamicStreamingNode;
            
            if (dynamicStreamingNode == null)
            {
                return PRIRORA.RoutingEngine.Result.NoStream;
            }

            // Only an OriginStream is accepted as the feeding stream; any other last element fails
            // the cast and gives NoStream.
            var stream = StreamListExtensions.GetLastStream(this.streams) as OriginStream;

            if (stream == null)
            {
                PriroraAssert.Fail("feedingStream is null");
                return PRIRORA.RoutingEngine.Result.NoStream;
            }

            short txSlotNumber = stream.Tx.SlotNumber;
            
            // A match depends only on the feeding origin and txConnection's FromTerminal, not on
            // rxConnection.
            throughStream = transitNode.ThroughStreams.FirstAllocated(stream, txConnection);

            if (throughStream == null)
            {
                // The dynamic node is given the origin's Tx slot and the path; a null result is
                // reported as InsufficientResources.
                throughStream = dynamicStreamingNode.GetThroughStream(rxConnection, txSlotNumber, txConnection, stream, Path);
            }

            if (throughStream == null)
            {
                return PRIRORA.RoutingEngine.Result.InsufficientResources;
            }

            return PRIRORA.RoutingEngine.Result.Ok;
        }
    }
}
