using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DspIO.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Keeps track of audio input sources ie DSPs and possible output destinations ie TxExternals.
	/// </summary>
	public sealed class DspSignalRouter : SignalRouteMonitor<IDspSource, IDspDest>
	{
		#region Static Members

		private static readonly SeverityTraceSource Tracing = new SeverityTraceSource(nameof(DspSignalRouter));

		/// <summary>Initialize once upon first call of the public singleton property.</summary>
		private static readonly Lazy<DspSignalRouter> LazyInstance = new Lazy<DspSignalRouter>(() => new DspSignalRouter());

		#endregion Static Members

		private readonly LegRoutesDatabase<IDspDest, RoutableLeg<IDspSource>> dstRouteDb = new LegRoutesDatabase<IDspDest, RoutableLeg<IDspSource>>();
		private readonly LegRoutesDatabase<IDspSource, CloneableHashSet<RoutableLeg<IDspDest>>> srcRouteDb = new LegRoutesDatabase<IDspSource, CloneableHashSet<RoutableLeg<IDspDest>>>();

		public DspSignalRouter() :
			base(DspIoRegistry.Instance, Tracing)
		{
			// The created object is not kept here; it is expected to register itself with this
			// router.
			new DspIoCommandLevel(this);
		}

		/// <summary>
		/// Provides DSP-to-TxExternal audio routing, as provided by DSP SourceRegistry and DSP DestRegistry
		/// modules within this plugin.
		/// </summary>
		public static DspSignalRouter Instance => LazyInstance.Value;

		protected override void HandleSourceRegistered(IDspSource dspSource)
		{
			base.HandleSourceRegistered(dspSource);

			// Subscribed on registration and removed on deregistration so slot moves remake only
			// routes of registered sources.
			dspSource.OutputSlotChanged += this.HandleDspSourceChannelIndexChanged;
		}

		protected override void HandleSourceDeregistered(IDspSource dspSource)
		{
			base.HandleSourceDeregistered(dspSource);

			dspSource.OutputSlotChanged -= this.HandleDspSourceChannelIndexChanged;

			// Clear out tree node.
			var routes = this.srcRouteDb.GetRouted(dspSource);
			if (routes != null)
			{
				// Every destination leg fed by any leg of this source drops its back-reference
				// before the source entry itself goes.
				foreach (var dstTreeNode in routes.Values.SelectMany(x => x).WhereNotNull())
				{
					this.dstRouteDb.Remove(dstTreeNode.Routable, dstTreeNode.Leg);
				}
			}

			this.srcRouteDb.Remove(dspSource);
		}

		protected override void HandleDestDeregistered(IDspDest dspDest)
		{
			base.HandleDestDeregistered(dspDest);

			// Remove routes referencing this device.

			// Get the first-level tree node
			var feedingSources = this.dstRouteDb.GetRouted(dspDest);
			if (feedingSources != null)
			{
				foreach (var feedingSourceKvp in feedingSources)
				{
					// Extract the leg number from the first-level tree item
					// - this is just which leg of the destination controller this route was feeding into
					var legToFix = feedingSourceKvp.Key;

					// Extract the second-level tree ie DSP audio source components
					// - this is the DSP controller's output slot index and whether it is mono or stereo
					var feedingSource = feedingSourceKvp.Value;
					PriroraAssert.Assert(feedingSource.Routable != null, "feedingSource.Routable != null");

					// Get the set of TxExternals which this DSP slot is routed to
					var useDests = this.srcRouteDb.GetRouted(feedingSource.Routable, feedingSource.Leg);

					// Clean up the TxExternal disposal, since the DSP end is about to go away
					useDests.Remove(new RoutableLeg<IDspDest>(dspDest, legToFix));

					// Set the valid set of TxExternal disposals which the source is feeding into,
					// having removed an invalid one from the set
					this.srcRouteDb.Store(feedingSource.Routable, feedingSource.Leg, useDests);
				}
			}

			// Removed last because the loop above reads it.
			this.dstRouteDb.Remove(dspDest);
		}

		private void HandleDspSourceChannelIndexChanged(Object sender, DspSlotEventArgs e)
		{
			// Invoked when a DSP has its mixer output index changed
			// eg someone changes which DSP slot it was connected to.

			var source = sender as IDspSource;
			PriroraAssert.Assert(source != null, "dspSource != null");

			Tracing.TraceVerbose("Advised that DSP source {0} [leg {1}] output slot is now {2}", source, e.Leg, e.SlotNumber);
			// Only a read lock is taken even though destination hardware is rerouted; the route
			// databases are not changed here.
			using (this.Lock.Read())
			{
				var destSet = this.srcRouteDb.GetRouted(source, e.Leg);
				if (destSet == null)
				{
					return;
				}

				foreach (var dstX in destSet)
				{
					var dstController = dstX.Routable;
					PriroraAssert.Assert(dstController != null, "dspDest != null");

					Tracing.TraceVerbose("Remaking route from slot {0} into {1}", e.SlotNumber, dstX);
					// Pushes the new slot number to every destination leg this source leg feeds; a
					// false return is ignored.
					dstController.MakeInputRoute(e.SlotNumber, dstX.Leg);
				}
			}
		}

		internal Result MakeRoute(RoutableLeg<IDspSource> source, RoutableLeg<IDspDest> dest)
		{
			PriroraAssert.Assert(source?.Routable != null, "source?.Routable != null");
			PriroraAssert.Assert(dest?.Routable != null, "dest?.Routable != null");

			Int32 dspOutputSlot;
			// The slot is read before the write lock is taken; if the source cannot give one,
			// nothing is changed.
			if (!source.Routable.GetDspOutputSlot(out dspOutputSlot, source.Leg))
			{
				Tracing.TraceEvent(TraceEventType.Error, "Failed to recover DSP output slot of {0}.", source);
				return Result.UnknownSource;
			}

			using (this.Lock.Write())
			{
				// Actually change routing.
				if (!dest.Routable.MakeInputRoute(dspOutputSlot, dest.Leg))
				{
					Tracing.TraceEvent(TraceEventType.Error, "Failed to route DSP slot {0} into '{1}'.", dspOutputSlot, dest);
					return Result.GeneralError;
				}

				Tracing.TraceInformation("Made DSP route from '{0}' to '{1}'.", source, dest);

				// Update route tree.
				var destSet = this.srcRouteDb.GetRouted(source.Routable, source.Leg);
				if (destSet == null)
				{
					destSet = new CloneableHashSet<RoutableLeg<IDspDest>>
					{
						dest
					};
				}
				else if (!destSet.Contains(dest))
				{
					destSet.Add(dest);
				}

				// Store this ‘out’ which uses this ‘in’.
				this.srcRouteDb.Store(source.Routable, source.Leg, destSet);

				// Also store this ‘in’ which uses this ‘out’, because we need it for
				// resetting the DSP end of the route when the DSP end is destroyed.
				var feedingSource = this.dstRouteDb.GetRouted(dest.Routable, dest.Leg);
				// A destination leg has one source: if another source fed it, that source's
				// forward set loses this destination so both maps stay consistent.
				if (feedingSource != null && feedingSource.Routable != null && !feedingSource.Equals(source))
				{
					var srcRootNode = this.srcRouteDb.GetRouted(feedingSource.Routable, feedingSource.Leg);
					srcRootNode.Remove(dest);
					this.srcRouteDb.Store(feedingSource.Routable, feedingSource.Leg, srcRootNode);
				}

				// Overwrites any earlier source for this destination leg.
				this.dstRouteDb.Store(dest.Routable, dest.Leg, source);

				return Result.Ok;
			}
		}

		internal Result UnmakeRoute(RoutableLeg<IDspDest> dest)
		{
			PriroraAssert.Assert(dest?.Routable != null, "dest?.Routable != null");

			var dspDest = dest.Routable;
			PriroraAssert.Assert(dspDest != null, "dspDest != null");

			using (this.Lock.Write())
			{
				// Legs beyond NumLegs skip the hardware call but still have their database entries
				// removed; a failed clear is logged and the entries are still removed.
				if (dest.Leg < dspDest.NumLegs() && !dspDest.ClearInputRoute(dest.Leg))
				{
					Tracing.TraceEvent(TraceEventType.Error, "Failed to clear route into '{0}'.", dest);
				}

				// Remove routes referencing this device.
				var feedingSource = this.dstRouteDb.GetRouted(dspDest, dest.Leg);
				// The feeding source is read before removal so its forward set can be updated
				// below.
				this.dstRouteDb.Remove(dspDest, dest.Leg);

				if (feedingSource != null)
				{
					PriroraAssert.Assert(feedingSource.Routable != null);
					var srcRootNode = this.srcRouteDb.GetRouted(feedingSource.Routable, feedingSource.Leg);
					if (srcRootNode != null)
					{
						srcRootNode.Remove(dest);
						this.srcRouteDb.Store(feedingSource.Routable, feedingSource.Leg, srcRootNode);
					}
				}

				Tracing.TraceVerbose("Unmade DSP route from '{0}' to '{1}' .", feedingSource, dest);
				// Always Success, even if the hardware clear failed or no route existed.
				return Result.Ok;
			}
		}

		/// <summary>
		/// Returns all nodes routed from this source, keyed by terminal leg number, to which a route currently leads.
		/// </summary>
		/// <param name="source">Requested source to look up destinations for.</param>
		/// <returns>The routes, or null if source is not registered.</returns>
		internal Dictionary<Int32, CloneableHashSet<RoutableLeg<IDspDest>>> GetRoutesFromSource(IDspSource source)
		{
			using (this.Lock.Read())
			{
				// Null means unregistered; a registered source with no routes gets an empty
				// dictionary.
				if (!this.Registries.Sources.IsRegistered(source))
				{
					return null;
				}

				return this.srcRouteDb.ContainsKey(source)
							? this.srcRouteDb.GetRouted(source)
							: new Dictionary<Int32, CloneableHashSet<RoutableLeg<IDspDest>>>();
			}
		}

		/// <summary>
		/// Returns all nodes routed to this dest, keyed by terminal leg number, from
		/// which a route currently leads.
		/// </summary>
		/// <param name="dest">Requested dest to look up sources for.</param>
		/// <returns>The routes, or null if dest is not registered.</returns>
		internal Dictionary<Int32, RoutableLeg<IDspSource>> GetRoutesToDest(IDspDest dest)
		{
			using (this.Lock.Read())
			{
				// Null means unregistered; a registered destination with no routes gets an empty
				// dictionary.
				if (!this.Registries.Dests.IsRegistered(dest))
				{
					return null;
				}

				return this.dstRouteDb.ContainsKey(dest)
							? this.dstRouteDb.GetRouted(dest)
							: new Dictionary<Int32, RoutableLeg<IDspSource>>();
			}
		}
	}
}
