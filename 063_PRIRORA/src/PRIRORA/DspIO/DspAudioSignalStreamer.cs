using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Streams audio, on input and output.  Allows for audio streaming from DSP + Tx Externals to
	/// DSP Dest + Rx Externals.
	/// </summary>
	[Export]
	[Export(typeof(IStreamsSignalTypes))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public sealed class DspAudioSignalStreamer : IStreamsSignalTypes
	{
		private static readonly SeverityTraceSource Tracing = new SeverityTraceSource("DspAudioSignalStreamer", SourceLevels.Information);

		private readonly DspSignalRouter router;

		private DspAudioSignalStreamer()
		{
			// Every streamer shares the one router, so routes made here and by other callers land
			// in the same route databases.
			this.router = DspSignalRouter.Instance;
		}

		public Signals SignalTypes => Signals.Audio;

		/// Need to support these ones when/if using internal stream tracking.
		public Boolean SupportsInternalStreams => true;

		/// Actually do internal streaming.
		public INominatesStreams StreamsNominator => null;

		/// <summary>
		/// Internal streams already carry source and destination legs, so no registry lookup is
		/// needed.
		/// </summary>
		Result IStreamsSignalTypes.ConfigureInternal(StateChange action, InternalStream stream)
		{
			Tracing.TraceVerbose("ConfigureInternal");
			switch (action)
			{
				case StateChange.Start:
				    return this.router.MakeRoute(stream.Source, stream.Destination);

				case StateChange.Stop:
					// Unmaking a route is keyed by destination only, because each destination leg
					// is fed by at most one source.
					return this.router.UnmakeRoute(stream.Destination);

				default:
					throw new ArgumentOutOfRangeException(nameof(action));
			}
		}

		/// <summary>
		/// Don't handle DSP -> Terminal, because DSP cannot usefully terminate audio.
		/// </summary>
		Result IStreamsSignalTypes.ConfigureOriginToTerminal(StateChange action, OriginStream originStream, TerminalStream terminalStream)
		{
		    return Result.NotSupported;
		}

		Result IStreamsSignalTypes.ConfigureThroughToTerminal(StateChange action, ThroughStream throughStream, TerminalStream terminalStream)
		{
			Tracing.TraceVerbose("ConfigureThroughToTerminal");
			// The DSP source is found through the terminal slot the stream receives on; with no
			// assignment there is nothing to route.
			var throughSource = DspAudioSlotAssignmentRegistry.Sources.GetStreamedAudioSource(terminalStream);
			if (throughSource == null)
			{
				return Result.UnknownSource;
			}

			switch (action)
			{
				case StateChange.Start:
					// The looked-up source is routed from its first leg only.
					return this.router.MakeRoute(throughSource.ToLeg(), terminalStream.Destination);

				case StateChange.Stop:
					return this.router.UnmakeRoute(terminalStream.Destination);

				default:
					throw new ArgumentOutOfRangeException(nameof(action));
			}
		}

		Result IStreamsSignalTypes.ConfigureOriginToThrough(StateChange action, OriginStream originStream, ThroughStream throughStream)
		{
			Tracing.TraceVerbose("ConfigureOriginToThrough");
			// The DSP destination is found through the terminal slot the origin stream transmits
			// on.
			var dest = DspAudioSlotAssignmentRegistry.Dests.GetStreamedAudioDest(originStream);
			if (dest == null)
			{
				return Result.UnknownDestination;
			}

			switch (action)
			{
				case StateChange.Start:
					return this.router.MakeRoute(originStream.Source, dest.ToLeg());

				case StateChange.Stop:
				    // Stop clears leg 0 of the destination, matching the leg used by Start.
				    return this.router.UnmakeRoute(dest.ToLeg());

                default:
					throw new ArgumentOutOfRangeException(nameof(action));
			}
		}

		/// <summary>
		/// Don't handle DSP to DSP Through.
		/// </summary>
		Result IStreamsSignalTypes.ConfigureThroughToThrough(StateChange action, ThroughStream throughStream, ThroughStream throughStream2)
		{
		    return Result.NotSupported;
		}

		public override String ToString() => $"{nameof(DspAudioSignalStreamer)}: {this.BuildTraceMessage()}";
	}
}
