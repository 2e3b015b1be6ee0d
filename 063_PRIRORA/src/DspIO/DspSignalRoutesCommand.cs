/*
 * Implements the SIGNALROUTES console command. It resolves a domain name to an address and
 * collects the DSP sources, the destinations, or both, found in that domain. It then asks the
 * signal router for their routes and prints them. Named entries are grouped by their routable
 * object. Each group's leg numbers are turned into text by a small formatter object whose Format
 * method is passed to Select, so legs with no route become null and are dropped. Groups left with
 * no lines are filtered out, and a message is printed instead when nothing is found at either
 * stage.
 */
namespace DspIO
{
    using PRIRORA.CmdInterp;
    using PRIRORA.DspIO;
    using PRIRORA.DspIO.Diagnostics;
    using PRIRORA.IONet;
    using PRIRORA.RoutingEngine;
    using PRIRORA.RoutingEngine.IO;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PriroraAssert = PRIRORA.UtilsLib.PriroraAssert;

    internal class DspSignalRoutesCommand : RoutableDspCommandBase
    {
        /// <summary>
        /// Queried once per source or destination group for that object's route table; a null table
        /// is treated as having no routes.
        /// </summary>
        private readonly DspSignalRouter signalRouter;

        internal DspSignalRoutesCommand(DspIoRegistry context, DspSignalRouter outputEngine)
            : base(context)
        {
            this.signalRouter = outputEngine;
        }

        /// <summary>
        /// Builds a new command description on every get: one mandatory domain argument plus the -s
        /// and -d switches, with ShowSignalRoutes as the handler.
        /// </summary>
        public CmdBase ExitTemplate
        {
            get
            {
                return new Cmd(
                    "SIGNALROUTES",
                    "Queries DSP signal routes.",
                    this.ShowSignalRoutes,
                    new MandatoryArgument(valuesDisposed, "I/O Net domain within which to display associated DSP signal routes."),
                    new SwitchArgument('s', currentPath, "Show routes from DSP source(s)"), new SwitchArgument('d', currentWindow, "Show routes to DSP destination(s)"));
            }
        }

        private void ShowSignalRoutes(UserArgumentValues context)
        {
            string domainSpec;

            // Returns without printing anything when the domain argument can't be read.
            if (!context.GetValueForArgument(valuesDisposed, out domainSpec))
            {
                return;
            }

            Address domain = this.RegisterAddin.Resolve(new DomainName(domainSpec));

            // A fully masked address is how a failed resolve shows up here, so the command ends
            // before any listing.
            if (domain.IsFullyMasked)
            {
                Console.WriteLine(@"Error: could not resolve domain name """ + domainSpec + @""".");
                return;
            }

            bool showSources = context.ArgumentIsPresent(currentPath);
            bool showDestinations = context.ArgumentIsPresent(currentWindow);

            // Each listing runs unless only the other switch was given: no switch prints sources
            // then destinations, -s alone prints only sources, -d alone only destinations, and -s
            // -d prints both.
            if (showSources || !showDestinations)
            {
                this.ShowSourceRoutes(domain);
                Console.WriteLine();
            }

            if (showDestinations || !showSources)
            {
                this.ShowDestinationRoutes(domain);
                Console.WriteLine();
            }
        }

        private void ShowSourceRoutes(Address domain)
        {
            // Callers must pass a resolved domain; ShowSignalRoutes checks this before calling.
            PriroraAssert.Assert(!domain.IsFullyMasked);
            var sources = this.FindSources(domain).ToArray();

            if (sources.Length == 0)
            {
                Console.WriteLine("No sources.");
                return;
            }

            // Groups named sources by their routable object so each object is listed once, builds
            // its route lines, and drops objects whose legs all yielded no line.
            var sourceActions = (from s in sources
                                group s by s.DspObject.Routable into sourceGroup
                                 select this.CreateSourceRoutes(sourceGroup)).Where(
                    sg => sg.routes.Length > 0).ToArray();

            if (sourceActions.Length == 0)
            {
                Console.WriteLine("No routes from any source.");
                return;
            }

            foreach (var g in sourceActions)
            {
                string sourceName = this.RegisterAddin.Lookup(DspIoRegistry.Sources.GetAddress(g.source)).ToString();
                Console.WriteLine("From " + sourceName + ":");

                // Write rather than WriteLine, because each source route string already ends in a
                // line break and may hold several lines, one per destination.
                foreach (string route in g.routes)
                {
                    Console.Write(route);
                }
            }
        }

        private void ShowDestinationRoutes(Address domain)
        {
            PriroraAssert.Assert(!domain.IsFullyMasked);
            var destinations = this.FindDests(domain).ToArray();

            if (destinations.Length == 0)
            {
                Console.WriteLine("No destinations.");
                return;
            }

            // Same grouping as for sources, keyed by the destination object; each destination leg
            // maps to at most one source leg, so each string is a single route.
            var destActions = (from d in destinations
                                group d by d.DspObject.Routable into sourceGroup
                               select this.CreateDestinationRoutes(sourceGroup)).Where(
                    sg => sg.routes.Length > 0).ToArray();

            if (destActions.Length == 0)
            {
                Console.WriteLine("No routes to any destination.");
                return;
            }

            foreach (var g in destActions)
            {
                string routableName = this.RegisterAddin.Lookup(DspIoRegistry.Dests.GetAddress(g.dest)).ToString();
                Console.WriteLine("To " + routableName + ":");

                foreach (string route in g.routes)
                {
                    Console.WriteLine(route);
                }
            }
        }

        private IEnumerable<string> GetDestinationRoutes(IGrouping<IDspDest, NamedDsp<IDspDest>> destinationGroup)
        {
            var formatter = new DestinationRouteFormatter();

            formatter.owner = this;
            PriroraAssert.Assert(destinationGroup != null);
            // The router returns a map from destination leg number to the source leg feeding it; a
            // null map yields no lines for this group.
            formatter.sourceLegs = this.signalRouter.GetRoutesToDest(destinationGroup.Key);
            if (formatter.sourceLegs == null)
            {
                return Enumerable.Empty<string>();
            }

            // Format reads both sourceLegs and owner, so they are set before it is used; legs
            // missing from the map return null and WhereNotNull removes them.
            Func<int, string> routeConstruct = formatter.Format;
            return (from leg in destinationGroup select leg.DspObject.Leg).Select(routeConstruct).WhereNotNull().ToArray();
        }

        private IEnumerable<string> GetSourceRoutes(IGrouping<IDspSource, NamedDsp<IDspSource>> sourceGroup)
        {
            var formatter = new SourceRouteFormatter();

            formatter.owner = this;
            PriroraAssert.Assert(sourceGroup != null);
            // Here each source leg number maps to a set of destination legs, since one source leg
            // can feed several destinations.
            formatter.destinationLegs = this.signalRouter.GetRoutesFromSource(sourceGroup.Key);
            if (formatter.destinationLegs == null)
            {
                return Enumerable.Empty<string>();
            }

            Func<int, string> routeConstruct = formatter.Format;
            return (from leg in sourceGroup select leg.DspObject.Leg).Select(routeConstruct).WhereNotNull().ToArray();
        }

        private SourceRouteListing<IDspSource, string[]> CreateSourceRoutes(IGrouping<IDspSource, NamedDsp<IDspSource>> sourceGroup)
        {
            return new SourceRouteListing<IDspSource, string[]>(sourceGroup.Key, this.GetSourceRoutes(sourceGroup).ToArray());
        }

        private DestRouteListing<IDspDest, string[]> CreateDestinationRoutes(IGrouping<IDspDest, NamedDsp<IDspDest>> destinationGroup)
        {
            return new DestRouteListing<IDspDest, string[]>(destinationGroup.Key, this.GetDestinationRoutes(destinationGroup).ToArray());
        }

        /// <summary>
        /// Turns a destination leg number into " leg &lt;- source" text; for example, leg 3 fed by
        /// a source the factory renders as X gives " 3 &lt;- X".
        /// </summary>
        private class DestinationRouteFormatter
        {
            public Dictionary<int, RoutableLeg<IDspSource>> sourceLegs;

            public DspSignalRoutesCommand owner;

            public string Format(int responseId)
            {
                if (!this.sourceLegs.ContainsKey(responseId))
                {
                    return null;
                }

                // A null result from the factory also yields no line for this leg.
                var routeInfo = this.owner.NamedSourceFactory.Create(this.sourceLegs[responseId]);
                if (routeInfo != null)
                {
                    return $" {responseId} <- {routeInfo}";
                }

                return null;
            }
        }

        /// <summary>
        /// Turns one source leg number into a block with one line per destination it feeds, each
        /// aligned by NamedDspFormatter.
        /// </summary>
        private class SourceRouteFormatter
        {
            public Dictionary<int, CloneableHashSet<RoutableLeg<IDspDest>>> destinationLegs;

            public DspSignalRoutesCommand owner;

            public string Format(int config)
            {
                if (!this.destinationLegs.ContainsKey(config))
                {
                    return null;
                }

                // Destinations the factory can't name are dropped; if none remain, the leg yields
                // no text at all.
                var routes = this.destinationLegs[config].Select(this.owner.NamedDestFactory.Create).WhereNotNull().ToArray();

                if (routes.Length == 0)
                {
                    return null;
                }

                var builder = new System.Text.StringBuilder();
                // Example: leg 2 feeding destinations named mic and phones gives " 2 -> mic
                // (…)" and " 2 -> phones (…)", with the shorter name padded to the longer one.
                var tupleConstruct = NamedDspFormatter.SplitFunction(routes);
                foreach (var tuple in tupleConstruct)
                {
                    builder.AppendLine($" {config} -> {tuple}");
                }

                return builder.ToString();
            }
        }
    }
}
