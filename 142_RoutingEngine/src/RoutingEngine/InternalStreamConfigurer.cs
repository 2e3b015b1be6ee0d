/*
 * Resolves the single stream of an internal path on the node that owns the path's source. An
 * existing internal stream is reused; otherwise a dynamic node may build a new one.
 */
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal sealed class InternalStreamConfigurer : StreamConfigurer
    {
        public InternalStreamConfigurer(Path path) : base(path)
        {
            PriroraAssert.Assert(Path.IsInternal, "Path is not suitable for internal streaming");
        }

        protected override Result AddStreams()
        {
            StreamingNode streamingNode = Router.Instance.RouteStreamer.Nodes.Get(Path.Source.HostID);
            if (streamingNode == null)
            {
                return Result.UnknownNode;
            }

            // Looks for an existing stream first. A new stream is created only when none exists
            // and the node is a DynamicStreamingNode.
            InternalStream internalStream = streamingNode.FindInternalStream(Path);
            if (internalStream == null)
            {
                var dynamicStreamingNode = streamingNode as DynamicStreamingNode;
                if (dynamicStreamingNode == null)
                {
                    return Result.UnknownStream;
                }

                var localId = NetManager.Instance.LocalId;
                var result = dynamicStreamingNode.StreamBuilder.CreateInternalStream(localId, Path, out internalStream);
                if (!result.IsOk())
                {
                    return result;
                }

                // Creation can report success yet give no stream; that case is returned as
                // InsufficientResources.
                if (internalStream == null)
                {
                    return Result.InsufficientResources;
                }
            }

            Streams.Add(internalStream);
            return Result.Ok;
        }
    }
}
