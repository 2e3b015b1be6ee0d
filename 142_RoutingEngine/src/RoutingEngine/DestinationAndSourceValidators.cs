/*
 * Two address validators adapt a shared base by supplying the result codes to report for an
 * unknown address or a missing permission, plus a per-domain capacity check; destinations are
 * checked against summing capacity, while sources pass that check.
 */
using System.Linq.Expressions;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Validation;

namespace RoutingEngine
{
	#region REGION: Event Args

	class DestinationValidator : AddressValidator
	{
		public DestinationValidator (Router captionSet, HostID urlInitialized)
		:	base (captionSet, urlInitialized) {}

		protected 
		override Result UnknownAddressResult
		{
			get { return Result.UnknownDestination; }
		}
		protected 
		override Result NoPermissionResult { 
			get { return Result.InsufficientDestinationPermission; }
		}

		protected
		override Result CheckDomainCapacity (Domain domain, ClientValidator validator)
		{
			// An array length is never negative, so the unchecked cast keeps its value; the route
			// count goes with the client's permission to the summing check.
			return SummingDestinationCheck.CheckSummingCapacity (Router, domain, 
			                                                  validator.Permission, 
															  unchecked ((uint)validator.RoutesInvolvingTarget.Length));
		}
	}

	class SourceValidator : AddressValidator
	{
		public SourceValidator (Router captionSet, HostID urlInitialized)
		:	base (captionSet, urlInitialized) {}

		protected 
		override Result UnknownAddressResult
		{
			get { return Result.UnknownSource; }
		}
		protected 
		override Result NoPermissionResult { 
			get { return Result.InsufficientSourcePermission; }
		}

		protected
		override Result CheckDomainCapacity (Domain domain, ClientValidator validator)
		{
			// Sources have no capacity limit here, so every domain passes.
			return Result.Ok;
		}
	}
	#endregion
}
