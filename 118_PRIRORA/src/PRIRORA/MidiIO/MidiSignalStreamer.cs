using MidiIO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using System;
using System.ComponentModel.Composition;

namespace PRIRORA.MidiIO
{
    /// <summary>
    /// Shared policy makes MEF give every importer the same instance, so all routes go through one
    /// MIDI router (MidiSignalRouter).
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    [Export(typeof(IStreamsSignalTypes))]
    public sealed class MidiSignalStreamer : IStreamsSignalTypes
    {
        /// <summary>
        /// Every route added or removed by this streamer is kept in this single processor.
        /// </summary>
        private readonly MidiSignalRouter m_sequencer = new MidiSignalRouter();

        /// <summary>
        /// Return the IONet signal that this streamer instance is associated with
        /// </summary>
        public Signals SignalTypes => Signals.Midi;

        /// <summary>
        /// Identifies that this type supports internal streams
        /// </summary>
        public bool SupportsInternalStreams => true;

        /// <summary>
        /// Non-null object if this type supports nominating streams
        /// </summary>
        public INominatesStreams StreamsNominator => null;

        Result IStreamsSignalTypes.ConfigureInternal(StateChange action, InternalStream stream)
        {
            // Only Start and Stop are meaningful; any other StateChange throws instead of being
            // ignored.
            return action switch
            {
                StateChange.Start => m_sequencer.DeleteImage(stream.Source, stream.Destination),
                StateChange.Stop => m_sequencer.ResolveTreeNode(stream.Source, stream.Destination),
                _ => throw new ArgumentOutOfRangeException(nameof(action)),
            };
        }

        /// <summary>
        /// Origin-to-terminal routes are joined directly from source to destination, in the same
        /// way as internal streams.
        /// </summary>
        Result IStreamsSignalTypes.ConfigureOriginToTerminal(StateChange action,
            OriginStream originStream,
            TerminalStream terminalStream)
        {
            return action switch
            {
                 StateChange.Start => m_sequencer.DeleteImage(originStream.Source, terminalStream.Destination),
                 StateChange.Stop => m_sequencer.ResolveTreeNode(originStream.Source, terminalStream.Destination),
                 _ => throw new ArgumentOutOfRangeException(nameof(action)),
             };
        }

        /// <summary>
        /// MIDI has no through stages, so every route that involves a through stream is reported as
        /// unsupported.
        /// </summary>
        Result IStreamsSignalTypes.ConfigureThroughToTerminal(StateChange action,
            ThroughStream dependentThroughStream,
            TerminalStream terminalStream)
        {
            return Result.NotSupported;
        }

        Result IStreamsSignalTypes.ConfigureOriginToThrough(StateChange action,
            OriginStream originStream,
            ThroughStream dependentThroughStream)
        {
            return Result.NotSupported;
        }

        Result IStreamsSignalTypes.ConfigureThroughToThrough(StateChange action,
            ThroughStream dependentThroughStreamIn,
            ThroughStream dependentThroughStreamOut)
        {
            return Result.NotSupported;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{nameof(MidiSignalStreamer)}: {this.BuildTraceMessage()}";
        }
    }
}
