/*
 * Finds or creates the origin stream for a path on the host where a connection starts. Steps run
 * in order: an existing origin stream is reused, a non-dynamic origin node gives up, and otherwise
 * the dynamic node's stream builder creates one, tied to the destination's input stream when one
 * exists.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal sealed class OriginStreamAllocator : PathAllocator
    {
        public OriginStreamAllocator(Path path)
            : base(path) {
        }

        public Result AllocateOriginStream(Connection originConnection, Connection targetConnection, out OriginStream originStream) {
            PriroraAssert.Assert(originConnection is not null, "originConnection is null");
            // Set first so each early return hands the caller a null stream.
            originStream = null;
            StreamingNode originNode = Router.Instance.RouteStreamer.Nodes.Get(originConnection.FromTerminal.HostID);
            if (originNode == null) {
                return Result.UnknownNode;
            }

            originStream = originNode.FindOriginStream(Path, originConnection);
            if (originStream != null) {
                return Result.Ok;
            }

            if (originNode is not DynamicStreamingNode dynamicThroughNode) {
                return Result.NoStream;
            }

            StreamingNode destinationNode = Router.Instance.RouteStreamer.Nodes.Get(originConnection.ToTerminal.HostID);
            if (destinationNode == null) {
                return Result.UnknownNode;
            }

            if (!originConnection.IsVirtual) {
                // For a non-virtual connection with an existing input stream at the destination,
                // the new origin stream takes that input stream's Rx slot number.
                if (destinationNode.FindInputStream(Path, originConnection, targetConnection) is {} streamIn) {
                    short slotNumber = streamIn.Rx.SlotNumber;
                    return dynamicThroughNode.StreamBuilder.CreateOriginStream(NetManager.Instance.LocalId, Path, originConnection, slotNumber, streamIn, out originStream);
                }
            }

            // Without such an input stream, a static destination gives NoStream and any other
            // destination gets a freshly allocated origin stream.
            return destinationNode is StaticStreamingNode
                ? Result.NoStream
                : dynamicThroughNode.StreamBuilder.AllocateAndCreateOriginStream(NetManager.Instance.LocalId, Path, originConnection, out originStream);
        }
    }
}
