/*
 * Keeps the singleton registry of streaming nodes, keyed by host id, and uses it to set up and
 * tear down the streams of a route's path. RegisteredStreamingNode is raised only after the
 * registry accepts a node. DeregisteringStreamingNode is raised while the node is still
 * registered. ConfigureStreams hands a path without streams to a StreamConfigurer chosen by the
 * path's kind. ReleaseStreams decrements usage on each stream's node and then clears the path.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>Performs streaming of routes across the registered streaming nodes.</summary>
    public sealed class RouteStreamer : Singleton<RouteStreamer>
    {
        private readonly Registry<HostID, StreamingNode> nodes = new Registry<HostID, StreamingNode>();

        public Registry<HostID, StreamingNode> Nodes => nodes;

        public StreamingNode LookupNode(HostID nodeId)
        {
            return Nodes.Get(nodeId);
        }

        /// <summary>Registers the streaming node instance that streams routes</summary>
        /// <param name="streamingNode">The streaming node instance to register.</param>
        /// <returns>True if successfully registered, false otherwise.</returns>
        public bool RegisterStreamingNode(StreamingNode streamingNode)
        {
            PriroraAssert.Assert(streamingNode != null);

            var id = streamingNode.LocalID;
            // When the registry refuses the id, no event is raised and false is returned.
            if (!Nodes.Register(id, streamingNode))
            {
                return false;
            }

            OnRegisteredStreamingNode(new RegistrationEventArgs<HostID>(id));
            return true;
        }

        public bool DeregisterStreamingNode(HostID nodeHostId)
        {
            if (!Nodes.IsRegistered(nodeHostId))
            {
                return false;
            }

            // Raised before Unregister, so listeners can still find the node in Nodes.
            OnDeregisteringStreamingNode(new RegistrationEventArgs<HostID>(nodeHostId));

            if (!Nodes.Unregister(nodeHostId))
            {
                // IsRegistered has just returned true, so Unregister is expected to succeed; the
                // assert flags any other outcome.
                PriroraAssert.Assert(false);
            }

            return true;
        }

        internal Result ConfigureStreams(Route route)
        {
            if (route.Path == null)
            {
                return Result.NoPath;
            }

            // A path that already holds streams counts as configured and is left as it is. Only an
            // empty path reaches the configurer, whose constructor asserts that the path has no
            // streams.
            return route.Path.Streams.Any() 
                ? Result.Ok 
                : StreamConfigurer.CreateStreamConfigurer(route.Path).ConfigureStreaming();
        }

        internal Result ReleaseStreams(Route route)
        {
            foreach (var stream in route.Path.Streams)
            {
                // A stream whose node is no longer registered is skipped rather than failing the
                // release.
                Nodes.Get(stream.NodeID)?.DecrementStreamUsage(stream);
            }

            route.Path.Clear();

            return Result.Ok;
        }

        /// <summary>
        /// Occurs when a streaming node instance has successfully registered.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<HostID>> RegisteredStreamingNode;

        private void OnRegisteredStreamingNode(RegistrationEventArgs<HostID> eventArgs)
        {
            RegisteredStreamingNode?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Occurs when an streaming node instance is about to deregister.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<HostID>> DeregisteringStreamingNode;

        private void OnDeregisteringStreamingNode(RegistrationEventArgs<HostID> eventArgs)
        {
            DeregisteringStreamingNode?.Invoke(this, eventArgs);
        }
    }
}
