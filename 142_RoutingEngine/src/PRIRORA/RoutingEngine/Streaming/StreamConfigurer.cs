/*
 * Builds and commits the streams of a path in three steps. First a subclass fills Streams in
 * AddStreams. Then each stream's usage is incremented on its own node. Only when both steps
 * succeed is the list written into the path with SetContents. Any failure clears the working list
 * and returns the failing Result, and a failed increment is rolled back before that.
 * CreateStreamConfigurer picks the internal or external subclass from Path.IsInternal.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Streaming
{
    public abstract class StreamConfigurer
    {
        private static readonly SeverityTraceSource Trace =
            new SeverityTraceSource("StreamConfigurer", SourceLevels.Information);

        private readonly Path path;
        /// <summary>
        /// Working list filled by AddStreams. It reaches the path only after every step succeeds,
        /// and it is emptied on failure.
        /// </summary>
        private readonly List<Stream> addedStreams = new List<Stream>();

        protected StreamConfigurer(Path path)
        {
            PriroraAssert.Assert(path != null, "Path must not be null");
            // The configurer must start from an empty path; RouteStreamer.ConfigureStreams only
            // calls in for paths with no streams.
            PriroraAssert.Assert(!path.Streams.Any(), "Path must not have any existing streams");

            this.path = path;
        }

        protected Path Path => path;

        protected List<Stream> Streams => addedStreams;

        protected abstract Result AddStreams();

        /// <summary>
        /// Internal paths go to InternalStreamConfigurer, which resolves one stream on the path's
        /// source node; every other path goes to ExternalStreamConfigurer.
        /// </summary>
        public static StreamConfigurer CreateStreamConfigurer(Path path)
        {
            if (path.IsInternal)
            {
                return new global::RoutingEngine.InternalStreamConfigurer(path);
            }

            return new ExternalStreamConfigurer(path);
        }

        public Result ConfigureStreaming()
        {
            var result = AddStreams();
            if (result.IsOk())
            {
                result = IncrementUsageOfStreams();
                if (result.IsOk())
                {
                    Path.SetContents(Streams);
                    VerifyStreamLinks();
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} ConfigureStreaming: successfully configured and stored streams.", this);
                    return result;
                }

                Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} ConfigureStreaming: failed incrementing usage of streams.", this);
            }
            else
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} ConfigureStreaming: failed configuring streams.", this);
            }

            // Reached after either kind of failure. Any increments have already been undone inside
            // IncrementUsageOfStreams, so only the working list is left to clear.
            Streams.Clear();
            return result;
        }

        private void VerifyStreamLinks()
        {
            // Checks only the three-stream case. When the first stream is an origin stream with a
            // stream to feed and the second accepts input, the two must point at each other in
            // both directions. Mismatches are only traced as errors, and the check never changes
            // the returned result.
            Stream[] added = Streams.ToArray();
            if (added.Length == 3)
            {
                if (added[0] is OriginStream originStream && added[1] is IStreamsIn throughStream)
                {
                    if (originStream.StreamToFeed != null)
                    {
                        if (originStream.StreamToFeed != throughStream)
                        {
                            Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "originStream.StreamToFeed ({0}) != throughStream ({1})", 
                                originStream.StreamToFeed, throughStream);
                        }

                        if (originStream != throughStream.FeedingStream)
                        {
                            Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "originStream ({0}) != throughStream.FeedingStream ({1})",
                                originStream, throughStream.FeedingStream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each node receives its stream together with the stream added before it, so the list
        /// order must follow the signal flow. On the first failure, every stream already
        /// incremented is passed back through DecrementStreamUsage; for example, if the third of three fails,
        /// the first two are passed back.
        /// </summary>
        private Result IncrementUsageOfStreams()
        {
            var result = Result.Ok;
            // Maps each incremented stream to the node that accepted it, so rollback calls the
            // same node. Add throws if a stream equal to an earlier one appears again in the list.
            var successfullyIncremented = new Dictionary<Stream, StreamingNode>();
            Stream previouslyAddedStream = null;

            foreach (var stream in Streams)
            {
                var sn = Router.Instance.RouteStreamer.Nodes.Get(stream.NodeID);
                // An unregistered node stops the loop with UnknownNode, and the streams handled
                // before it are then rolled back.
                if (sn == null)
                {
                    result = Result.UnknownNode;
                    break;
                }

                result = sn.IncrementStreamUsage(stream, previouslyAddedStream);
                if (!result.IsOk())
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "IncrementUsageOfStreams: failed at \"{0}\": {1}",
                        GetDecoratedString(stream), result);
                    break;
                }

                successfullyIncremented.Add(stream, sn);
                previouslyAddedStream = stream;
            }

            if (!result.IsOk())
            {
                foreach (var kvp in successfullyIncremented)
                {
                    kvp.Value.DecrementStreamUsage(kvp.Key);
                }
            }

            return result;
        }

        private string GetDecoratedString(INetDecoratable netDecoratable)
        {
            PriroraAssert.Assert(netDecoratable != null, "netDecoratable is null");
            return netDecoratable.ToDecoratedString(DecoratedStringFlags.Defaults);
        }
    }
}
