#region Using Directives

using System;
using System.Collections.Generic;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

#endregion Using Directives

namespace RoutingEngine.ClientServices
{
	//
	// Updates the status properties of routing query results
	// according to the route and the subject domain.
	//
	internal static class QueryResultStatusUpdater
	{
		/// <summary>
		/// Picks the address a result reports for the traffic direction. Source subjects
		/// report the route destination and destination subjects report the source. Subjects
		/// of no I/O style always report the fully masked address. Any other style throws.
		/// </summary>
		public static Address GetFarEndAddress(
			this Route             route,
			QuerySubjects          subjects)
		{
			PriroraAssert.Assert(route != null , "route is null");
			PriroraAssert.Assert(subjects != null , "subjects is null");

			switch (subjects.IOStyle)
			{
				case IoStyle.None:

					return Address.FullyMasked;

				case IoStyle.Source:

					return route.Destination.Address;

				case IoStyle.Destination:

					return route.Source.Address;

				default:

					throw new ArgumentOutOfRangeException();
			}
		}

		public static bool IsWithin(
			this Route             route,
			Domain                 domain)
		{
			PriroraAssert.Assert(route  != null , "route is null");
			PriroraAssert.Assert(domain != null , "domain is null");

			// An alias, when set, takes the place of the domain address, so nesting is tested
			// against the alias.
			Address queryAddress = domain.Aliasing != Domain.NoAlias ?
				domain.Aliasing : domain.Address;

			Address routeAddress;

			// The switch is on the query address's style, not on the route.
			switch (queryAddress.IOStyle)
			{
				case IoStyle.None:

					// A domain of no I/O style never counts as inside, so callers that need
					// inclusion drop every result.
					return false;   // interpreted as "outside" the domain

				case IoStyle.Source:

					// The route side used here is the opposite of the one GetFarEndAddress
					// reports for the same style. The redirector maps a redirected address back to
					// its original domain. Without a mapping, the raw route address is used.
					var srcDomain = NetManager.Instance.Domains.Redirector
						.GetOriginalDomain(route.Source.Address);

					routeAddress = srcDomain?.Address ?? route.Source.Address;

					break;

				case IoStyle.Destination:

					var dstDomain = NetManager.Instance.Domains.Redirector
						.GetOriginalDomain(route.Destination.Address);

					routeAddress = dstDomain?.Address ?? route.Destination.Address;

                    break;

				default:

					throw new ArgumentOutOfRangeException();
			}

			// True when the query address equals the route address or nests it.
			return queryAddress.EqualsOrNests(routeAddress);
		}

		/// <summary>
		/// True when the route lies within any of the subjects' domains (see the domain overload).
		/// </summary>
		public static bool IsWithin(
			this Route             route,
			QuerySubjects          subjects)
		{
			foreach (var domain in subjects.Domains)
			{
				if (IsWithin(route, domain))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// This is an iterator, so the asserts and the domain test run only when enumeration
		/// starts, not at the call.
		/// </summary>
		public static IEnumerable<RoutingQueryResult> UpdateForRouteMade(
			this Route             route,
			QuerySubjects          subjects,
			IEnumerable<RoutingQueryResult>
			                       inResults)
		{
			PriroraAssert.Assert(route != null , "route is null");
			PriroraAssert.Assert(subjects != null , "subjects is null");
			PriroraAssert.Assert(inResults != null , "results is null");

			// One test decides for the whole stream: either every result passes or none does.
			if (!IsWithin(route, subjects))
			{
				//
				// The subject address is "external" (out of the domain),
				// no results in this streaming pipeline element.
				//
				yield break;
			}

			foreach (var result in inResults)
			{
				RoutingQueryResult updResult = result;

				updResult.AnyIsRouted = true;

				// The reported address depends only on the route and subjects, so every result
				// gets the same value.
				updResult.Address = GetFarEndAddress(route, subjects);

				updResult.SubjectIsRouted   = true;
				updResult.SubjectIsRoutable = true;

				yield return updResult;
			}
		}

		/// <summary>
		/// This is the same as UpdateForRouteMade except that AnyIsRouted is left as it arrives.
		/// </summary>
		internal static IEnumerable<RoutingQueryResult> UpdateForRouteUnmade(
			this Route             route,
			QuerySubjects          subjects,
			IEnumerable<RoutingQueryResult>
			                       inResults)
		{
			PriroraAssert.Assert(route != null , "route is null");
			PriroraAssert.Assert(subjects != null , "subjects is null");
			PriroraAssert.Assert(inResults != null , "results is null");

			if (!IsWithin(route, subjects))
			{
				//
				// The subject address is "external" (out of the domain),
				// no results in this streaming pipeline element.
				//
				yield break;
			}

			foreach (var result in inResults)
			{
				RoutingQueryResult updResult = result;

				updResult.Address = GetFarEndAddress(route, subjects);

				updResult.SubjectIsRouted   = true;
				updResult.SubjectIsRoutable = true;

				yield return updResult;
			}
		}

		internal static IEnumerable<RoutingQueryResult> UpdateForRouteMadeWithinDomain(
			this Route             route,
			IEnumerable<RoutingQueryResult>
			                       inResults,
			Domain                 subjectDomain)
		{
			PriroraAssert.Assert(route != null , "route is null");
			PriroraAssert.Assert(inResults != null , "resultsToUpdate is null");
			PriroraAssert.Assert(subjectDomain != null , "subjectDomain is null");

			// This inclusion test uses the subject domain, not the query subjects.
			if (!IsWithin(route, subjectDomain))
			{
				//
				// The subject address is "external" (out of the domain),
				// no results in this streaming pipeline element.
				//
				yield break;
			}

			foreach (var result in inResults)
			{
				RoutingQueryResult updResult = result;

				updResult.AnyIsRouted = true;

				RoutingQueryResultExtensions.UpdateAllRoutesInAreLocal(updResult);

				updResult.SubjectIsRouted   = true;
				updResult.SubjectIsRoutable = true;

				yield return updResult;
			}
		}

		// Only results for a subject domain outside the route are updated.
		internal static IEnumerable<RoutingQueryResult> UpdateForRouteMadeOutsideDomain(
			this Route             route,
			IEnumerable<RoutingQueryResult>
			                       inResults,
			Domain                 subjectDomain)
		{
			PriroraAssert.Assert(route != null , "route is null");
			PriroraAssert.Assert(inResults != null , "resultsToUpdate is null");
			PriroraAssert.Assert(subjectDomain != null , "subjectDomain is null");

			// This is the inverse of UpdateForRouteMadeWithinDomain: results pass only when the route falls outside
			// the subject domain, and the subject flags are left untouched.
			if (!IsWithin(route, subjectDomain))
			{
				foreach (var result in inResults)
				{
					RoutingQueryResult updResult = result;

					updResult.AnyIsRouted = true;

					RoutingQueryResultExtensions.UpdateAllRoutesInAreLocal(updResult);

					yield return updResult;
				}
			}
		}

		internal static IEnumerable<RoutingQueryResult> UpdateForRouteUnmadeWithinDomain(
			this Route             route,
			IEnumerable<RoutingQueryResult>
			                       inResults,
			Domain                 subjectDomain)
		{
			PriroraAssert.Assert(route   != null , "route != null");
			PriroraAssert.Assert(inResults != null , "resultsToUpdate != null");
			PriroraAssert.Assert(subjectDomain != null , "subjectDomain is null");

			// For routes inside the domain, AnyIsRouted comes from the route database per result
			// address. The subject is marked routable but not routed, and the capacity-full flag
			// is cleared.
			if (IsWithin(route, subjectDomain))
			{
				foreach (var result in inResults)
				{
					RoutingQueryResult updResult = result;

					Address address = updResult.Address;

					// This reads the address before GetFarEndAddress runs on the result, so the
					// database lookup sees the incoming address.
					var routedFlag = RouteDatabase.Instance.AddressIsRouted(address);

					updResult.AnyIsRouted = routedFlag;

					RoutingQueryResultExtensions.UpdateAllRoutesInAreLocal(updResult);

					updResult.SubjectIsRouted   = false;
					updResult.SubjectIsRoutable = true;

					updResult.IsSummingCapacityFull = false;

					yield return updResult;
				}
			}
		}

		internal static IEnumerable<RoutingQueryResult> UpdateForRouteUnmadeOutsideDomain(
			this Route             route,
			QuerySubjects          controlRoutes,
			IEnumerable<RoutingQueryResult>
			                       inResults,
			Domain                 subjectDomain)
		{
			PriroraAssert.Assert(route   != null , "route != null");
			PriroraAssert.Assert(inResults != null , "resultsToUpdate != null");
			PriroraAssert.Assert(subjectDomain != null , "subjectDomain is null");

			// Only routes outside the subject domain pass. Each result is looked up in the route
			// database and then adjusted against controlRoutes.
			if (!IsWithin(route, subjectDomain))
			{
				foreach (var result in inResults)
				{
					RoutingQueryResult updResult = result;

					Address address = updResult.Address;

					var routedFlag = RouteDatabase.Instance.AddressIsRouted(address);

					updResult.AnyIsRouted = routedFlag;

					RoutingQueryResultExtensions.UpdateAllRoutesInAreLocal(updResult);

					RoutingQueryResultExtensions.TryUpdateRoutability(updResult,
						controlRoutes);

					yield return updResult;
				}
			}
		}
	}
}
