using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Address-based overloads that resolve DSP sources and destinations for the DspSignalRouter.
	/// </summary>
	internal static class DspSignalRouterAddressExtensions
	{
		#region methods

		/// <summary>
		/// Resolves both addresses before routing; the source is checked first, so when both fail
		/// only ERR_INVALID_SOURCE is returned.
		/// </summary>
		internal static Result MakeRoute(this DspSignalRouter router, Address sourceAddress, Address destAddress)
		{
			RoutableLeg<IDspSource> source = ResolveSource(router, sourceAddress);
			if (source == null)
				return Result.UnknownSource;

			RoutableLeg<IDspDest> dest = ResolveDest(router, destAddress);
			if (dest == null)
				return Result.UnknownDestination;

			return router.MakeRoute(source, dest);
		}

		/// <summary>
		/// Variant for a destination already wrapped in a leg; only the source address is resolved
		/// here.
		/// </summary>
		internal static Result MakeRoute(this DspSignalRouter router, Address sourceAddress, RoutableLeg<IDspDest> dest)
		{
			RoutableLeg<IDspSource> source = ResolveSource(router, sourceAddress);
			if (source == null)
				return Result.UnknownSource;

			return router.MakeRoute(source, dest);
		}

		/// <summary>
		/// Variant for a source already wrapped in a leg; only the destination address is resolved
		/// here.
		/// </summary>
		internal static Result MakeRoute(this DspSignalRouter router, RoutableLeg<IDspSource> source, Address destAddress)
		{
			RoutableLeg<IDspDest> dest = ResolveDest(router, destAddress);
			if (dest == null)
				return Result.UnknownDestination;

			return router.MakeRoute(source, dest);
		}

		/// <summary>
		/// Resolves the destination address and queries it through the router, returning
		/// ERR_INVALID_DEST when nothing matches.
		/// </summary>
		internal static Result UnmakeRoute(this DspSignalRouter router, Address destAddress)
		{
			RoutableLeg<IDspDest> dest = ResolveDest(router, destAddress);
			if (dest == null)
				return Result.UnknownDestination;

			return router.UnmakeRoute(dest);
		}

		/// <summary>
		/// Returns null rather than throwing when the address matches no registered source, after
		/// logging an error trace, so callers can map the failure to a Result code.
		/// </summary>
		private static RoutableLeg<IDspSource> ResolveSource(DspSignalRouter router, Address address)
		{
			int leg;
			// The registry reports which leg of the routable the address names, and that leg is
			// kept in the returned wrapper.
			IDspSource routable = router.Registries.Sources.GetByAddress(address, out leg);
			if (routable != null)
				return new RoutableLeg<IDspSource>(routable, leg);

			Tracing.TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to resolve DSP source from '{0}'.", address);
			return null;
		}

		/// <summary>
		/// Same contract as ResolveSource, applied to the destination registry.
		/// </summary>
		private static RoutableLeg<IDspDest> ResolveDest(DspSignalRouter router, Address address)
		{
			int leg;
			IDspDest routable = router.Registries.Dests.GetByAddress(address, out leg);
			if (routable != null)
				return new RoutableLeg<IDspDest>(routable, leg);

			Tracing.TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to resolve DSP dest from '{0}'.", address);
			return null;
		}

		#endregion
	}

	/// <summary>
	/// Provides a base for classes that implement various diagnostic commands relating
	/// to RoutableDsp aliases.
	/// </summary>
	internal abstract class RoutableDspCommandBase
	{
		/// <summary>
		/// Argument names shared by the derived commands, so the Cmd definition and the lookup in
		/// the callback use the same keys.
		/// </summary>
		public const string valuesDisposed = "domainName";
		public const string currentPath = "sources";
		public const string currentWindow = "dests";

		private readonly DspIoRegistry dspIoRegistry;
		private readonly NamedDsp<IDspSource>.Factory namedSourceFactory;
		private readonly NamedDsp<IDspDest>.Factory namedDestFactory;

		#region construct/destruct

		/// <summary>
		/// The factories are built from the registry passed in and are reused for every listing.
		/// </summary>
		protected RoutableDspCommandBase(DspIoRegistry registry)
		{
			dspIoRegistry = registry;
			namedSourceFactory = new NamedDsp<IDspSource>.Factory(DspIoRegistry.Sources);
			namedDestFactory = new NamedDsp<IDspDest>.Factory(DspIoRegistry.Dests);
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets the DspIoRegistry singleton
		/// </summary>
		public DspIoRegistry DspIoRegistry { get { return dspIoRegistry; } }

		/// <summary>
		/// Gets the DomainsManager of the registry
		/// </summary>
		public DomainsManager RegisterAddin { get { return DspIoRegistry.DomainsManager; } }

		/// <summary>
		/// Gets the cached NamedDsp factory for DSP sources
		/// </summary>
		public NamedDsp<IDspSource>.Factory NamedSourceFactory { get { return namedSourceFactory; } }

		/// <summary>
		/// Gets the cached NamedDsp factory for DSP destinations
		/// </summary>
		public NamedDsp<IDspDest>.Factory NamedDestFactory { get { return namedDestFactory; } }

		#endregion

		#region methods

		/// <summary>
		/// Lists all DSP sources within the scope of the given address.
		/// </summary>
		public IEnumerable<NamedDsp<IDspSource>> FindSources(Address address)
		{
			// A fully masked address is rejected, so a listing can never span every domain.
			PriroraAssert.Assert(!address.IsFullyMasked, "!address.IsFullyMasked");
			// Only component domains are turned into entries; domains with no registered routable
			// become null and are dropped, and Distinct removes entries that share the same
			// object, leg and name.
			return RegisterAddin.GetNestedDomains(address, RoutingAssignerArgs.IoStyle.Input, Signals.None)
				.Where(d => d.Address.IsComponent)
				.Select(NamedSourceFactory.Create)
				.WhereNotNull()
				.Distinct();
		}

		/// <summary>
		/// Lists all DSP destinations within the scope of the given address.
		/// </summary>
		public IEnumerable<NamedDsp<IDspDest>> FindDests(Address address)
		{
			// Same rules as FindSources, applied to output domains and the destination registry.
			PriroraAssert.Assert(!address.IsFullyMasked, "!address.IsFullyMasked");
			return RegisterAddin.GetNestedDomains(address, RoutingAssignerArgs.IoStyle.Output, Signals.None)
				.Where(d => d.Address.IsComponent)
				.Select(NamedDestFactory.Create)
				.WhereNotNull()
				.Distinct();
		}

		#endregion
	}
}
