using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using RoutingEngine;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>
    ///   Routing logic for managing static and dynamic streams.
    /// </summary>
    public abstract class StreamingNode
    {
        #region Class-Specific Fields
        
        /// <summary>
        ///   Source for trace events.
        /// </summary>
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("Routing.Streams.StreamingNode");

        /// <summary>
        ///   Domain for our ID, for signal type lookups.
        /// </summary>
        private readonly Host hostDomain;

        /// <summary>
        ///   Our router.
        /// </summary>
        private readonly RouterStateMachine routerStateMachine;

        /// <summary>
        ///   Collection of InternalStreams that this node uses.
        /// </summary>
        private readonly SynchronizedList<InternalStream> internalStreams =
            new SynchronizedList<InternalStream>();

        /// <summary>
        ///   Collection of OriginStreams that this node uses.
        /// </summary>
        private readonly SynchronizedList<OriginStream> originStreams = new SynchronizedList<OriginStream>();

        /// <summary>
        ///   Collection of ThroughStreams for this node.
        /// </summary>
        private readonly SynchronizedList<ThroughStream> throughStreams =
            new SynchronizedList<ThroughStream>();

        /// <summary>
        ///   Collection of TerminalStreams that this node uses.
        /// </summary>
        private readonly SynchronizedList<TerminalStream> terminalStreams =
            new SynchronizedList<TerminalStream>();

        /// <summary>
        ///   Guards a usage increment or decrement together with the read of its resulting count.
        /// </summary>
        private readonly object usageLock = new object();

        #endregion

        /// <summary>
        ///   Initializes a new instance of the <see cref="StreamingNode" /> class.
        /// </summary>
        /// <param name="hostDomain"> Domain of this host, for signal type lookups. </param>
        /// <param name="routerStateMachine"> Routing manager. </param>
        internal StreamingNode(Host hostDomain, RouterStateMachine routerStateMachine)
        {
            this.hostDomain = hostDomain;
            this.routerStateMachine = routerStateMachine;
        }

        public HostID LocalID
        {
            get
            {
                return hostDomain.Address.HostID;
            }
        }

        /// <summary>
        ///   Gets all internal streams this streaming node supports.
        /// </summary>
        public IEnumerable<InternalStream> InternalStreams
        {
            get
            {
                return internalStreams;
            }
        }

        /// <summary>
        ///   Gets all origin streams this streaming node supports.
        /// </summary>
        public IEnumerable<OriginStream> OriginStreams
        {
            get
            {
                return originStreams;
            }
        }

        /// <summary>
        ///   Gets all through streams this streaming node supports.
        /// </summary>
        public IEnumerable<ThroughStream> ThroughStreams
        {
            get
            {
                return throughStreams;
            }
        }

        /// <summary>
        ///   Gets all terminal streams this streaming node supports.
        /// </summary>
        public IEnumerable<TerminalStream> TerminalStreams
        {
            get
            {
                return terminalStreams;
            }
        }

        /// <summary>
        ///   Adds an additional terminal stream.
        /// </summary>
        /// <param name="destination"> The destination address of the new stream. </param>
        /// <param name="rxTerminal"> The terminal of the stream to add. </param>
        /// <returns> The terminal stream added, or null if no stream was added. </returns>
        public TerminalStream AddAdditionalTerminalStream(Address destination, Terminal rxTerminal)
        {
            // Only a terminal stream that is already fed and matches both the receive address and
            // the terminal can be duplicated. If there is none, null is returned and nothing is
            // added.
            var existingStream =
                TerminalStreams.FirstOrDefault(s => ((IStreamsIn)s).FeedingStream != null 
                    && s.Rx.Address == destination && s.Rx.Terminal.Equals(rxTerminal));

            if (existingStream == null)
            {
                return null;
            }

            // This is zero when the destination's domain object does not implement ISumsSignals,
            // and then no extra stream is ever added.
            var summingCount = CountSummingDestinations(existingStream.Destination);
            var splitCount =
                CountSameDestinationStreams(existingStream.Destination, existingStream.Signal);

            TerminalStream newStream = null;
            // The number of same-destination, same-signal terminal streams is capped by the
            // summing count. With a summing count of 3 and 2 such streams, a third is added; once
            // there are 3, null is returned.
            if (splitCount < summingCount)
            {
                // The copy shares the server, signal and receive specifier of the existing stream,
                // but it starts unfed and with zero usage. It goes straight into the list without
                // passing through AddStream's validation.
                newStream = new TerminalStream(existingStream.ServerId, existingStream.Signal, existingStream.Rx);

                this.terminalStreams.Add(newStream);
            }

            return newStream;
        }

        /// <summary>
        ///   Validates whether a stream is valid for this StreamingNode.
        /// </summary>
        /// <param name="stream"> The stream to validate. </param>
        /// <returns>
        ///   <see langword="true" /> if stream is valid for this StreamingNode, <see
        ///    langword="false" /> otherwise.
        /// </returns>
        protected bool ValidateStream(Stream stream) {
	         // A stream is rejected when it is null or when its NodeID is not this node's host ID.
	         // Every add, remove and usage change goes through this check first.
	         return stream != null && stream.NodeID == LocalID;
	     }

	     /// <summary>
        ///   Adds a stream to the internal data storage.
        /// </summary>
        /// <param name="stream"> The stream to add. </param>
        /// <returns>
        ///   <see cref="Result.Ok" /> if the specified stream was successfully registered, <see
        ///    cref="Result.InvalidStream" /> if <paramref name="stream" /> is invalid, <see
        ///    cref="Result.NotSupported" /> otherwise.
        /// </returns>
        protected Result AddStream(Stream stream) 
        {
            if (!ValidateStream(stream)) {
                return Result.InvalidStream;
            }

            // A stream is filed in exactly one list, the first of these four whose type it
            // matches.
            if (stream is InternalStream)
            {
                internalStreams.Add(stream as InternalStream);

                return Result.Ok;
            }

            if (stream is TerminalStream)
            {
                terminalStreams.Add(stream as TerminalStream);

                return Result.Ok;
            }

            if (stream is OriginStream)
            {
                originStreams.Add(stream as OriginStream);

                return Result.Ok;
            }

            if (stream is ThroughStream)
            {
                throughStreams.Add(stream as ThroughStream);

                return Result.Ok;
            }

            // A Stream subtype that is none of the four kinds is never stored.
            return Result.NotSupported;
        }
        
        /// <summary>
        ///   Removes a stream from internal data storage.
        /// </summary>
        /// <param name="stream"> The stream to remove. </param>
        /// <returns>
        ///   <see cref="Result.Ok" /> if the specified stream was successfully deregistered, <see
        ///    cref="Result.InvalidStream" /> if <paramref name="stream" /> is invalid, <see
        ///    cref="Result.NotSupported" /> otherwise.
        /// </returns>        
        protected Result RemoveStream(Stream stream)
        {
            if (!ValidateStream(stream))
            {
                return Result.InvalidStream;
            }

            if (stream is InternalStream) {
                // Ok is returned whether or not the stream was actually in the list.
                internalStreams.Remove(stream as InternalStream);

                return Result.Ok;
            }

            if (stream is TerminalStream)
            {
                terminalStreams.Remove(stream as TerminalStream);

                return Result.Ok;
            }

            if (stream is OriginStream)
            {
                originStreams.Remove(stream as OriginStream);

                return Result.Ok;
            }

            if (stream is ThroughStream)
            {
                throughStreams.Remove(stream as ThroughStream);

                return Result.Ok;
            }

            return Result.NotSupported;
        }

        /// <summary>
        ///   Increments the usage count of a given stream.
        /// </summary>
        /// <param name="stream"> The stream to increment the usage count of. </param>
        /// <param name="sendingStream"> The sending node. </param>
        internal Result IncrementStreamUsage(Stream stream, Stream sendingStream = null)
        {
            if (!ValidateStream(stream))
            {
                return Result.InvalidStream;
            }

            try
            {
                // This has to run before IncrementUsage, because LinkFeedingStream only links the
                // feeding stream while the usage count is still 0.
                LinkFeedingStream(stream, sendingStream);

                bool firstUse;
                lock (usageLock)
                {
                    if (!stream.IncrementUsage())
                    {
                        return Result.InvalidStream;
                    }

                    firstUse = stream.UsageCount == 1;
                }

                // Only the 0 to 1 transition asks the router to start the stream. Later increments
                // only add to the count.
                if (firstUse)
                {
                    var result = routerStateMachine.ChangeStateOfStream(StateChange.Start, stream);
                    if (result != Result.Ok) 
                    {
                        Trace.TraceEvent(
                            TraceEventType.Warning,
                            0,
                            "IncrementStreamUsage encountered problem starting stream {0}: {1}",
                            stream,
                            result);

                        // This rolls the count back so that it only counts users of a stream that
                        // started successfully. It returns to 0, and the finally block then drops
                        // the feed link.
                        lock (usageLock)
                        {
                            stream.DecrementUsage();
                        }

                        return result;
                    }
                }
                
                return Result.Ok;
            }
            finally
            {
                // This runs on every exit, including an exception thrown by the router. A stream
                // left unused after a failed start does not keep the feeding stream set by
                // LinkFeedingStream.
                var streamToFeed = stream as IStreamsIn;
                if (streamToFeed != null && stream.UsageCount == 0)
                {
                    streamToFeed.FeedingStream = null;
                }
            }
        }
                
        /// <summary>
        ///   Decrements the usage count of a given stream.
        /// </summary>
        /// <param name="stream"> The stream to decrement the usage count of. </param>
        internal Result DecrementStreamUsage(Stream stream)
        {
            if (!ValidateStream(stream))
            {
                return Result.InvalidStream;
            }

            // Decrementing at zero changes nothing and is reported as InvalidStream, so unmatched
            // decrements never drive the count negative.
            bool lastUse;
            lock (usageLock)
            {
                if (!stream.DecrementUsage())
                {
                    return Result.InvalidStream;
                }

                lastUse = stream.UsageCount == 0;
            }

            // Only the 1 to 0 transition stops the stream. A failed stop is only traced: cleanup
            // still goes ahead and Ok is still returned.
            if (lastUse)
            {
                var result = routerStateMachine.ChangeStateOfStream(StateChange.Stop, stream);
                if (result != Result.Ok)
                {
                    Trace.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "DecrementStreamUsage encountered problem stopping stream {0}: {1}",
                        stream,
                        result);
                }

                var streamToFeed = stream as IStreamsIn;
                if (streamToFeed != null)
                {
                    streamToFeed.FeedingStream = null;
                }

                // Dynamic streams leave the node when their usage reaches zero. Static ones stay
                // registered so they can be used again.
                if (!StreamIsStatic(stream))
                {
                    RemoveStream(stream);
                }
            }

            return Result.Ok;
        }
        
        /// <summary>
        ///   Indicates whether or not a given stream is static - that is, whether it is, or can be, managed by a StaticStreamingNode. 
        /// </summary>
        /// <param name="stream"> Stream in question. </param>
        /// <returns> True if stream is static, false otherwise. </returns>
        /// <remarks>  This is a temporary fix to allow dynamic streams to be removed from a DynamicStreamingNode once they are in zero use, 
        ///            without dynamic streams occupying space forever.  We feel this is reasonable since we added dynamic streams AFTER removing
        ///            them, so there is no way someone can reference them, so it is safe to remove/destroy them. </remarks>
        protected abstract bool StreamIsStatic(Stream stream);

        #region Private Methods

        /// <summary>
        /// Only the first user links a feeding stream. Later users never replace a source that is
        /// already set.
        /// </summary>
        private static void LinkFeedingStream(Stream stream, Stream sendingStream) 
        {
            if (sendingStream == null)
            {
                return;
            }

            var streamToFeed = stream as IStreamsIn;
            var feedingStream = sendingStream as IStreamsOut;

            if (stream.UsageCount == 0)
            {
                // If this is the first usage of a stream, we should go ahead and associate it with a feedingStream stream so we have
                // immediate, accurate information about its sources.
                streamToFeed.FeedingStream = feedingStream;
            }
        }

        /// <summary>
        ///   Counts the number of otherwise identical streams having different destinations (used to assign summing options).
        /// </summary>
        /// <param name="address">
        ///   Address of stream to count different destinations for.
        /// </param>
        /// <returns> The number of otherwise identical streams having different destinations.  </returns>
        private uint CountSummingDestinations(Address address)
        {
            // The count defaults to 0 when the domain has no summing control.
            var summingCount = 0u;
            var signalSummingControl = hostDomain.Get(address) as ISumsSignals;
            if (signalSummingControl != null)
            {
                summingCount = signalSummingControl.SummingCount;
            }

            return summingCount;
        }

        /// <summary>
        ///   Counts the number of otherwise identical streams having the same destination (used to assign splitting options).
        /// </summary>
        /// <param name="address"> Address of stream to count duplicates for. </param>
        /// <param name="signal"> SignalType of stream. </param>
        /// <returns> The number of otherwise identical streams with the same destination.  </returns>
        private int CountSameDestinationStreams(Address address, Signals signal)
        {
            // Matching uses Address equality on Destination and equality on Signal across all
            // terminal streams of this node.
            return TerminalStreams.Count(s => s.Destination == address && s.Signal == signal);
        }
        #endregion
    }
}
