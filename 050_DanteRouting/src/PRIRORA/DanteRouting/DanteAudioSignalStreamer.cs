/*
 * Turns the routing engine's requests to configure audio streams into Dante route and unroute
 * calls. Each request carries a StateChange and one or two streams. Start routes a Dante source to
 * a Dante dest and Stop unroutes them, both through DanteAudioSignalRouter, and its Result is
 * returned unchanged. A through stream's Dante source or dest is first looked up in
 * DanteAudioSlotAssignmentRegistry by terminal slot, and a missing assignment becomes an
 * UnknownSource or UnknownDestination result. MEF exports the type as one shared part, which is
 * also reachable through the static Instance set by its constructor.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using DanteRouting;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteRouting
{
    [Export(typeof(IStreamsSignalTypes))]
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class DanteAudioSignalStreamer : IStreamsSignalTypes
    {
        private static DanteAudioSignalStreamer instance; // the singleton instance.

        private DanteAudioSignalStreamer()
        {
            // Instance is set from the constructor, so it stays null until the first object is
            // built, and any later construction replaces it.
            Instance = this;
        }

        private static readonly SeverityTraceSource trace;

        public static DanteAudioSignalStreamer Instance
        {
            get { return instance; }
            private set { instance = value; }
        }

        static DanteAudioSignalStreamer()
        {
            // At Information level the Verbose entry traces in the Configure methods are filtered
            // out unless the level is raised.
            trace = new SeverityTraceSource("DanteAudioSignalStreamer", SourceLevels.Information);
        }

        /// <summary>
        /// Audio is the only signal type reported, but the Configure methods that take origin or
        /// through streams still check the stream's signal themselves.
        /// </summary>
        public Signals SignalTypes
        {
            get { return Signals.Audio; }
        }

        public bool SupportsInternalStreams
        {
            get { return true; }
        }

        public INominatesStreams StreamsNominator
        {
            // The nominator is read from Singleton<DanteAudioSignalStreamsNominator> on each call
            // and is not stored in this class.
            get { return Singleton<DanteAudioSignalStreamsNominator>.Instance; }
        }

        /// <summary>
        /// Only Start and Stop are handled; any other state change throws instead of returning
        /// a Result.
        /// </summary>
        Result IStreamsSignalTypes.ConfigureInternal(StateChange action, InternalStream internalStream)
        {
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0, "ConfigureInternal");

            // Unlike the other Configure methods, this one checks no signal; both endpoints come
            // straight from the internal stream.
            switch (action)
            {
                case StateChange.Stop:
                    return DanteAudioSignalRouter.UnrouteSourceFromDest(internalStream.Source, internalStream.Destination);
                case StateChange.Start:
                    return DanteAudioSignalRouter.RouteSourceToDest(internalStream.Source, internalStream.Destination);
                default:
                    throw new ArgumentOutOfRangeException("action");
            }
        }

        Result IStreamsSignalTypes.ConfigureOriginToTerminal(StateChange action, OriginStream originStream, TerminalStream terminalStream)
        {
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0, "ConfigureOriginToTerminal");

            // A non-audio origin gives an error Result rather than an exception. The check runs
            // before the action is examined, so even an unsupported action returns this result for
            // a non-audio stream.
            if (originStream.Signal != Signals.Audio)
            {
                return Result.ErrInternalErrorConfiguringRoute;
            }

            switch (action)
            {
                case StateChange.Stop:
                    return DanteAudioSignalRouter.UnrouteSourceFromDest(originStream.Source, terminalStream.Destination);
                case StateChange.Start:
                    return DanteAudioSignalRouter.RouteSourceToDest(originStream.Source, terminalStream.Destination);
                // Any action other than Start or Stop throws, so callers must pass only those two
                // StateChange values.
                default:
                    throw new ArgumentOutOfRangeException("action");
            }
        }

        Result IStreamsSignalTypes.ConfigureThroughToTerminal(StateChange action, ThroughStream throughStream, TerminalStream terminalStream)
        {
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0, "ConfigureThroughToTerminal");

            if (throughStream.Signal != Signals.Audio)
            {
                return Result.ErrInternalErrorConfiguringRoute;
            }

            // The through stream's transmit slot must already be assigned a Dante source.
            // Otherwise the route fails with UnknownSource and nothing is changed.
            IDanteAudioSource source = DanteAudioSlotAssignmentRegistry.Sources.GetAudioSource(throughStream);

            if (source == null)
            {
                ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0, string.Format("Could not find audio source for Terminal {0}, Slot {1}", throughStream.Tx.Terminal, throughStream.Tx.SlotNumber));
                return Result.UnknownSource;
            }

            switch (action)
            {
                case StateChange.Stop:
                    return DanteAudioSignalRouter.UnrouteSourceFromDest(source, terminalStream.Destination);
                case StateChange.Start:
                    return DanteAudioSignalRouter.RouteSourceToDest(source, terminalStream.Destination);
                default:
                    throw new ArgumentOutOfRangeException("action");
            }
        }

        Result IStreamsSignalTypes.ConfigureOriginToThrough(StateChange action, OriginStream originStream, ThroughStream throughStream)
        {
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0, "ConfigureOriginToThrough");

            if (originStream.Signal != Signals.Audio)
            {
                return Result.ErrInternalErrorConfiguringRoute;
            }

            // The through stream's receive slot must map to a Dante dest, while the origin's own
            // source is used directly.
            IDanteAudioDest dest = DanteAudioSlotAssignmentRegistry.Dests.GetAudioDest(throughStream);
            if (dest == null)
            {
                return Result.UnknownDestination;
            }

            switch (action)
            {
                case StateChange.Stop:
                    return DanteAudioSignalRouter.UnrouteSourceFromDest(originStream.Source, dest);
                case StateChange.Start:
                    return DanteAudioSignalRouter.RouteSourceToDest(originStream.Source, dest);
                default:
                    throw new ArgumentOutOfRangeException("action");
            }
        }

        /// <summary>
        /// Chaining one through stream into another is never supported, for Start or Stop alike.
        /// </summary>
        Result IStreamsSignalTypes.ConfigureThroughToThrough(StateChange action, ThroughStream throughStreamOut, ThroughStream throughStreamIn)
        {
            return Result.ErrInternalErrorConfiguringRoute;
        }

        public override string ToString()
        {
            return "DanteAudioSignalStreamer: " + ((IStreamsSignalTypes)this).BuildTraceMessage();
        }
    }
}
