/*
 * Helpers that pick a streamer for a signal by testing its SignalTypes flags. They also send an
 * external stream's state change to the streamer method that matches the kinds of the in-stream
 * and of the stream feeding it.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Streaming
{
    public static class StreamsSignalTypesExtensions
    {
        public static bool StreamsSignal(this IStreamsSignalTypes signalStreamer, Signals signal)
        {
            PriroraAssert.Assert(signalStreamer != null);
            // SignalTypes is a flag set, so a streamer that carries several signals matches each
            // of them.
            return signalStreamer.SignalTypes.HasBitFlag(signal);
        }

        public static IStreamsSignalTypes FirstCapableOfStreamingSignalType(
            this IEnumerable<IStreamsSignalTypes> signalStreamers, Signals signal)
        {
            PriroraAssert.Assert(signalStreamers != null);
            // Returns null when no streamer carries the signal; when several can, the order of the
            // sequence decides which one is chosen.
            return signalStreamers.FirstOrDefault(streamer => streamer.StreamsSignal(signal));
        }

        public static Result ConfigureExternalStream(this IStreamsSignalTypes streamer, StateChange action,
            IStreamsIn inStream)
        {
            // Four cases, by feeder and receiver: origin to terminal, other to terminal, origin to
            // through, and other to through. The non-origin branches cast the feeder with 'as', so
            // a feeder of any other type, or no feeder at all, arrives as null.
            switch (inStream)
            {
                case TerminalStream terminalStream when inStream.FeedingStream is OriginStream originStream:
                    return streamer.ConfigureOriginToTerminal(action, originStream, terminalStream);
                case TerminalStream terminalStream:
                    return streamer.ConfigureThroughToTerminal(action, inStream.FeedingStream as ThroughStream,
                        terminalStream);
                default:
                {
                    var throughStream = inStream as ThroughStream;
                    PriroraAssert.Assert(throughStream != null, "If in-stream isn't a terminal, it has to be through");

                    switch (inStream.FeedingStream)
                    {
                        case OriginStream originStream:
                            return streamer.ConfigureOriginToThrough(action, originStream, throughStream);
                        default:
                            return streamer.ConfigureThroughToThrough(action, inStream.FeedingStream as ThroughStream,
                                throughStream);
                    }
                }
            }
        }

        public static string BuildTraceMessage(this IStreamsSignalTypes streamer)
        {
            return string.Format("[SignalTypes {0}] [SupportsInternalStreams {1}] [StreamsNominator {2}]",
                streamer.SignalTypes.ToDescription(), streamer.SupportsInternalStreams, streamer.StreamsNominator);
        }
    }
}
