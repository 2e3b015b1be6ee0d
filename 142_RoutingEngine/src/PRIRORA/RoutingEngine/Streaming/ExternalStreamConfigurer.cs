/*
 * Builds the chain of streams for an external (non-internal) path by trying candidate connection
 * chains between the source and destination TM hosts until one can be fully allocated. AddStreams
 * pulls chains lazily from GetPreferenceOrderedChains: first chains with no dynamic through node,
 * shortest first, then dynamic chains, with those through the nominated node first. For each
 * chain, TryCreateStreams adds an origin stream, through streams and a destination stream to the
 * inherited Streams list, and clears that list if any step fails. SetNodeNominator must be called
 * once before any dynamic chain is reached.
 */
using RoutingEngine;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>
    /// Implements object for external stream configuring and creation.
    /// Iterates on all possible connection chains from TM to TM and tries to create streams on them.
    /// </summary>
    public sealed class ExternalStreamConfigurer : StreamConfigurer
    {
        #region Fields

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(ExternalStreamConfigurer),
            #region Trace
                SourceLevels.Information
            #endregion
            );

        /// <summary>
        /// Shared by all instances and set once through SetNodeNominator; it is read only when the
        /// dynamic chains are ordered.
        /// </summary>
        private static INominatesNodes s_nodeNominator = null;

        #endregion

        #region Construction

        public ExternalStreamConfigurer(Path path):
            base(path)
        {
            // Rejects internal paths, which this configurer does not handle.
            PriroraAssert.Assert(!Path.IsInternal, "Path is not suitable for external streaming");
        }

        #endregion

        #region Public

        public static void SetNodeNominator(INominatesNodes nodeNominator)
        {
            // A second call trips the assert, so the nominator is meant to be set once per
            // process.
            PriroraAssert.Assert(s_nodeNominator == null, "s_nodeNominator already set.");
            s_nodeNominator = nodeNominator;
        }

        #endregion

        #region StreamConfigurer Overrides

        /// <summary>
        /// Tries the chains in preference order and returns the first Ok result. Failure results
        /// from individual chains are discarded, so when every chain fails, or there are none, the
        /// caller sees only InvalidPath.
        /// </summary>
        protected override Result AddStreams()
        {
            foreach (var connectionChain in GetPreferenceOrderedChains())
            {
                Result res = TryCreateStreams(connectionChain);
                if (res.IsOk())
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, (int)TraceId.TraceInfo,
                        "AddStreams: succeeded on {0}.", connectionChain);
                    return res;
                }
            }

            s_trace.TraceEvent(TraceEventType.Verbose, (int)TraceId.TraceInfo, "AddStreams: failed to find any valid chain of connections.");

            return Result.InvalidPath;
        }

        /// <summary>
        /// A lazy iterator: the connection lookup runs on first enumeration, and the dynamic
        /// ordering, including the nomination call, runs only after every static chain has been
        /// yielded and failed.
        /// </summary>
        private IEnumerable<ConnectionChain> GetPreferenceOrderedChains()
        {
            // The chains are looked up at the TM manager level between the source and destination
            // hosts for this path's signal; a null result means there is no route at all.
            ConnectionID[][] connectionChains = NetManager.Instance.Connections.GetConnectionChains(
                Path.Source.HostID, Path.Destination.HostID, Path.Signal, (ushort)ManagerLevel.TM);

            if (connectionChains == null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, (int)TraceId.TraceInfo, "GetPreferenceOrderedChains: failed to find any valid chain of connections.");
                yield break;
            }

            // Only chains whose AllHostsHaveNodes is set are kept, and the array is built once so both
            // ordering passes use the same set.
            ConnectionChain[] chains =
                connectionChains.Select((connectionArray) => new ConnectionChain(connectionArray)).Where((chain) => chain.AllHostsHaveNodes).ToArray();

            foreach (var chain in OrderChainAccordingToSymbolPreference(chains))
            {
                yield return chain;
            }
            foreach (var chain in OrderDynamicChainsByNomination(chains))
            {
                yield return chain;
            }
        }

        /// <summary>
        /// Static chains are those without a dynamic through node. OrderBy is stable, so chains of
        /// equal length keep their lookup order; for example, lengths 3, 2, 2 are tried as 2, 2, 3.
        /// </summary>
        private static IEnumerable<ConnectionChain> OrderChainAccordingToSymbolPreference(ConnectionChain[] chains)
        {
            foreach (var chain in chains.Where(chain => chain.DynamicThroughNode == null)
                .OrderBy(chain => chain.ConnectionIds.Length))
            {
                yield return chain;
            }
        }

        private IEnumerable<ConnectionChain> OrderDynamicChainsByNomination(ConnectionChain[] chains)
        {
            // Ordering by the bool descending puts chains with NoConnectionRemoved set first.
            ConnectionChain[] dynamicChains = chains.Where(chain => chain.DynamicThroughNode != null)
                .OrderByDescending((chain) => chain.NoConnectionRemoved).ToArray();
            // Distinct ensures each through node is offered to the nominator only once, even if it
            // appears in several chains.
            DynamicStreamingNode[] throughNodes = dynamicChains.Select(chain => chain.DynamicThroughNode).Distinct().ToArray();

            // Reached only once the static chains are exhausted, so a missing nominator shows up
            // only on paths that need a dynamic chain.
            PriroraAssert.Assert(s_nodeNominator != null, "s_nodeNominator not set yet.");
            DynamicStreamingNode nominatedNode = s_nodeNominator.NominateThroughNode(throughNodes, Path);

            Dictionary<bool, IEnumerable<ConnectionChain>> chainsByNomination = dynamicChains
                .GroupBy(chain => chain.DynamicThroughNode == nominatedNode)
                .ToDictionary(group => group.Key, group => group.ToArray().AsEnumerable());

            // Chains through the nominated node come first, then all the others. A group with no
            // chains gives an empty sequence instead of a missing key. GroupBy keeps source order,
            // so the NoConnectionRemoved ordering still holds within each group.
            return new[] { true, false }.SelectMany(nominated =>
                chainsByNomination.TryGetValueOrDefault(nominated, Enumerable.Empty<ConnectionChain>()));
        }

        /// <summary>
        /// Walks the connections in order: index 0 adds the origin stream, each connection with a
        /// successor adds a through stream, and the last one adds the destination stream. For
        /// connections c0, c1, c2 this gives origin(c0, c1), through(c0, c1), through(c1, c2),
        /// destination(c2). A single connection gives origin(c0, null) then destination(c0).
        /// </summary>
        private Result TryCreateStreams(ConnectionChain connectionChain)
        {
            PriroraAssert.Assert(connectionChain != null, "connectionChain is null");

            Connection[] connections = connectionChain.Connections;

            if (connections.Length == 0)
            {
                return Result.NoPath;
            }

            // Stays false on any early return or exception, so the finally block clears Streams
            // and leaves no partial chain for the next candidate.
            bool success = false;

            try
            {
                Connection[] inConnections = connections;

                for (int index = 0; index < inConnections.Length; ++index)
                {
                    var inConnection = inConnections[index];
                    int outIndex = index + 1;
                    Connection outConnection = (inConnections.Length > outIndex) ? inConnections[outIndex] : null;

                    // No continue follows, so the first connection also goes through the
                    // through-or-destination step below.
                    if (index == 0)
                    {
                        Result res = AddOriginStream(inConnection, outConnection);
                        if (!res.IsOk())
                        {
                            return res;
                        }
                    }

                    if (outConnection != null)
                    {
                        Result res = AddThroughStream(inConnection, outConnection);
                        if (!res.IsOk())
                        {
                            return res;
                        }
                    }
                    else
                    {
                        Result res = AddDestinationStream(inConnection);
                        if (!res.IsOk())
                        {
                            return res;
                        }
                    }
                }
                success = true;
            }
            finally
            {
                if (!success)
                {
                    // Clears the whole Streams list, not only the streams added by this attempt.
                    Streams.Clear();
                }
            }

            return Result.Ok;
        }

        private Result AddOriginStream(Connection outConnection, Connection inConnection)
        {
            PriroraAssert.Assert(outConnection != null, "outConnection is null");

            OriginStreamAllocator originFactory = new OriginStreamAllocator(Path);
            Result res = originFactory.AllocateOriginStream(outConnection, inConnection, out OriginStream originStream);

            if (!res.IsOk())
            {
                return res;
            }
            // An Ok result with no stream is still treated as a failure, reported as a source
            // resource shortage.
            if (originStream == null)
            {
                return Result.InsufficientSourceResources;
            }

            Streams.Add(originStream);
            return Result.Ok;
        }

        private Result AddThroughStream(Connection inConnection, Connection outConnection)
        {
            PriroraAssert.Assert(inConnection != null, "inConnection is null");
            PriroraAssert.Assert(outConnection != null, "outConnection is null");
            // If the origin stream already feeds a ThroughStream, that stream is reused as the
            // next entry instead of allocating a new one. This applies only when the last stream
            // is an OriginStream, that is, on the first hop.
            var previousStream = StreamListExtensions.GetLastStream(Streams) as OriginStream;
            if (previousStream?.StreamToFeed is ThroughStream streamTailThroughStream)
            {
                Streams.Add(streamTailThroughStream);
                return Result.Ok;
            }
            // The allocator is given the current Streams so it can take the streams already placed
            // on this chain into account.
            ThroughStreamAllocator optionsStreamFactory = new ThroughStreamAllocator(Path, Streams);
            Result res = optionsStreamFactory.AllocateThroughStream(inConnection, outConnection, out ThroughStream throughStream);

            if (!res.IsOk())
            {
                return res;
            }
            // An Ok result with no through stream is mapped to a general resource shortage.
            if (throughStream == null)
            {
                return Result.InsufficientResources;
            }

            Streams.Add(throughStream);
            return Result.Ok;
        }

        private Result AddDestinationStream(Connection inConnection)
        {
            PriroraAssert.Assert(inConnection != null, "inConnection is null");
            // The destination allocator also receives the streams built so far on this chain.
            TerminalStreamAllocator destinationStreamFactory =
                new TerminalStreamAllocator(Path, Streams);

            Result res = destinationStreamFactory.AllocateTerminalStream(inConnection, out TerminalStream destinationStream);

            if (!res.IsOk())
            {
                return res;
            }
            // An Ok result with no terminal stream is reported as a destination resource shortage.
            if (destinationStream == null)
            {
                return Result.InsufficientDestinationResources;
            }

            Streams.Add(destinationStream);
            return Result.Ok;

        }

        #endregion
    }
}
