/*
 * Keeps a single shared registry that turns audio slot ranges into registered DSP sources and
 * dests and records which sources are affine to which dests. Register builds the domains through
 * the inherited BuildAndRegisterDomains, then registers each source and dest with the DSP I/O
 * registry. For each one it also adds per-leg component domains, applies format labels, and
 * subscribes to leg-count changes. Last, it records source-to-dest affinities from the range's
 * pairs. When a leg count later changes, the handlers rebuild or resize that Io's components. The
 * source handler also re-pairs its components with those of its affine dest, and the dest handler
 * routes silence into rebuilt legs. All state lives in _dspIoRegistry and
 * DomainsManager.AffinityRegistry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Diagnostics;
using PRIRORA.AudioEngineLib;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.ConsoleIO
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    public sealed class LocalAudioIORegistry : LocalIORegistry, IServerBootstrapComponent
    {
        /// <summary>
        /// Singleton
        /// </summary>
        private static LocalAudioIORegistry _instance;

        private readonly DspIoRegistry _dspIoRegistry;            //!< The Dsp I/O registry that stores all the interfaces

        /// <summary>
        /// Construct using MEF
        /// </summary>
        [ImportingConstructor]
        private LocalAudioIORegistry()
        {
            // Creation policy is Shared, so MEF should build this once. A second construction
            // trips this assert before it can replace the static Instance.
            PriroraAssert.Assert(Instance == null, "Instance == null");

            this.TraceConstruction();

            Instance = this;
            _dspIoRegistry = DspIoRegistry.Instance;
        }

        /// <summary>
        /// Instance pro
        /// </summary>
        public static LocalAudioIORegistry Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        /// <summary>
        /// Pro: DspIoRegistry
        /// </summary>
        public DspIoRegistry DspIoRegistry => _dspIoRegistry;

        /// <summary>
        /// Traces the construction of this component.
        /// </summary>
        public void TraceConstruction()
        {
            ServerBootstrapComponentExtensions.TraceConstructionExtension(this);
        }

        /// <summary>
        /// Adds the given audio slot.
        /// </summary>
        /// <param name="audioSlotIORange">IO Range to Register</param>
        public void Register(AudioSlotIORange audioSlotIORange)
        {
            PriroraAssert.Assert(audioSlotIORange != null, "audioSlotIORange != null");

			// The result maps each source and dest object to its Io domain. Either map may be
			// null, so both are checked before iterating.
			var ioRegistry = BuildAndRegisterDomains<IDspSource, IDspDest>(audioSlotIORange, Signals.Audio, 1);

			var sourcesByRoutable = ioRegistry.SourcesByRoutable;
			if (sourcesByRoutable != null)
				foreach (var source in sourcesByRoutable)
				{
					RegisterSource(source.Key, source.Value);
				}

			var destsByRoutable = ioRegistry.DestsByRoutable;
			if (destsByRoutable != null)
				foreach (var dest in destsByRoutable)
				{
					RegisterDest(dest.Key, dest.Value);
				}

			// Affinities go last because RegisterComponentAffinities looks up the addresses of
			// both the pair's source and its dest in the DSP registry. That lookup needs both
			// loops above to have finished.
			var pairs = audioSlotIORange.Pairs;
			if (pairs != null)
				RegisterComponentAffinities(pairs);
		}

		/// <summary>
		/// Registers the Source.
		/// </summary>
		private void RegisterSource(IDspSource dspSource, Io io)
		{
			PriroraAssert.Assert(dspSource != null, "dspSource != null");
			PriroraAssert.Assert(io != null, "io != null");

			// A failed registration throws before the handler is attached, so a rejected source
			// never receives leg-change events.
			if (!_dspIoRegistry.Sources.Register(dspSource, io))
				throw new ApplicationException($"Failed to register {dspSource} with the DSP I/O registry.");

			dspSource.NumLegsChanged += OnSourceNumLegsChanged;

			// Add this assigner's custom domains.
			if (!AddComponentDomains(io, 1, dspSource.NumLegs()))
				throw new ApplicationException($"Failed to add {dspSource.NumLegs()} components to {io}.");

			// A format labeller is optional; labels are only applied when one is present.
			if (dspSource.FormatLabeller != null)
				UpdateIODomainFormatLabels(io, dspSource.FormatLabeller);
		}

		/// <summary>
		/// Registers the Dest.
		/// </summary>
		private void RegisterDest(IDspDest dspDest, Io io)
		{
			PriroraAssert.Assert(dspDest != null, "dspDest != null");
			PriroraAssert.Assert(io != null, "io != null");

			if (!_dspIoRegistry.Dests.Register(dspDest, io))
				throw new ApplicationException($"Failed to register {dspDest} with the DSP I/O registry.");

			// This mirrors RegisterSource, attaching the dest-side handler after a successful
			// registration.
			dspDest.NumLegsChanged += OnDestNumLegsChanged;

			// Add this assigner's custom domains.
			if (!AddComponentDomains(io, 1, dspDest.NumLegs()))
				throw new ApplicationException($"Failed to add {dspDest.NumLegs()} components to {io}.");

			if (dspDest.FormatLabeller != null)
				UpdateIODomainFormatLabels(io, dspDest.FormatLabeller);
		}

		/// <summary>
		/// Registers the given source and dest affinities.
		/// </summary>
		/// <param name="pairs"></param>
		void RegisterComponentAffinities(IEnumerable<SourceDestPair> pairs)
		{
			PriroraAssert.Assert(pairs != null, "pairs != null");
			PriroraAssert.Assert(PriroraAssert.ForAll(pairs, p => p != null));

			foreach (var pair in pairs)
			{
				// Each pair becomes one host-level affinity from the source's address to the
				// dest's address. RegisterSubComponentAffinities later reads it back through
				// Lookup.
				var source1Address = _dspIoRegistry.Sources.GetAddress(pair.Source);
				var dest1Address = _dspIoRegistry.Dests.GetAddress(pair.Dest);

				DomainsManager.AffinityRegistry.Register(source1Address, dest1Address);
			}
		}

		/// <summary>
		/// Handles a change in the number of legs of a source.
		/// </summary>
		void OnSourceNumLegsChanged(object sender, LegsConfigChangeEventArgs args)
		{
			// The handler is only attached in RegisterSource, to IDspSource objects, so the cast
			// matches the senders it is subscribed to.
			var dspSource = (IDspSource)sender;

			var domain = _dspIoRegistry.Sources.GetDomain(dspSource);

			// A source missing from the registry is traced and ignored rather than thrown, so one
			// stray event does not stop the caller.
			if (domain == null)
			{
				Trace.TraceEvent(TraceEventType.Error, 0, "{0} is not registered.", dspSource);
				return;
			}

			var io = domain as Io;
			if (io == null)
				throw new ApplicationException(
							string.Format("Domain associated with \"{0}\" is not \"{1}\"", dspSource, typeof(Io)));

			// Rebuilt recreates the component domains and Adjusted resizes them. Failures of
			// either are only traced, and any other change style throws.
			switch (args.ChangeStyle)
			{
				case LegsConfigChangeStyle.Rebuilt:
					if (!RebuildIODomain(io, args.Count, dspSource.FormatLabeller))
						Trace.TraceEvent(TraceEventType.Error, 0, "Failed to rebuild \"{0}\".", io);
					break;
				case LegsConfigChangeStyle.Adjusted:
					if (!AdjustNumberOfComponentDomains(io, args.Count, dspSource.FormatLabeller))
						Trace.TraceEvent(TraceEventType.Error, 0, "Failed to resize \"{0}\".", io);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// This runs after either branch, even when the rebuild or resize failed, so the new
			// component domains can pick up per-leg affinities.
			RegisterSubComponentAffinities(io);
		}

		/// <summary>
		/// Handles a change in the number of legs of a dest.
		/// </summary>
		void OnDestNumLegsChanged(object sender, LegsConfigChangeEventArgs args)
		{
			var dspDest = (IDspDest)sender;

			var domain = _dspIoRegistry.Dests.GetDomain(dspDest);

			if (domain == null)
			{
				Trace.TraceEvent(TraceEventType.Error, 0, "{0} is not registered.", dspDest);
				return;
			}

			var io = domain as Io;
			if (io == null)
				throw new ApplicationException(
							string.Format("Domain associated with \"{0}\" is not \"{1}\"", dspDest, typeof(Io)));

			switch (args.ChangeStyle)
			{
				case LegsConfigChangeStyle.Rebuilt:
					// The dest path does not re-pair components; those affinities are only
					// registered from the source side.
					int count = args.Count;

					if (!RebuildIODomain(io, count, dspDest.FormatLabeller))
						Trace.TraceEvent(TraceEventType.Error, 0, "Failed to rebuild \"{0}\".", io);

					// After a rebuild every new leg is given the silence route. For example, a
					// count of 2 routes silence into legs 0 and 1.
					for (int i = 0; i < count; i++)
					{
						Trace.TraceEvent(TraceEventType.Verbose, 0, "Routing silence into leg {0} of dest {1}.", i, dspDest);
						dspDest.MakeInputRoute(FixedRoutes.SILENCE, i);
					}
					break;
				case LegsConfigChangeStyle.Adjusted:
					if (!AdjustNumberOfComponentDomains(io, args.Count, dspDest.FormatLabeller))
						Trace.TraceEvent(TraceEventType.Error, 0, "Failed to resize \"{0}\".", io);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Registers affinities between the component domains of the source and those of its affine dest.
		/// </summary>
		private void RegisterSubComponentAffinities(Io sourceIo)
		{
			PriroraAssert.Assert(sourceIo.IOStyle == IoStyle.Source, "sourceIo.IOStyle == IoStyle.Source");

			// The lookup returns the dest domain paired with this source in
			// RegisterComponentAffinities. With no pairing there is nothing to match, so it
			// returns.
			var hostAffinity = DomainsManager.AffinityRegistry.Lookup(sourceIo.Address);

			if (hostAffinity == null)
			{
				Trace.TraceEvent(
					TraceEventType.Information,
					0,
					"RegisterComponentAffinities - No affinity for Source IO {0}",
					_dspIoRegistry.Sources.GetByAddress(sourceIo.Address));
				return;
			}

			var source = _dspIoRegistry.Sources.GetByAddress(sourceIo.Address);
			var dest = _dspIoRegistry.Dests.GetByAddress(hostAffinity.Address);
			// Sub-domains are fetched with no style or signal filter, and only their addresses are
			// kept for index-by-index pairing.
			var sourceSubSources =
				DomainsManager.GetSubDomains(_dspIoRegistry.Sources.GetAddress(source), IoStyle.None, Signals.None)
							  .Select(d => d.Address).ToArray();
			var destSubDests =
				DomainsManager.GetSubDomains(_dspIoRegistry.Dests.GetAddress(dest), IoStyle.None, Signals.None)
							  .Select(d => d.Address)
							  .ToArray();
			// Pairing is positional, so the counts must match. A source with 2 components against
			// a dest with 1 registers nothing.
			if (sourceSubSources.Length != destSubDests.Length)
			{
				Trace.TraceEvent(
					TraceEventType.Information,
					0,
					"RegisterComponentAffinities - Could not register component affinities as source {0} and dest {1} component counts did not match [{2} vs {3}].",
					source,
					dest,
					sourceSubSources.Length,
					destSubDests.Length);
				return;
			}

			for (int i = 0; i < sourceSubSources.Length; ++i)
			{
				// A component that already has an affinity keeps it instead of being overwritten;
				// only unpaired components are registered to the dest component at the same index.
				if (DomainsManager.AffinityRegistry.Lookup(sourceSubSources[i]) != null)
				{
					Trace.TraceEvent(
						TraceEventType.Information,
						0,
						"RegisterComponentAffinities - Did not register affinity because the source domain {0} for {1} is already registered.",
						sourceSubSources[i],
						source);
				}
				else
					DomainsManager.AffinityRegistry.Register(sourceSubSources[i], destSubDests[i]);
			}
		}
    }
}
