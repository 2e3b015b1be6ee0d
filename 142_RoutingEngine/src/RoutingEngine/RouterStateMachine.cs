/*
 * Applies a state change to one stream by finding the streamer for its signal in the shared
 * SignalTypeStreamerRegistry and handing the change over. Internal streams are looked up by the
 * stream itself. External streams are looked up by signal and by the rx terminal of the receiving
 * stream. A missing streamer yields NotSupported.
 */
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.Severity;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    /// <summary>
    /// MEF exports one shared instance, and its importing constructor receives the registry.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class RouterStateMachine
    {
        [ImportingConstructor]
        private RouterStateMachine(SignalTypeStreamerRegistry signalTypeStreamerRegistry)
        {
            streamerRegistry = signalTypeStreamerRegistry;
        }

        private readonly SignalTypeStreamerRegistry streamerRegistry;

        private static readonly SeverityTraceSource Trace = StreamingNode.Trace;

        public Result ChangeStateOfStream(StateChange action, Stream stream)
        {
            PriroraAssert.Assert(stream != null, "stream != null");
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ChangeStateOfStream({0}, {1})", action,
                stream);
            if (stream is InternalStream internalStream)
            {
                return ChangeStateOfInternalStream(action, internalStream);
            }

            return ChangeStateOfExternalStream(action, stream);
        }

        private Result ChangeStateOfInternalStream(StateChange action, InternalStream internalStream)
        {
            PriroraAssert.Assert(internalStream != null, "internalStream != null");

            // Only the three audio signals reach a streamer. Metering needs no configuration and
            // succeeds, and any other signal is not supported.
            switch (internalStream.Signal)
            {
                case Signals.I2SAudio:
                case Signals.AES3Audio:
                case Signals.MADI:
                    var streamer = streamerRegistry.GetInternalSignalStreamer(internalStream, out _);
                    return streamer != null ? streamer.ConfigureInternal(action, internalStream) : Result.NotSupported;
                case Signals.Metering:
                    return Result.Ok;
                default:
                    return Result.NotSupported;
            }
        }

        private Result ChangeStateOfExternalStream(StateChange action, Stream stream)
        {
            PriroraAssert.Assert(stream != null, "externalStream != null");
            // Streams that do not receive have nothing to configure here and succeed. The change
            // is applied through the receiving stream, which knows its feeder.
            if (!(stream is IStreamsIn inStream))
            {
                return Result.Ok;
            }

            Signals signal = stream.Signal;
            var streamer = streamerRegistry.GetExternalSignalStreamer(signal, inStream.Rx.Terminal);
            return streamer?.ConfigureExternalStream(action, inStream) ?? Result.NotSupported;
        }
    }
}
