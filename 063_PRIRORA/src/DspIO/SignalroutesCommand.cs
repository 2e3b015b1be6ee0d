/*
 * Implements the "Signalroutes" console command, which resolves a mandatory domain name and prints
 * the DSP signal routes of the sources and destinations found there. The sources or destinations
 * are grouped by their routable object, and each group is sent to the DspSignalRouter, which
 * returns its routes per leg. Each route becomes text: " leg -> dest" lines for sources and " leg
 * <- source" lines for destinations. Groups that yield no text are left out, and if none remain a
 * single message is printed instead. The -s and -d switches select the side; by default both are
 * shown.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DspIO
{
    internal class SignalroutesCommand : DomainDspCommandBase
	{
		/// <summary>
		/// Set once in the constructor and only queried afterwards.
		/// </summary>
		private readonly DspSignalRouter signalRouter;

		internal SignalroutesCommand(DspIoRegistry registry, DspSignalRouter router) :
			base(registry) { signalRouter = router; }


		public CmdBase UpdateReference =>
			new Cmd("Signalroutes", "Queries DSP signal routes.",
				ShowSignalRoutes,
				
				new MandatoryArgument(domainName, "I/O Net domain within which to display associated DSP signal routes."),
				new SwitchArgument('s', sources, "Show routes from DSP source(s)"),
				new SwitchArgument('d', dests, "Show routes to DSP destination(s)"));



		private void ShowSignalRoutes(UserArgumentValues args)
		{
			string domainName;
			// Without a domain name the command returns and prints nothing.
			if(!args.GetValueForArgument(DomainDspCommandBase.domainName, out domainName))
				return;

			var address = DeployFunction.Resolve(new DomainName(domainName), IoStyle.None);
			if(address.IsFullyMasked)
			{
				Console.WriteLine($@"Error: could not resolve domain name ""{domainName}"".");
				return;
			}

			var showSources = args.ArgumentIsPresent(sources);
			var showDests = args.ArgumentIsPresent(dests);

			if(showSources || !showDests)
			{
				ShowSourceRoutes(address);
				// A blank line separates the sources section from the destinations section.
				Console.WriteLine();
			}

			if(showDests || !showSources)
			{
				ShowDestinationRoutes(address);
				Console.WriteLine();
			}
		}

	
		private void ShowSourceRoutes(Address address)
		{
			PriroraAssert.Assert(!address.IsFullyMasked);

			var sources = FindSources(address).ToArray();
			if(sources.Length == 0){Console.WriteLine("No sources."); return;}

			// Grouping by Routable gathers the legs of one routable so the router is queried once
			// per routable. The where clause drops routables whose formatted routes are empty.
			var routeQuery =
				from source in sources group source by source.DspObject.Routable into sourceGroup
					let sourceRoutes = GetSourceRoutes(sourceGroup) where sourceRoutes.routes.Length != 0
					select sourceRoutes;


			var routesBySource = routeQuery.ToArray();
			if(routesBySource.Length == 0) { Console.WriteLine("No routes from any source."); return; }

			foreach(var sourceRoutes in routesBySource)
			{
				// The heading name comes from the source's registered address, looked up back to a
				// domain name.
				var sourceName = $"{DeployFunction.Lookup(DspIoRegistry.Sources.GetAddress(sourceRoutes.source))}";
				Console.WriteLine($"From {sourceName}:");
				// Write rather than WriteLine, because each source route string already ends in
				// newlines added by AppendLine.
				foreach(var route in sourceRoutes.routes) Console.Write(route);
			}
		}



		private void ShowDestinationRoutes(Address address)
		{
			PriroraAssert.Assert(!address.IsFullyMasked);

			var dests = FindDests(address).ToArray();
			if(dests.Length == 0){Console.WriteLine("No destinations."); return;}

			var routeQuery =
				from dest in dests group dest by dest.DspObject.Routable into destGroup
				let destRoutes = GetDestinationRoutes(destGroup) where destRoutes.routes.Length != 0
				select destRoutes;


			var routesByDest = routeQuery.ToArray();
			if(routesByDest.Length == 0){Console.WriteLine("No routes to any destination.");return;}

			foreach(var destRoutes in routesByDest)
			{
				var destName = $"{DeployFunction.Lookup(DspIoRegistry.Dests.GetAddress(destRoutes.dest))}";
				Console.WriteLine($"To {destName}:");
				// Destination route strings carry no newline, so WriteLine is used here.
				foreach(var route in destRoutes.routes) Console.WriteLine(route);
			}
		}



		private IEnumerable<string> FormatDestinationRoutes(IGrouping<IDspDest,DomainNamedDsp<IDspDest>> destGroup)
		{
			PriroraAssert.Assert(destGroup != null);

			// A null result means the router has no routes for this destination, and the group
			// then yields no lines.
			var sourceLegs = signalRouter.GetRoutesToDest(destGroup.Key);
			if(sourceLegs == null)
				return Enumerable.Empty<string>();

			// The map is indexed with each grouped item's Leg. If a leg is absent from the map, or
			// NamedSourceFactory.Create returns null for it, the result is null. Example: leg 1
			// mapped to source X gives " 1 <- X".
			Func<int, string> toPath = delegate(int inputSlot)
			{
				if(!sourceLegs.ContainsKey(inputSlot)) return null;
				var source = NamedSourceFactory.Create(sourceLegs[inputSlot]);
				return source != null ? $" {inputSlot} <- {source}" : null;
			};

			// ToArray runs toPath right away; WhereNotNull discards the legs without a route.
			return destGroup.Select(x => x.DspObject.Leg).Select(toPath).WhereNotNull().ToArray();
		}



		private IEnumerable<string> FormatSourceRoutes(IGrouping<IDspSource,DomainNamedDsp<IDspSource>> sourceGroup)
		{
			PriroraAssert.Assert(sourceGroup != null);

			var destLegs = signalRouter.GetRoutesFromSource(sourceGroup.Key);
			if(destLegs == null)
				return Enumerable.Empty<string>();

			// For each leg, the router gives a collection of destinations. Those that
			// NamedDestFactory.Create cannot name are dropped, the rest are aligned by
			// DomainNamedDspFormatter, and each one becomes a line of the form " leg -> name
			// (dest)".
			Func<int, string> toPath = delegate(int outputSlot)
			{
				if(!destLegs.ContainsKey(outputSlot)) return null;
				var routedDests = destLegs[outputSlot].Select(NamedDestFactory.Create)
					.WhereNotNull().ToArray();
				// A leg whose destinations all fail to resolve counts as having no route.
				if(routedDests.Length == 0) return null;

				var sb = new StringBuilder();
				foreach(var routestring in DomainNamedDspFormatter.Format(routedDests))
					sb.AppendLine($" {outputSlot} -> {routestring}");
				return sb.ToString();
			};

			return sourceGroup.Select(x => x.DspObject.Leg).Select(toPath).WhereNotNull().ToArray();
		}


		/// <summary>
		/// Pairs the group key with its route strings, and the query filters on the length of that
		/// string array.
		/// </summary>
		private SignalroutesSourceListing<IDspSource, string[]> GetSourceRoutes(
			IGrouping<IDspSource, DomainNamedDsp<IDspSource>> sourceGroup)
		{
			return new SignalroutesSourceListing<IDspSource, string[]>(sourceGroup.Key, FormatSourceRoutes(sourceGroup).ToArray());
		}


		private SignalroutesDestListing<IDspDest, string[]> GetDestinationRoutes(
			IGrouping<IDspDest, DomainNamedDsp<IDspDest>> destGroup)
		{
			return new SignalroutesDestListing<IDspDest, string[]>(destGroup.Key, FormatDestinationRoutes(destGroup).ToArray());
		}
	}
}
