/*
 * Copies MIDI routing from one event onto another: the MIDI domains of both events are paired by
 * position, each routed address of a domain in destinationsEvent is found through a routes query,
 * and the same route is made to or from the paired domain in sourcesEvent. Sources are handled
 * first, then destinations, and both passes query and route through the shared Router.Instance.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.MidiIO;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Routing;
using PRIRORA.RoutingEngine.IO;
using Event = PRIRORA.EventManagement.Event;

namespace EventManagement
{
	internal static class EventRouter
	{
		/// <summary>
		/// Read again on each access rather than cached, so every query and routing call uses
		/// whatever Router.Instance returns at that moment.
		/// </summary>
		private static Router CurrentRouter { get { return Router.Instance; } }

		public static void RouteEvents(Event destinationsEvent, Event sourcesEvent)
		{
			RouteMidiSources(destinationsEvent, sourcesEvent);
			RouteMidiDestinations(destinationsEvent, sourcesEvent);
		}

		private static void RouteMidiSources(Event destinationsEvent, Event sourcesEvent)
		{
			// Zip pairs domains by position and drops the extras of the longer list, so with 3
			// channels in destinationsEvent and 2 in sourcesEvent only the first 2 pairs are
			// copied; ToDictionary throws if a domain repeats.
			var sourcesByDomain = GetMidiSourceDomains(destinationsEvent).Zip(GetMidiSourceDomains(sourcesEvent), (orig, dupe) => new { orig, dupe }).ToDictionary(x => x.orig, x => x.dupe);
			// Rekeys each pair by the sourcesEvent domain, holding the addresses routed to its
			// partner; every query finishes before any new route is made.
			foreach (var pair in sourcesByDomain.Keys.ToDictionary(x => sourcesByDomain[x], x => GetRoutedAddresses(x).ToArray()))
				RouteAddresses(Enumerable.Repeat(pair.Key.Address, pair.Value.Length).ToArray(), pair.Value.ToArray());
		}

		private static void RouteMidiDestinations(Event destinationsEvent, Event sourcesEvent)
		{
			var destsByDomain = GetMidiDestDomains(destinationsEvent).Zip(GetMidiDestDomains(sourcesEvent), (orig, dupe) => new { orig, dupe }).ToDictionary(x => x.orig, x => x.dupe);
			// Mirrors RouteMidiSources, with the paired domain's address on the source side
			// instead.
			foreach (var pair in destsByDomain.Keys.ToDictionary(x => destsByDomain[x], x => GetRoutedAddresses(x).ToArray()))
				RouteAddresses(pair.Value.ToArray(), Enumerable.Repeat(pair.Key.Address, pair.Value.Length).ToArray());
		}

		private static IEnumerable<Address> GetRoutedAddresses(Domain domain)
		{
			return new RoutesQuery(QuerySubjects.BuildFromDomains(new[] { domain }), CurrentRouter).RunAndGetAddresses();
		}

		private static IEnumerable<Domain> GetMidiSourceDomains(Event sourceEvent)
		{
			// Domains come from the event's MIDI-channel destinations, whose hosts' routables are
			// cast to IMidiSource; a host that is not one makes the cast throw.
			return sourceEvent.FindEventDestinationsByType(EventDestinationType.MidiChannel)
							  .Select(x => x.Host.GetRoutable())
							  .Cast<IMidiSource>()
							  .Select(x => ((RoutableIORegistry<IMidiSource, IMidiDest>)MidiIoRegistry.Instance).Sources.GetDomain(x))
							  .ToArray();
		}

		private static IEnumerable<Domain> GetMidiDestDomains(Event sourceEvent)
		{
			return sourceEvent.FindEventSourcesByType(EventSourceType.MidiChannel)
							  .Select(x => x.Host.GetRoutable())
							  .Cast<IMidiDest>()
							  .Select(x => ((RoutableIORegistry<IMidiSource, IMidiDest>)MidiIoRegistry.Instance).Dests.GetDomain(x))
							  .ToArray();
		}

		private static void RouteAddresses(Address[] destinations, Address[] sources)
		{
			// An empty side means there is nothing to route, so AddressRouter is never built.
			if (!destinations.Any() || !sources.Any())
				return;

			new AddressRouter(sources, CurrentRouter)
				.MakeRoutes(destinations, new RoutingBehaviour(FailurePolicy.SourceDestAtomic, ReplaceMode.DestsOnly, false))
				.Any(x => x != Result.SourceDestAlreadyConnected);
		}
	}
}
