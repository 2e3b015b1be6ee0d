using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using RoutingEngine;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

// ReSharper disable once CheckNamespace
namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>
    ///   DynamicStreamingNode implementation.
    /// </summary>
    public sealed class DynamicStreamingNode : StreamingNode 
    {
        #region Class-Specific Fields

        private readonly SignalTypeStreamerRegistry signalTypeStreamerRegistry;

        private readonly NodeStreamBuilder apiInstance;

        private readonly HashSet<Stream> staticStreams = new HashSet<Stream>();

        #endregion

        /// <summary>
        ///   Initializes a new instance of the <see cref="DynamicStreamingNode" /> class.
        /// </summary>
        private DynamicStreamingNode(Host hostDomain, RouterServices routerServixes) :
            base(hostDomain, routerServixes.StateChanger)
        {
            // AddStream is handed over as the registration callback, so streams built through this
            // object end up in this node's lists.
            apiInstance = routerServixes.StreamBuilderFactory.CreateBuilder(this, AddStream);

            signalTypeStreamerRegistry = routerServixes.SignalTypeStreamerRegistry;
        }

        internal NodeStreamBuilder StreamBuilder
        {
            get
            {
                return apiInstance;
            }
        }

        /// <summary>
        ///   Indicates whether or not a given stream is static - that is, whether it is, or can be, managed by a StaticStreamingNode. 
        /// </summary>
        /// <param name="stream"> Stream in question. </param>
        /// <returns> True if stream is static, false otherwise. </returns>
        /// <remarks>  This is a temporary fix to allow dynamic streams to be removed from a DynamicStreamingNode once they are in zero use, 
        ///            without dynamic streams occupying space forever.  We feel this is reasonable since we added dynamic streams AFTER removing
        ///            them, so there is no way someone can reference them, so it is safe to remove/destroy them. </remarks>
        protected override bool StreamIsStatic(Stream stream)
        {
            // This uses the same lock as AddStaticStreams, so a lookup never sees a half-added
            // batch. Because membership uses stream equality, any equal stream also counts as
            // static.
            lock (staticStreams)
            {
                return staticStreams.Contains(stream);
            }
        }
        
        #region Dynamic Stream Management

        /// <summary>
        ///   Adds static streams.
        /// </summary>
        /// <param name="staticStreams"> The static streams to add to this. </param>
        /// <returns> The result of adding each stream. </returns>
        public Dictionary<Stream, Result> AddStaticStreams(params Stream[] staticStreams)
        {
            // Equal streams in one call are rejected by the assertion. They would otherwise be
            // duplicate keys for ToDictionary.
            PriroraAssert.Assert(staticStreams != null 
                && staticStreams.Distinct().Count() == staticStreams.Length);

            lock (this.staticStreams)
            {
                // AddStream runs once per stream, in order, and every result is kept, failures
                // included.
                var addedStreams =
                    staticStreams.ToDictionary<Stream, Stream, Result>(
                        s => s,
                        AddStream);

                // Only streams that registered with Ok are marked static. Rejected ones are only
                // reported in the returned map.
                this.staticStreams.AddRange(
                    addedStreams
                        .Where(kvp => kvp.Value == Result.Ok)
                        .Select(kvp => kvp.Key));

                return addedStreams;
            }
        }

        /// <summary>
        /// Removes a stream that is no longer in use, unless it is static.
        /// </summary>
        internal Result RemoveUnusedStream(Stream stream)
        {
            PriroraAssert.Assert(stream != null);

            if (!ValidateStream(stream))
            {
                return Result.InvalidStream;
            }

            // We do not have knowledge of the number of times stream will be used, so we will not remove it until we are done.
            if (stream.UsageCount != 0)
            {
                // A stream still counted as in use is never removed here.
                return Result.StreamInUse;
            }

            if (!StreamIsStatic(stream))
            {
                return RemoveStream(stream);
            }

            // A static stream stays registered and still reports Ok.
            return Result.Ok;
        }

        /// <summary>
        ///   Gets a through stream given an exit across and entry across.
        /// </summary>
        /// <param name="virtualInput"> The entry connection (may be a static or virtual connection). </param>
        /// <param name="givenSlotNumber">
        ///   The index/port that input arrived on the node.
        /// </param>
        /// <param name="inputConnection"> The exit connection. </param>
        /// <param name="feedingStream"> The feedingStream stream. </param>
        /// <param name="pathInUse"> The path whose destination and signal are used for virtual exit connections. </param>
        /// <returns> The requested through stream, or null if none available. </returns>
        internal ThroughStream GetThroughStream(Connection virtualInput, short givenSlotNumber, Connection inputConnection, IStreamsOut feedingStream, Path pathInUse)
        {
            PriroraAssert.Assert(inputConnection != null);

            // Grab all appropriate through streams (which will have global connections).
            var streams = ThroughStreams.ToArray().WhereBetween(virtualInput, inputConnection);

            // With a virtual entry, a stream is nominated from the feeding stream. If nothing is
            // nominated, the unfiltered candidates are used with no slot check.
            if (virtualInput.IsVirtual)
            {
                var newStream = NominateThroughStream(virtualInput, inputConnection, feedingStream);
                if (newStream != null)
                {
                    return newStream;
                }
            }
            else
            {
                // With a virtual exit, the path's destination and signal drive the nomination
                // instead of the feeding stream.
                if (inputConnection.IsVirtual)
                {
                    var newStream = NominateThroughStream(virtualInput, inputConnection, pathInUse.Destination, pathInUse.Signal);
                    if (newStream != null)
                    {
                        return newStream;
                    }
                }

                // remove streams which don't have data coming in on the specified route
                streams = streams.Where(s => s.Rx.SlotNumber == givenSlotNumber);
            }

            // This gives null when no candidate remains after filtering.
            return streams.FirstOrDefault();
        }

        /// <summary>
        ///   Nominates an dynamic throughStream to be used between two connections for a particular stream.
        /// </summary>
        /// <param name="rxConnection"> The connection feeding data into the new stream. </param>
        /// <param name="txConnection"> The connection receiving data from the new stream. </param>
        /// <param name="feedingStream">
        ///   The stream whose data will flow into the new stream.
        /// </param>
        /// <returns> The newly added throughStream. </returns>
        public ThroughStream NominateThroughStream(Connection rxConnection, Connection txConnection, IStreamsOut feedingStream)
        {
            PriroraAssert.Assert(rxConnection != null);
            PriroraAssert.Assert(txConnection != null);
            PriroraAssert.Assert(feedingStream != null);

            // The nominator is chosen by the feeding stream's signal and the terminal the receive
            // connection leads to. The cast requires feedingStream to be a Stream.
            var nominator = GetStreamsNominator(((Stream) feedingStream).Signal, rxConnection.ToTerminal);
            if (nominator == null)
            {
                return null;
            }

            var candidates = ThroughStreams.ToArray().WhereBetween(rxConnection, txConnection);
            // The cast to IEnumerable<IStreamsIn> picks the feeding-stream overload. A result that
            // is not a ThroughStream is treated as no nomination, and nothing is registered here.
            var newStream = nominator.NominateStream((IEnumerable<IStreamsIn>) candidates, feedingStream) as ThroughStream;
            if (newStream == null)
            {
                return null;
            }

            Trace.TraceEvent(TraceEventType.Information, 0, "Nominating {0} for {1}.", newStream, feedingStream);

            return newStream;
        }

        /// <summary>
        ///   Nominates an dynamic throughStream to be used between two connections for a particular signalType type.
        /// </summary>
        /// <param name="rxConnection"> The connection feeding data into the new stream. </param>
        /// <param name="txConnection"> The connection receiving data from the new stream. </param>
        /// <param name="destination"> The destination of the new stream. </param>
        /// <param name="signalType"> The signalType type of the new stream. </param>
        /// <returns> The newly added throughStream. </returns>
        public ThroughStream NominateThroughStream(Connection rxConnection, Connection txConnection, Address destination, Signals signalType)
        {
            PriroraAssert.Assert(rxConnection != null);
            PriroraAssert.Assert(txConnection != null);

            // Unlike the other overload, the nominator here is looked up by the terminal the
            // transmit connection leaves from.
            var nominator = GetStreamsNominator(signalType, txConnection.FromTerminal);
            if (nominator == null)
            {
                return null;
            }

            var candidates = ThroughStreams.ToArray().WhereBetween(rxConnection, txConnection);
            var newStream = nominator.NominateStream((IEnumerable<IStreamsOut>) candidates, destination) as ThroughStream;
            if (newStream == null)
            {
                return null;
            }

            Trace.TraceEvent(TraceEventType.Information, 0, "Nominating {0} for {1} and {2}.", newStream, destination, signalType);

            return newStream;
        }

        #endregion
        #region Support Routines

        /// <summary>
        ///   Returns the stream nominator for a given signalType type and terminal. 
        /// </summary>
        /// <param name="signal"> The specified signalType type. </param>
        /// <param name="terminal"> The specified terminal. </param>
        /// <returns> The stream nominator for the specified signalType type, or null if none. </returns>
        private INominatesStreams GetStreamsNominator(Signals signal, Terminal terminal)
        {
            // Null is returned when no external streamer is registered for this signal and
            // terminal pair.
            return signalTypeStreamerRegistry.GetExternalSignalStreamer(signal, terminal)
                ?.StreamsNominator;
        }
        #endregion
        /// <summary>
        ///   Provides services to DynamicStreamingNode.
        /// </summary>
        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export]
        private sealed class RouterServices
        {
            /// <summary>
            ///   The router state.
            /// </summary>
            private RouterStateMachine routerStateMachine;

            /// <summary>
            ///   A factory for creating streams of stream signal types supported by the router.
            /// </summary>
            private NodeStreamBuilder.Factory streamBuilderFactory;

            private SignalTypeStreamerRegistry signalTypeStreamerRegistry;

            /// <summary>
            ///   Gets or sets the router state.
            /// </summary>
            [Import]
            public RouterStateMachine StateChanger
            {
                get
                {
                    return this.routerStateMachine;
                }

                private set
                {
                    this.routerStateMachine = value;
                }
            }

            /// <summary>
            ///   Gets or sets the stream builder factory.
            /// </summary>
            [Import]
            public NodeStreamBuilder.Factory StreamBuilderFactory
            {
                get
                {
                    return this.streamBuilderFactory;
                }

                private set
                {
                    this.streamBuilderFactory = value;
                }
            }

            /// <summary>
            ///   Gets or sets the stream signal type streamer registry.
            /// </summary>
            [Import]
            public SignalTypeStreamerRegistry SignalTypeStreamerRegistry
            {
                get
                {
                    return signalTypeStreamerRegistry;
                }
                private set
                {
                    signalTypeStreamerRegistry = value;
                }
            }
        }

        /// <summary>
        ///   Used to produce new DynamicStreamingNode instances.
        /// </summary>
        [Export]
        [PartCreationPolicy(CreationPolicy.Shared)]
        public sealed class Factory
        {
            private readonly RouterServices serviceProvider;

            [ImportingConstructor]
            private Factory(RouterServices serviceProvider)
            {
                       // The services part is shared, so every node built by this factory uses the
                       // same registry and builder factory.
                       this.serviceProvider = serviceProvider; 
            }

            public DynamicStreamingNode BuildNode(Host hostDomain)
            {
                PriroraAssert.Assert(hostDomain != null);

                return new DynamicStreamingNode(hostDomain, serviceProvider);
            }
        }
    }
}
