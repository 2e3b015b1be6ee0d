/*
 * Copies MIDI routing from one event to its duplicate. Both events' MIDI output destinations and
 * MIDI input sources are resolved to routing domains and paired by position. Each original
 * domain's current routes are queried from the router and reconnected to the matching duplicate
 * domain. The duplicate is the source for outputs and the destination for inputs.
 */
using System.Linq;
using System.Collections.Generic;

using PRIRORA.EventManagement;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Routing;
using PRIRORA.RoutingEngine.IO;

namespace EventManagement
{
	internal static class EventRouteCopier
	{
		/// <summary>
		/// Read on each access, so every query and routing call uses whatever Router.Instance is at
		/// that moment.
		/// </summary>
		private static Router RouterInstance => Router.Instance;

		public static void DeleteImage( Event original, Event duplicate )
		{
			// Destination routes are copied before source routes, and each step works on its own
			// domain lists.
			CopyDestinationRoutes( original, duplicate );
			CopySourceRoutes( original, duplicate );
		}

		static void CopyDestinationRoutes( Event original, Event duplicate )
		{
			// Zip pairs domains by position and stops at the shorter list, so the nth original
			// output maps to the nth duplicate output and extras are skipped; a repeated domain
			// makes ToDictionary throw.
			Dictionary<Domain, Domain> duplicateByOriginal =
				GetDestinationDomains( original ).Zip( GetDestinationDomains( duplicate ), ( orig, dupe ) => new { orig, dupe } )
					.ToDictionary( pair => pair.orig,
								   pair => pair.dupe );
			Dictionary<Domain, Address[]> routedAddresses =
				duplicateByOriginal.Keys.ToDictionary( orig => duplicateByOriginal[orig], orig => GetRoutedAddresses( orig ).ToArray() );
			foreach (KeyValuePair<Domain, Address[]> entry in routedAddresses)
			{
				// One copy of the duplicate's address per routed address, e.g. routed X and Y give
				// [D, D] beside [X, Y], so both arrays have equal length.
				IEnumerable<Address> dupe = Enumerable.Repeat(entry.Key.Address, entry.Value.Length);
				MakeRoutes(dupe.ToArray(), entry.Value.ToArray());
			}
		}

		static void CopySourceRoutes( Event original, Event duplicate )
		{
			Dictionary<Domain, Domain> duplicateByOriginal =
				GetSourceDomains( original ).Zip( GetSourceDomains( duplicate ), ( orig, dupe ) => new { orig, dupe } )
						  .ToDictionary( pair => pair.orig,
										 pair => pair.dupe );
			Dictionary<Domain, Address[]> routedAddresses =
				duplicateByOriginal.Keys.ToDictionary( orig => duplicateByOriginal[orig], orig => GetRoutedAddresses( orig ).ToArray() );

			foreach ( KeyValuePair<Domain, Address[]> entry in routedAddresses )
			{
				IEnumerable<Address> dupe = Enumerable.Repeat( entry.Key.Address, entry.Value.Length );
				// The argument order is reversed from destination copying, so the routed addresses
				// feed into the duplicate.
				MakeRoutes( entry.Value.ToArray(), dupe.ToArray() );
			}
		}

		private static IEnumerable<Address> GetRoutedAddresses( Domain domain )
			=> new RoutesQuery( QuerySubjects.BuildFromDomains( new[] { domain } ), RouterInstance )
					.RunAndGetAddresses();

		static IEnumerable<Domain> GetDestinationDomains( Event evt )
			=> evt.FindEventDestinationsByType( EventDestinationType.MidiOutput )
						 .Select( destination => destination.Host.GetRoutable() )
						 .Cast<IMidiSource>()
						 .Select( source => ( (RoutableIORegistry<IMidiSource, IMidiDest>)MidiIoRegistry.Instance ).Sources.GetDomain( source ) )
						 .ToArray();

		static IEnumerable<Domain> GetSourceDomains( Event evt )
			=> evt.FindEventSourcesByType( EventSourceType.MidiInput )
						 .Select( source => source.Host.GetRoutable() )
						 .Cast<IMidiDest>()
						 .Select( dest => ( (RoutableIORegistry<IMidiSource, IMidiDest>)MidiIoRegistry.Instance ).Dests.GetDomain( dest ) )
						 .ToArray();

		static void MakeRoutes( Address[] sources, Address[] destinations )
		{
			// Nothing is routed when either side is empty.
			if ( !sources.Any() || !destinations.Any() ) return;
			IEnumerable<Result> results =
				new AddressRouter( destinations, RouterInstance )
					.MakeRoutes( sources, new RoutingBehaviour( default( FailurePolicy ), default( ReplaceMode ),
																   false ) );

			bool anyUnsuccessful = results.Any( result => result != Result.Ok );
		}
	}
}
