/*
 * Chooses which dynamic streaming node should carry a path by finding the first node whose through
 * streams already match one end of the path. The path's source address is looked up as a Dante
 * source and then as an AES67 source. Only if both lookups fail is the destination address looked
 * up as a Dante destination. Matching is done by the shared ThroughStreamLookup, and nodes are
 * scanned in the order given, so the earliest match wins. Null is returned when no end resolves or
 * no node matches.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteRouting;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteRouting
{
    [Export(typeof(INominatesNodes))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class StreamingNodesNominator : INominatesNodes
    {
        static readonly SeverityTraceSource Log = new SeverityTraceSource(@"StreamingNodesNominator", SourceLevels.Information);

        readonly DanteIoRegistry registry = DanteIoRegistry.Instance;
        readonly ThroughStreamLookup streamMatcher = Singleton<ThroughStreamLookup>.Instance;

        public DynamicStreamingNode NominateThroughNode(DynamicStreamingNode[] dynamicStreamingNodes, Path path)
        {
            Log.TraceEvent(TraceEventType.Verbose, "Nominating DynamicStreamingNode for path {0}", path);

            var sourceAddress = path.Source;
            var source = registry.Sources.GetByAddress(sourceAddress);
            // Once the source resolves, the destination is never consulted, even when no node
            // matches the source and null comes back.
            if (source != null)
            {
                return NominateForSource(dynamicStreamingNodes, source);
            }

            if (Aes67IORegistry.TryGetAes67AudioSource(sourceAddress, out var aes67Source))
            {
                return NominateForSource(dynamicStreamingNodes, aes67Source);
            }

            var destAddress = path.Destination;
            var dest = registry.Dests.GetByAddress(destAddress);
            if (dest != null)
            {
                return NominateForDest(dynamicStreamingNodes, dest);
            }

            // Neither end is a registered Dante or AES67 endpoint, so null is returned.
            return default(DynamicStreamingNode);
        }

        DynamicStreamingNode NominateForSource(IEnumerable<DynamicStreamingNode> nodes, IDanteAudioSource source)
        {
            Log.TraceEvent(TraceEventType.Verbose, "Nominating DynamicStreamingNode for Dante audio source {0}", source);
            // For example, with nodes [A, B, C] where both B and C carry a through stream for the
            // source, B is returned and C is never checked.
            foreach (var node in nodes)
            {
                if (streamMatcher.Lookup(node.ThroughStreams, source) != null)
                {
                    Log.TraceEvent(TraceEventType.Verbose, "Found DynamicStreamingNode {0}", node);
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan as the Dante overload; only the ThroughStreamLookup overload for AES67 sources
        /// differs.
        /// </summary>
        DynamicStreamingNode NominateForSource(IEnumerable<DynamicStreamingNode> nodes, Aes67AudioSource source)
        {
            Log.TraceEvent(TraceEventType.Verbose, "Nominating DynamicStreamingNode for AES67 audio source {0}", source);
            foreach (var node in nodes)
            {
                if (streamMatcher.Lookup(node.ThroughStreams, source) != null)
                {
                    Log.TraceEvent(TraceEventType.Verbose, "Found DynamicStreamingNode {0}", node);
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Reached only when the source address is unknown to both source registries.
        /// </summary>
        DynamicStreamingNode NominateForDest(IEnumerable<DynamicStreamingNode> nodes, IDanteAudioDest dest)
        {
            Log.TraceEvent(TraceEventType.Verbose, "Nominating DynamicStreamingNode for dest {0}", dest);
            foreach (var node in nodes)
            {
                if (streamMatcher.Lookup(node.ThroughStreams, dest) != null)
                {
                    Log.TraceEvent(TraceEventType.Verbose, "Found DynamicStreamingNode {0}", node);
                    return node;
                }
            }

            return null;
        }
    }
}
