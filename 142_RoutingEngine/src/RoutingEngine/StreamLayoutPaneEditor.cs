using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RoutingEngine
{
	/// <summary>
	/// This class is responsible for configuring the streams of paths that are external.
	/// </summary>
	internal sealed class StreamLayoutPaneEditor : ProcessManagerPaneEditor
	{
		/// <summary>The tracer.</summary>
		private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("ExternalStreamConfigurer", SourceLevels.Information);

		public StreamLayoutPaneEditor(Path path) : base(path)
		{
			// Only external paths may use this editor. Internal paths are rejected at
			// construction.
			PriroraAssert.Assert(!Path.IsInternal, "Path is not suitable for external streaming");
		}

		/// <summary>
		/// Tries the preference-ordered connection chains in turn and keeps the streams of the first chain
		/// for which all streams could be added.
		/// </summary>
		/// <returns>The result of the attempt to add the streams.</returns>
		protected override Result ExtractDrive()
		{
			// The chain sequence is lazy, so nomination runs only if every direct chain fails. A
			// failed chain leaves Streams empty before the next chain is tried, because
			// AddChainStreams clears Streams on failure.
			foreach (OutlineOptionsPaneEditor connectionChain in GetPreferenceOrderedChains())
			{
				Result res = AddChainStreams(connectionChain);

				if (res.IsOk())
				{
					Tracer.TraceEvent(TraceEventType.Verbose, 0, "AddStreams: succeeded on {0}.", connectionChain);
					return res;
				}
			}

			Tracer.TraceEvent(TraceEventType.Verbose, 0, "AddStreams: failed to find any valid chain of connections.");
			return Result.InvalidPath;
		}

		/// <summary>
		/// Orders the available connection chains: first the chains without a dynamic through node,
		/// then the chains through dynamic nodes, ordered by nomination in the OrderByNomination function.
		/// </summary>
		/// <returns>The ordered chains.</returns>
		private IEnumerable<OutlineOptionsPaneEditor> GetPreferenceOrderedChains()
		{
			// Ensure we have available connections
			ConnectionID[][] preferenceOrderedChains = NetManager.Instance.Connections.GetConnectionChains(Path.Source.HostID, Path.Destination.HostID, Path.Signal, 2);
			// A null result means no chains are available. The iterator then ends empty, and
			// ExtractDrive returns InvalidPath.
			if (preferenceOrderedChains == null)
			{
				Tracer.TraceEvent(TraceEventType.Verbose, 0, "GetPreferenceOrderedChains: failed to find any valid chain of connections.");
				yield break;
			}

			// Only chains whose ExitOptions is true are kept. The array is built once because both
			// ordering passes below read it.
			OutlineOptionsPaneEditor[] asConnections = preferenceOrderedChains.Select(ids => new OutlineOptionsPaneEditor(ids)).Where(chain => chain.ExitOptions).ToArray();

			// Output
			foreach (OutlineOptionsPaneEditor connectionChain in OrderDirectChains(asConnections))
			{
				yield return connectionChain;
			}

			foreach (OutlineOptionsPaneEditor connectionChain in OrderByNomination(asConnections))
			{
				yield return connectionChain;
			}
		}

		/// <summary>
		/// Selects the chains without a dynamic through node, shortest first.
		/// </summary>
		/// <returns>A sorted list of the incoming connections.</returns>
		private static IEnumerable<OutlineOptionsPaneEditor> OrderDirectChains(OutlineOptionsPaneEditor[] chains)
		{
			// Chains without a dynamic through node are tried by connection count, so a
			// two-connection chain is tried before a three-connection chain.
			return chains.Where(chain => chain.DynamicThroughNode == null).OrderBy(chain => chain.ConnectionIds.Length);
		}

		/// <summary>
		/// Applies the nomination heuristic to the chains that pass a dynamic through node: chains whose node
		/// was nominated by a node nominator come first.
		/// </summary>
		/// <param name="chains">The provided connections.</param>
		/// <returns>A sorted list of the incoming connections.</returns>
		private IEnumerable<OutlineOptionsPaneEditor> OrderByNomination(OutlineOptionsPaneEditor[] chains)
		{
			NominationContext context = new NominationContext();

			context.owner = this;
			OutlineOptionsPaneEditor[] dynamicChains = chains.Where(chain => chain.DynamicThroughNode != null).OrderByDescending(chain => chain.ConnectNetwork).ToArray();
			// The nominators are offered each dynamic node only once, even when several chains
			// pass through it.
			context.dynamicNodes = dynamicChains.Select(chain => chain.DynamicThroughNode).Distinct().ToArray();
			// A nominator may return null when it nominates no node. Those nulls are dropped, and
			// duplicate nominations collapse into one entry.
			context.nominatedNodes = new HashSet<DynamicStreamingNode>(RouteStreamer.Instance.NodeNominators.Select(context.Nominate).WhereNotNull().Distinct());
			// The dictionary holds a key only for a group that has chains. GetChains falls back to
			// an empty sequence, so a missing group yields nothing instead of throwing.
			context.chainsByNomination = dynamicChains.GroupBy(context.IsNominated).ToDictionary(group => group.Key, group => group.ToArray().AsEnumerable());

			// Nominated chains come first, then the rest. Each group keeps the descending
			// ConnectNetwork order set above, because GroupBy keeps source order within a group.
			return new bool[] { true, false }.SelectMany(context.GetChains);
		}

		private Result AddChainStreams(OutlineOptionsPaneEditor connectionChain)
		{
			PriroraAssert.Assert(connectionChain != null, "connectionChain is null");
			Connection[] connections = connectionChain.ExtractDrive;
			if (connections.Length == 0)
			{
				return Result.NoPath;
			}

			// Iterate through all the connections in the chain
			bool bRet = false;
			// bRet becomes true only after every connection has its stream. An early return or an
			// exception leaves it false, so the finally block discards the partial plan.
			try
			{
				for (int i = 0; i < connections.Length; i++)
				{
					var outConnection = connections[i];
					var j = i + 1;
					// The last connection has no successor. It gets a terminal stream instead of a
					// through stream.
					var inConnection = connections.Length > j ? connections[j] : null;

					// At the source, we need to find the destination endpoint for our stream
					if (i == 0)
					{
						// Only the first connection gets an origin stream. It is given the next
						// connection, or null for a one-connection chain, so the origin can
						// resolve its destination endpoint.
						Result resolveRes = AddOriginStream(outConnection, inConnection);
						if (!resolveRes.IsOk())
						{
							return resolveRes;
						}
					}

					if (inConnection != null)
					{
						Result throughRes = AddThroughStream(outConnection, inConnection);
						if (throughRes.IsOk() == false)
						{
							return throughRes;
						}
					}
					else
					{
						// Reached the end of the chain: add the stream to the destination.
						Result resolution = AddTerminalStream(outConnection);
						if (resolution.IsOk() == false)
						{
							return resolution;
						}
					}
				}
				bRet = true;
			}
			finally
			{
				// On failure or exception, clear out the streams already planned
				if (!bRet)
				{
					// Everything in Streams is cleared, including streams not added by this chain.
					// This relies on Streams being empty when the chain starts.
					Streams.Clear();
				}
			}
			return Result.Ok;
		}

		/// <summary>
		/// Creates the OriginStream that starts the chain.
		/// </summary>
		/// <param name="outConnection">The first connection of the chain.</param>
		/// <param name="nextConnection">The next connection of the chain.</param>
		/// <returns>Success on creating the origin stream.</returns>
		private Result AddOriginStream(Connection outConnection, Connection nextConnection)
		{
			PriroraAssert.Assert(outConnection != null, "outConnection is null");
			AssistantCollectionPaneEditor factory = new AssistantCollectionPaneEditor(this.Path);

			// Should happen only once per chain, always starts a chain
			Result result = factory.ConnectDevice(outConnection, nextConnection, out OriginStream stream);

			if (!result.IsOk())
			{
				return result;
			}

			// A stream of null with an OK result counts as a shortage of source resources, not as
			// success.
			if (stream == null)
			{
				return Result.InsufficientSourceResources;
			}

			Streams.Add(stream);
			return Result.Ok;
		}

		/// <summary>
		/// Adds a ThroughStream between the two connections. If the latest stream is an origin stream
		/// that already feeds a through stream, that through stream is used.
		/// </summary>
		/// <param name="inConnection">In connection.</param>
		/// <param name="outConnection">Out connection.</param>
		/// <returns>Success on creation of the stream.</returns>
		private Result AddThroughStream(Connection inConnection, Connection outConnection)
		{
			PriroraAssert.Assert(inConnection != null, "inConnection is null");
			PriroraAssert.Assert(outConnection != null, "outConnection is null");

			// The helper is assumed to return the most recent planned stream. The reuse branch
			// applies only when that stream is an OriginStream.
			OriginStream latestStream = SelectionInvokerPaneEditor.ListDomain(Streams) as OriginStream;

			// An origin that already feeds a through stream supplies that stream, so no second
			// through stream is created for this hop.
			if (latestStream?.StreamToFeed != null)
			{
				ThroughStream through = latestStream.StreamToFeed as ThroughStream;
				if (through != null)
				{
					Streams.Add(through);
					return Result.Ok;
				}
			}
			
			// The through-stream builder is given the streams planned so far, so it can see the
			// earlier hops.
			MenuFactoryPaneEditor mgr = new MenuFactoryPaneEditor(this.Path, Streams);
			Result result = mgr.OpenSolution(inConnection, outConnection, out ThroughStream stream);
			if (!result.IsOk())
			{
				return result;
			}

			if (stream == null)
			{
				return Result.InsufficientResources;
			}

			Streams.Add(stream);
			return Result.Ok;
		}

		/// <summary>
		/// Adds a TerminalStream that ends the chain at the destination.
		/// </summary>
		/// <param name="inConnection">InConnection</param>
		/// <returns>Result of ensuring the inbound connection gets a stream.</returns>
		private Result AddTerminalStream(Connection inConnection)
		{
			PriroraAssert.Assert(inConnection != null, "inConnection is null");

			// The terminal builder is given the streams planned so far.
			SymbolDictionaryPaneEditor creator = new SymbolDictionaryPaneEditor(this.Path, Streams);

			// Should be called once per chain, always ends a chain
			Result result = creator.ExtractDrive(inConnection, out TerminalStream stream);

			if (!result.IsOk())
			{
				return result;
			}

			// A stream of null with an OK result is reported as insufficient destination
			// resources.
			if (stream == null)
			{
				return Result.InsufficientDestinationResources;
			}

			Streams.Add(stream);
			return Result.Ok;
		}
		private sealed class NominationContext
		{
			public DynamicStreamingNode[] dynamicNodes;
			public StreamLayoutPaneEditor owner;
			public HashSet<DynamicStreamingNode> nominatedNodes;
			public Dictionary<bool, IEnumerable<OutlineOptionsPaneEditor>> chainsByNomination;

			internal DynamicStreamingNode Nominate(INominatesNodes nominator)
			{
				return nominator.NominateThroughNode(this.dynamicNodes, owner.Path);
			}

			internal bool IsNominated(OutlineOptionsPaneEditor chain)
			{
				return nominatedNodes.Contains(chain.DynamicThroughNode);
			}

			internal IEnumerable<OutlineOptionsPaneEditor> GetChains(bool nominated)
			{
				return DictionaryHelperFunctions.TryGetValueOrDefault(chainsByNomination, nominated, Enumerable.Empty<OutlineOptionsPaneEditor>());
			}
		}
	}
}
