/*
 * Implements the terminal command UNMAKE, which picks routes from the route database and has the
 * routing server unmake them. Unless -a is given, the candidates are narrowed in turn by client
 * (defaulting to the local host), source domain, destination domain and ID list. A filter that
 * cannot resolve its argument prints why and returns null, which ends the command quietly. An
 * empty selection is reported; otherwise the user must confirm, optionally after a preview. The
 * unmake then runs on a background task, so the command returns at once and per-route outcomes are
 * printed later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.RoutingEngine.AutoAdjustment;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.IONet;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.Diagnostics;

namespace RoutingEngine
{
    sealed class UnmakeCommand
    {
        /// <summary>
        /// Does the actual unmaking and returns a Result for each route.
        /// </summary>
        readonly RoutingServer _routingServer;

        public UnmakeCommand(RoutingServer routingServer)
        {
            _routingServer = routingServer;
        }

        /// <summary>
        /// Builds a new command description on every access: ID is positional, s, d and c take
        /// values, and a is a bare switch.
        /// </summary>
        public Cmd SplitFunction =>
            new Cmd("UNMAKE", "Unmake routes.",
                Execute,
                new OptionalArgument("ID", "The IDs of the routes to unmake (separated by commas)"),
                new SwitchValueArgument('s', "source",
                    "Domain of sources or specific source ('host[.subhost.slot.name.component]')"),
                new SwitchValueArgument('d', "destination",
                    "Domain of destinations or specific destination ('host[.subhost.slot.name.component]')"),
                new SwitchValueArgument('c', "client",
                    "Client of the route(s) (LOCALHOST if not specified) (Host ID OR Host name)"),
                new SwitchArgument('a', "all", "Unmake all routes; ignores all other flags"));

        void Execute(UserArgumentValues arguments)
        {
            try
            {
                // With -a this full set is used unfiltered.
                IEnumerable<Route> candidates = RouteDatabase.Instance.All;
                if (!arguments.ArgumentIsPresent("all"))
                {
                    candidates = FilterRoutes(candidates, arguments);
                    // Null means a filter has already printed its reason, so nothing more is
                    // reported here.
                    if (candidates == null)
                        return;
                }

                // Materialising once means the count, the preview and the unmake all use this same
                // fixed array instead of enumerating the source again.
                var routes = candidates.ToArray();
                if (routes.Length == 0)
                {
                    Console.WriteLine(" No routes found.");
                    return;
                }

                if (!ConfirmUnmake(routes))
                    return;

                // Runs on a pool thread, so it needs its own try/catch; exceptions here would not
                // reach the outer catch.
                void Send()
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("Unmake Routes from Terminal");
                        UnmakeRoutes(routes);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(" Unmake Routes from Terminal: {0}", ex);
                    }
                    finally
                    {
                        // In finally so the debug name is cleared even when unmaking throws.
                        ThreadManager.ClearDebugName();
                    }
                }

                // Not awaited: Execute returns immediately and UnmakeRoutes prints the results
                // when done.
                Task.Run((Action) Send);
            }
            catch (Exception ex)
            {
                Console.WriteLine(" Encountered an error unmaking route(s): {0}.", ex.Message);
            }
        }

        IEnumerable<Route> FilterRoutes(IEnumerable<Route> routes, UserArgumentValues arguments)
        {
            // Without this check a bare UNMAKE would pass every filter and select all of the local
            // client's routes.
            if (arguments.SuppliedCount == 0)
            {
                Console.WriteLine(
                    " Supply some switched argument values (e.g. source, client) or specify -a for all.");
                return null;
            }

            // The client filter always applies because it has a default; the others apply only
            // when their argument is present, and any null stops the chain.
            routes = FilterByClient(routes, arguments);

            if (routes == null)
                return null;

            routes = FilterBySource(routes, arguments);

            if (routes == null)
                return null;

            routes = FilterByDestination(routes, arguments);

            if (routes == null)
                return null;

            routes = FilterById(routes, arguments);

            if (routes == null)
                return null;

            return routes;
        }

        static IEnumerable<Route> FilterById(IEnumerable<Route> routes, UserArgumentValues arguments)
        {
            // If no ID was given, the routes pass through unchanged.
            if (!arguments.GetValueForArgument("ID", out var idValues))
                return routes;

            var selected = new List<Route>();
            var available = routes.ToArray();
            // For example, "3, 7" splits into "3", "" and "7"; the empty piece fails TryParse and
            // is skipped, as are non-numeric IDs and IDs that match no route.
            foreach (var idText in idValues.Split(' ', ','))
            {
                var parsed = uint.TryParse(idText, out var uid);
                if (parsed)
                {
                    // Takes the first route with that RuntimeUid; a repeated ID adds the same
                    // route again.
                    var route = available.FirstOrDefault(x => x.RuntimeUid == uid);
                    if (route != null)
                        selected.Add(route);
                }
            }

            return selected;
        }

        IEnumerable<Route> FilterByClient(IEnumerable<Route> routes, UserArgumentValues arguments)
        {
            HostID target;
            if (arguments.GetValueForArgument("client", out var client))
            {
                // An unset HostID after resolution means the name or ID given was not found.
                target = NetManager.Instance.Domains.Resolve(new DomainName(client)).HostID;
                if (!target.IsSet)
                {
                    Console.WriteLine(" Failed to resolve client '{0}'.", client);
                    return null;
                }
            }
            else
            {
                // Without -c, only routes whose client is this host are kept.
                target = NetManager.Instance.LocalId;
            }

            return routes.OfClient(target);
        }

        IEnumerable<Route> FilterBySource(IEnumerable<Route> routes, UserArgumentValues arguments)
        {
            if (!arguments.GetValueForArgument("source", out var source))
                return routes;

            var sourceDomain = NetManager.Instance.Domains.Resolve(new DomainName(source));
            // A fully masked domain is treated as a failure to resolve.
            if (sourceDomain.IsFullyMasked)
            {
                Console.WriteLine(" Failed to resolve source domain '{0}'", source);
                return null;
            }

            // Matches routes on their source side; the destination filter below uses the same call
            // with the Destination style.
            return routes.WithinDomain(sourceDomain, RoutingAssignerArgs.IoStyle.Source);
        }

        IEnumerable<Route> FilterByDestination(IEnumerable<Route> routes, UserArgumentValues arguments)
        {
            if (!arguments.GetValueForArgument("destination", out var destination))
                return routes;

            var destinationDomain = NetManager.Instance.Domains.Resolve(new DomainName(destination));
            if (destinationDomain.IsFullyMasked)
            {
                Console.WriteLine(" Failed to resolve destination domain '{0}'", destination);
                return null;
            }

            return routes.WithinDomain(destinationDomain, RoutingAssignerArgs.IoStyle.Destination);
        }

        bool ConfirmUnmake(Route[] routes)
        {
            // Keeps prompting until the answer is exactly "y" or "n".
            while (true)
            {
                Console.WriteLine(" Unmake {0} routes? Enter 'y' for yes, 'n' for no or 'p' to preview routes...",
                    routes.Length);
                var answer = Console.ReadLine();
                switch (answer)
                {
                    case "y":
                        return true;
                    case "n":
                        Console.WriteLine(" Aborting 'unmake'.");
                        return false;
                    case "p":
                        // The preview prints each route's diagnostic lines, then asks again.
                        var lines = routes.BuildDiagnosticStrings();
                        foreach (var line in lines)
                            Console.WriteLine(line);

                        Console.WriteLine();
                        continue;
                    default:
                        Console.WriteLine(" Invalid input...");
                        Console.WriteLine();
                        // This break leaves only the switch, so the loop prompts again just as
                        // continue does.
                        break;
                }
            }
        }
        
        void UnmakeRoutes(IEnumerable<Route> routes)
        {
            var results = _routingServer.UnmakeRoutes(routes);
            ReportFailures(results);
            // Only Ok results are counted; the others were printed just above by ReportFailures.
            Console.WriteLine(" Unmade {0} route(s).", results.Count(x => x.Value == Result.Ok));
        }

        static void ReportFailures(Dictionary<Route, Result> results)
        {
            foreach (var failure in results.Where(x => x.Value != Result.Ok))
            {
                Console.WriteLine(" Failed to unmake {0}: {1}.", failure.Key, failure.Value);
            }
        }
    }
}
