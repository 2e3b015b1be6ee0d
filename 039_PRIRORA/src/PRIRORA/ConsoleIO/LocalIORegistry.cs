#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

using ConsoleIO;

using PRIRORA.BulkIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.GpiIO;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;

using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.ConsoleIO
	{
	/// <summary>
	/// Base class for registries that register local routable I/O with the network I/O domains of the
	/// <see cref="PRIRORA.IONet.NetManager"/>.
	/// </summary>
	/// <remarks>
	/// Provides a number of I/O-related routines that are useful to the derived I/O registries.
	/// </remarks>
	public abstract class LocalIORegistry
		{
		/// <summary>
		/// Filled in by MEF composition, so FindDomain can only run once this instance has been
		/// composed; before that the field is null.
		/// </summary>
		[System.ComponentModel.Composition.Import()]
		private SubHostLookup _mefSubHostLookup;

		protected LocalIORegistry()
			{
			}

		#region Trace Fields, Properties, and Methods

		public static readonly SeverityTraceSource Trace =
			new SeverityTraceSource("ConsoleIO.LocalIORegistry");

		#endregion

		/// <summary>
		/// The <see cref="DomainsManager"/> this instance has registered its I/O domains as clients of.
		/// </summary>
		public DomainsManager DomainsManager
			{
			// Read on every access, so the registry always talks to whatever domains manager the
			// NetManager singleton holds at the time.
			get { return NetManager.Instance.Domains; }
			}

		#region Common/Helper Routines for derived classes to make use of

		/// <summary>
		/// Gets the decorated string of an I/O domain, which is the better ToString to use in trace logs.
		/// </summary>
		/// <remarks>
		/// The trace statements in the other instance methods of this class are more helpful when they
		/// identify I/O domains in terms of their descriptive ToString.
		/// </remarks>
		/// <param name="netDecoratable">
		/// Any I/O domain is OK. (It must not be null.)
		/// </param>
		/// <returns>
		/// The 'better' ToString of <paramref name="netDecoratable"/> that is designed for use in trace logs.
		/// </returns>
		protected string GetDebugString(INetDecoratable netDecoratable)
			{
			PriroraAssert.Assert(netDecoratable != null, "netDecoratable != null");
			return netDecoratable.ToDecoratedString(DecoratedStringFlags.UseFullNames);
			}

		/// <summary>
		/// Registers the sources and dests in slotIORange to match up to their paired I/O domains
		/// (<see cref="PRIRORA.IONet.Domains.Io"/>) under the network I/O domains hierarchy.
		/// </summary>
		/// <typeparam name="TSource">
		/// The type of the routable sources in slotIORange.
		/// </typeparam>
		/// <typeparam name="TDest">
		/// The type of the routable dests in slotIORange.
		/// </typeparam>
		/// <param name="slotIORange">
		/// Provides the ID of the SubHost, the SlotIndex and SlotName for the slot
		/// that defines the (I/O domain, routable) pairs to register.
		/// </param>
		/// <param name="signals">
		/// The types of signals that each of the routables that this registration method 
		/// will create I/O domains for are capable of carrying.
		/// </param>
		/// <param name="summingCount">
		/// The maximum number of sources that may be bound to any given dest in the <see cref="Arrangement"/>
		/// that the new I/O domains will have.
		/// </param>
		/// <returns>
		/// The I/O domains factory instance that was used to perform the registration. Derived classes may
		/// use it to find the I/O domains associated with the registered routables.
		/// </returns>
		protected RoutableIoDomainsFactory<TSource, TDest> BuildAndRegisterDomains<TSource, TDest>(RoutableSlotIORange<TSource, TDest> slotIORange,
			Signals signals, uint summingCount)
			where TSource : class, IRoutable
			where TDest : class, IRoutable
			{
			PriroraAssert.Assert(slotIORange != null, "slotIORange != null");

			// Establish a means for associating sources and dests with their I/O domains.
			RoutableIoDomainsFactory<TSource, TDest> domainsFactory = new RoutableIoDomainsFactory<TSource, TDest>(FindDomain(slotIORange), //This is different from other registries
				signals, summingCount);

			#region Register incoming slotIORange sources with the NetManager

			IEnumerable<TSource> slotIORangeSources = slotIORange.Sources;
			if (slotIORangeSources != null)
				{
				// Source domains are built and registered before dest domains; a null Sources or
				// Dests sequence skips that half without error.
				domainsFactory.BuildSourceDomains(slotIORangeSources.ToArray());
				Reduce(domainsFactory.SourcesByRoutable);
				}
				#endregion

			#region Register incoming slotIORange dests with the NetManager

			IEnumerable<TDest> slotIORangeDests = slotIORange.Dests;
			if (slotIORangeDests != null)
				{
				domainsFactory.BuildDestDomains(slotIORangeDests.ToArray());
				Reduce(domainsFactory.DestsByRoutable);
				}
				#endregion

			return domainsFactory;
			}
            
		// This is different from other I/O registries
		private Slot FindDomain<TSource, TDest>(RoutableSlotIORange<TSource, TDest> slotIORange)
			where TSource : IRoutable
			where TDest : IRoutable
			{
			PriroraAssert.Assert(slotIORange != null, "slotIORange != null");
			SubHost subHost = _mefSubHostLookup.GetSubHost(slotIORange.SubHostId);
			ushort slotIndex = (ushort)slotIORange.SlotIndex;
			// The slot address is the sub-host address with the slot index nested under it, so the
			// same SubHostId and SlotIndex always resolve to the same slot.
			Address slotAddress = subHost.Address.CreateNested(slotIndex, IoStyle.System);
			Slot slot = DomainsManager.GetDomain(slotAddress) as Slot;
			// A slot already registered by an earlier range is reused, so several ranges that
			// share a slot end up under one slot domain.
			if(slot == null)
				{
				// A new slot is given the Router arrangement and registered before any Io is
				// nested under it.
				slot = new Slot(subHost, slotIndex, slotIORange.SlotName, Arrangement.Router);
			    DomainsManager.Register(new Domain[] {slot});
			    }
			return slot;
			}

		private void Reduce<TKey>(  Dictionary<TKey, Io> domainsByRoutable)
		    {
		    List<Domain> rejectedIODomains = 
				DomainsManager.Register(domainsByRoutable.Values.Cast<Domain>().ToArray()).ToList();

			// Rejection is treated as unexpected, but the code still goes on when the assert does
			// not stop it.
			PriroraAssert.Assert(rejectedIODomains.Count == 0, "rejectedIODomains.Count == 0");

			// Routables whose domains were rejected are dropped from the dictionary, so callers
			// only ever see pairs whose domain is registered.
			if (rejectedIODomains.Count != 0)
			    rejectedIODomains.// From the set of rejected I/O domains, identify... 
					Join(domainsByRoutable, // ...the routables they are associated with...
						d => d,
						p => p.Value,
						(d, p) => p.Key).// ...so that the routables can be rejected too.
					ToList().                       // Avoid modifying the dictionary while enumerating it.
					ForEach(r =>
					             {
					             domainsByRoutable.Remove(r);
					             });
		    }

		/// <summary>
		/// Deregisters the I/O domain associated with <paramref name="routable"/> in <paramref name="registry"/> from
		/// the global routing I/O domains.
		/// </summary>
		/// <typeparam name="TRoutable">
		/// The specific type of I/O domain <paramref name="routable"/> was associated with when registered. For example,
		/// <see cref="IGpiSource"/>, and <see cref="IGpiDest"/>
		/// </typeparam>
		/// <param name="routable">
		/// The routable being deregistered.
		/// </param>
		/// <param name="registry">
		/// The registry that associates <paramref name="routable"/> with its I/O domain.
		/// </param>
		protected void DeregisterRoutable<TRoutable>(TRoutable routable, PRIRORA.RoutingEngine.IO.Registry<TRoutable> registry) where TRoutable : class, IRoutable
			{
			PriroraAssert.Assert(routable != null, "routable != null");
			PriroraAssert.Assert(registry != null, "registry != null");

			Domain ioDomain = registry.GetDomain(routable);
			// Deregistering a routable that has no domain throws instead of being ignored, so a
			// routable must not be deregistered twice through this path.
			if (ioDomain == null)
				{
				throw new InvalidOperationException(
					"No I/O domain associated with " + routable);
				}

			DomainsManager.Deregister(new Address[] { ioDomain.Address });
			}

		protected bool RebuildIODomain(Io ioDomain, int componentCount, ILabelsFormat formatLabeller)
			{
			PriroraAssert.Assert(ioDomain != null, "ioDomain != null");
			PriroraAssert.Assert(componentCount >= 0, "componentCount >= 0");

            if (Trace.Switch.Level == SourceLevels.Verbose)
                Trace.TraceEvent(TraceEventType.Verbose, 0, "Rebuilding \"{0}\".", GetDebugString(ioDomain));

			#region Deregister the current nested I/O domains and dispose them.

			Domain[] removedDomains;
			try
			    {
				// Old components are removed and disposed before new ones are added, so the new
				// indices start at 1 without colliding with the old ones.
				removedDomains = DomainsManager.DeregisterNestedDomains(ioDomain.Address);
				if (removedDomains.Length > 0)
				    {
				    removedDomains.DisposeAll();
				    }
			    }
			catch (ArgumentException ex)
			    {
				Trace.TraceEvent(TraceEventType.Error, 0,
					"Error deregistering old components of \"{0}\": {1}.", GetDebugString(ioDomain), ex.Message);
			    // When deregistration throws an ArgumentException, the domain keeps whatever state
			    // it had and no components are added.
			    return false;
			    }

				#endregion

			// A count of zero leaves the domain with no components and no format labels.
			if (componentCount > 0)
				{
				// Create the new nested I/O domains that will be carried by ioDomain
				AddComponentDomains(ioDomain, 1, componentCount);

				// Assigns format labels to the components carried by ioDomain
				if (formatLabeller != null)
					UpdateIODomainFormatLabels(ioDomain, formatLabeller);
				}

			return true;
			}

		protected bool AdjustNumberOfComponentDomains(Io ioDomain, int newComponentCount, ILabelsFormat formatLabeller)
			{
			Domain[] queue = DomainsManager.GetSubDomains(ioDomain.Address,
							 IoStyle.None,
							 Signals.None);

			// The existing count is taken from the current sub-domains, which assumes components
			// are numbered 1..n with no gaps.
			int oldComponentCount = queue.Length;

			if (oldComponentCount < newComponentCount)
				{
				// Component indices are 1-based, so with 3 existing and 5 wanted this adds indices
				// 4 and 5.
				int firstComponentIndex = oldComponentCount + 1;
				int numComponentsToAdd = newComponentCount - oldComponentCount;

				if (Trace.Switch.Level == SourceLevels.Verbose)
					Trace.TraceEvent(TraceEventType.Verbose, 0, "Registering {0} additional new components for {1}.", numComponentsToAdd, GetDebugString(ioDomain));

				if (!AddComponentDomains(ioDomain, firstComponentIndex, numComponentsToAdd))
					Trace.TraceEvent(TraceEventType.Error, 0, "Failed to add {0} components to \"{1}\".", numComponentsToAdd, ioDomain.ToString());
				}
			else if (oldComponentCount > newComponentCount)
				{
				// Deregister and dispose the components beyond the new component count
				Address[] redundantAddresses = queue.Skip(newComponentCount).Select(c => c.Address).ToArray();
				List<Domain> removedDomains = queue.Skip(newComponentCount).Where(c => DomainsManager.Deregister(c.Address)).ToList();
				if (removedDomains.Count > 0)
					removedDomains.DisposeAll();
				}

			if (newComponentCount > 0 && formatLabeller != null)
				UpdateIODomainFormatLabels(ioDomain, formatLabeller);

			// Always returns true, even when adding components failed; that failure only shows up
			// in the trace log.
			return true;
			}

		protected bool AddComponentDomains(Io ioDomain, int firstComponentIndex, int numComponentsToAdd)
			{
			// Asking for zero components succeeds without registering anything.
			if (numComponentsToAdd == 0) return true;

			// We need to create nested domains that carry the I/O domain's
			// carried signals at the specified component indices.
			var carriedSignals = ioDomain.CarriedSignals;

			// Register components
			Domain[] components =
				Enumerable.Range(firstComponentIndex, numComponentsToAdd).
				Select(componentIndex =>
					       new Component(ioDomain, (ushort) componentIndex, componentIndex.ToString(CultureInfo.InvariantCulture), carriedSignals, 1)). // Create a component for carried signals at this component index value
				ToArray();

			var rejectedIODomains = DomainsManager.Register(components).ToList();
			if (rejectedIODomains.Count > 0)
				{
				Trace.TraceEvent(TraceEventType.Error, 0,
					"Failed to register {0} components: {1}.", rejectedIODomains.Count,
					rejectedIODomains.AsString(false, true, " ", null, null));
				return false;
				}

			return true;
			}

		protected void UpdateIODomainFormatLabels(Io ioDomain, ILabelsFormat formatLabeller)
			{
			PriroraAssert.Assert(ioDomain != null, "ioDomain != null");
			PriroraAssert.Assert(formatLabeller != null, "formatLabeller != null");

			formatLabeller.TagIoWithFormatName(ioDomain);

			// Zip stops at the shorter sequence, so extra components keep their names and extra
			// labels are ignored.
			foreach (var componentAndLabel in DomainsManager.GetSubDomains(ioDomain.Address, IoStyle.None, Signals.None).
				Zip(formatLabeller.ComponentLabels, (innerComponent, innerFormatName) =>
					new BookmarkProvider<Domain, string>(innerComponent, innerFormatName)))
				{
				string formatLabel = componentAndLabel.formatLabel;
				// A null or empty label leaves the component's existing name as it is.
				if (String.IsNullOrEmpty(formatLabel) == false)
					componentAndLabel.component.Name = formatLabel;
				}
			}

		#endregion //Common/Helper Routines for derived classes to make use of
		}
	}
