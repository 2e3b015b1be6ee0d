/*
 * Picks which dynamic streaming node a routing path should pass through by matching the path's
 * endpoints against each node's through streams. The source address is tried first as a Dante
 * source, then as an AES67 source. Only if it is neither is the destination address tried as a
 * Dante destination. Each typed overload scans the nodes in the given order and returns the first
 * one whose ThroughStreams the ThroughStreamLookup reports a match for, or null.
 */
using PRIRORA.DanteRouting.IO;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.DanteRouting.Streaming
{
    /// <summary>
    /// Nominates dynamic streaming nodes.
    /// </summary>
	public sealed class StreamingNodesNominator : INominatesNodes
	{
        /// <summary>
        /// Both lookups are taken from singleton instances when the nominator is constructed.
        /// </summary>
        private readonly DanteIoRegistry danteIO = DanteIoRegistry.Instance;
        private readonly global::DanteRouting.ThroughStreamLookup audioSourceLookup = Singleton<global::DanteRouting.ThroughStreamLookup>.Instance;
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("StreamingNodesNominator", SourceLevels.Information);

        /// <summary>
        /// Nominates dynamic streaming node.
        /// </summary>
        /// <param name="dynamicStreamingNodes">Dynamic streaming nodes to nominate from.</param>
        /// <param name="path">Path to nominate for.</param>
        /// <returns>Dynamic streaming node through which to route the given path.</returns>
        public DynamicStreamingNode NominateThroughNode(DynamicStreamingNode[] dynamicStreamingNodes, Path path)
        {
            Logger.TraceEvent(TraceEventType.Verbose, "Nominating DynamicStreamingNode for path {0}", path);

            var sourceAddress = path.Source;

            var danteAudioSource = danteIO.Sources.GetByAddress(sourceAddress);
            // Once the source resolves as Dante, the result is final: a miss returns null without
            // falling through to the AES67 or destination checks.
            if (danteAudioSource != null) return NominateThroughNode(dynamicStreamingNodes, danteAudioSource);

            Aes67AudioSource aes67AudioSource;
            // The same rule holds for a registered AES67 source: no node match means null, with no
            // destination check.
            if (Aes67IORegistry.TryGetAes67AudioSource(sourceAddress, out aes67AudioSource)) return NominateThroughNode(dynamicStreamingNodes, aes67AudioSource);

            // The destination is consulted only for paths whose source is in neither registry.
            var destinationAddress = path.Destination;
            var danteAudioDest = danteIO.Dests.GetByAddress(destinationAddress);
            if (danteAudioDest != null) return NominateThroughNode(dynamicStreamingNodes, danteAudioDest);

            return null;
        }

        private DynamicStreamingNode NominateThroughNode(IEnumerable<DynamicStreamingNode> nodes, IDanteAudioSource source)
        {
            Logger.TraceEvent(TraceEventType.Verbose, "Nominating DynamicStreamingNode for Dante audio source {0}", source);

            // Array order decides among several matching nodes, since the first match wins; an
            // empty array gives null.
            foreach(var node in nodes)
            {
                if (audioSourceLookup.Lookup(node.ThroughStreams, source) !=null)
                {
                    Logger.TraceEvent(TraceEventType.Verbose, "Found DynamicStreamingNode {0}", node);
                    return node;
                }
            }

            return null;
        }

        private DynamicStreamingNode NominateThroughNode(IEnumerable<DynamicStreamingNode> nodes, Aes67AudioSource source)
        {
            Logger.TraceEvent(TraceEventType.Verbose, "Nominating DynamicStreamingNode for AES67 audio source {0}", source);

            foreach (var node in nodes)
            {
                if (audioSourceLookup.Lookup(node.ThroughStreams, source) != null)
                {
                    Logger.TraceEvent(TraceEventType.Verbose, "Found DynamicStreamingNode {0}", node);
                    return node;
                }
            }

            return null;
        }

        private DynamicStreamingNode NominateThroughNode(IEnumerable<DynamicStreamingNode> nodes, IDanteAudioDest destination)
        {
            Logger.TraceEvent(TraceEventType.Verbose, "Nominating DynamicStreamingNode for dest {0}", destination);

            foreach (var node in nodes)
            {
                // Destinations are matched with the same ThroughStreamLookup instance as sources,
                // through its overload for Dante destinations.
                if (audioSourceLookup.Lookup(node.ThroughStreams, destination) != null)
                {
                    Logger.TraceEvent(TraceEventType.Verbose, "Found DynamicStreamingNode {0}", node);
                    return node;
                }
            }

            return null;
        }
    }
}
