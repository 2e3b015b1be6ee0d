namespace PRIRORA.GpiIO
{
    using System.ComponentModel.Composition;
    using PRIRORA.Severity;
    using PRIRORA.IONet;
    using PRIRORA.RoutingEngine;
    using PRIRORA.RoutingEngine.Streaming;
    using System;

    /// <summary>
    ///     This class implements the interface that the Routing Engine service uses to configure the various Gpi signal
    ///     types -- in this case, Gpi
    ///     That being the case, this class wraps a Gpi matrix.
    /// </summary>
    [Export(typeof(IStreamsSignalTypes))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public class GpiSignalStreamer : IStreamsSignalTypes
    {
        /// <summary>
        ///     The Gpi matrix
        /// </summary>
        private readonly GpiSignalRouter router = new GpiSignalRouter();

        /// <summary>
        ///     Gets the object to be used for trace output when communicating with the associated Routing Engine.
        /// </summary>
        protected SeverityTraceSource Trace
        {
            get
            {
                // The global alias avoids confusion between the GpiIO namespace and
                // PRIRORA.GpiIO.
                return global::GpiIO.Tracing.Source;
            }
        }

        /// <summary>
        ///     Gets the signal types that packages this Stream provider is responsible for handling.
        /// </summary>
        public Signals SignalTypes
        {
            get
            {
                return Signals.Gpi;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this Stream provider supports streaming entirely within the domain of a single
        ///     Host Adapter.
        /// </summary>
        public bool SupportsInternalStreams
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        ///     Gets the object used to find available streams for the signal type(s) supported by this Stream provider.
        /// </summary>
        public INominatesStreams StreamsNominator
        {
            get
            {
                // No stream nominator is provided, so available streams are not discovered through
                // this provider.
                return null;
            }
        }

        /// <summary>
        /// Connect and disconnect map to the router; any other action is an error rather than being
        /// ignored.
        /// </summary>
        Result IStreamsSignalTypes.ConfigureInternal(StateChange action, InternalStream stream)
        {
            switch (action)
            {
                case StateChange.Stop:
                    return router.UnmakeRoute(stream.Source, stream.Destination);

                case StateChange.Start:
                    return router.MakeRoute(stream.Source, stream.Destination);

                default:
                    throw new ArgumentOutOfRangeException("action");
            }
        }

        /// <summary>
        /// Behaves exactly like an internal stream, using the origin's source and the terminal's
        /// destination.
        /// </summary>
        Result IStreamsSignalTypes.ConfigureOriginToTerminal(
            StateChange action,
            OriginStream origin,
            TerminalStream terminal)
        {
            switch (action)
            {
                case StateChange.Stop:
                    return router.UnmakeRoute(origin.Source, terminal.Destination);

                case StateChange.Start:
                    return router.MakeRoute(origin.Source, terminal.Destination);

                default:
                    throw new ArgumentOutOfRangeException("action");
            }
        }

        Result IStreamsSignalTypes.ConfigureThroughToTerminal(
            StateChange action,
            ThroughStream through,
            TerminalStream terminal)
        {
            // Through streams are not handled for GPI; every through configuration reports
            // NotSupported.
            return Result.NotSupported;
        }

        Result IStreamsSignalTypes.ConfigureOriginToThrough(
            StateChange action,
            OriginStream origin,
            ThroughStream through)
        {
            return Result.NotSupported;
        }

        Result IStreamsSignalTypes.ConfigureThroughToThrough(
            StateChange action,
            ThroughStream origin,
            ThroughStream terminal)
        {
            return Result.NotSupported;
        }

        /// <summary>
        ///     Gets the string representation of this instance.
        /// </summary>
        public override string ToString()
        {
            return "GpiSignalStreamer: " + this.BuildTraceMessage();
        }
    }
}
