using System;
using System.Collections.Generic;
using PRIRORA.RoutingEngine;

namespace PRIRORA.DualDomainRouting
{
	/// <summary>
	/// Encapsulates additional data that is supplied with the <see cref="DualDomainRoutingService.DroppedRoutes">DroppedRoutes</see> event.
	/// </summary>
	public class DroppedRoutesEventArgs : EventArgs
	{
		private readonly HashSet<Route> routes;
		private readonly string displayFriendlyCauseDescription;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public DroppedRoutesEventArgs(HashSet<Route> routes, string displayFriendlyCauseDescription)
		{
			// The set is stored as given, not copied, so later changes by the caller show up here.
			this.routes = routes;
			this.displayFriendlyCauseDescription = displayFriendlyCauseDescription;
		}

		/// <summary>
		/// The routes that were dropped.
		/// </summary>
		public HashSet<Route> Routes
		{
			// Each read returns a new copy, so callers can change the result without touching the
			// stored set; a null set would throw here.
			get { return new HashSet<Route>(routes); }
		}

		/// <summary>
		/// A display friendly description of the reason why the routes were dropped.
		/// </summary>
		public string DisplayFriendlyCauseDescription
		{
			get { return displayFriendlyCauseDescription; }
		}
	}
}
