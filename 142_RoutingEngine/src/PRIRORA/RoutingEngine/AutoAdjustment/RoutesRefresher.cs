/*
 * Keeps the route database in step with changes in the network by reacting to events. It handles
 * streaming nodes being registered or deregistered, domains changing network status or being
 * deregistered, and permissions being adjusted or removed. The constructor subscribes the handlers
 * to those events. Each handler picks the affected routes and refreshes, drops, reapplies or
 * deinitialises them. Status changes on local routes run under one shared lock, which also guards
 * an incrementing trace event id. Initialising uninitialised local routes goes through a batcher,
 * which later calls InitialiseLocalRoutes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Timing;
using PRIRORA.IONet.Permissions;

namespace PRIRORA.RoutingEngine.AutoAdjustment
{
	public sealed class RoutesRefresher : IDisposable
	{
		/// <summary>
		/// Static, so every instance writes to the same trace source, at Information level.
		/// </summary>
		private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("RoutesRefresher",
			SourceLevels.Information);

		/// <summary>
		/// Takes requests from TryInitialiseLocalRoutes and hands them to InitialiseLocalRoutes
		/// through the batcher.
		/// </summary>
		private readonly NoArgumentsBatcher m_initialiseLocalRoutesBatcher;
		/// <summary>
		/// Serialises the ownership, activity, initialise and deinitialise passes so they never
		/// change route statuses at the same time, and guards m_traceEventId.
		/// </summary>
		private readonly object m_initialisationLocker = new object();

		/// <summary>
		/// Incremented once per batch of work, so all trace lines from one pass share an id;
		/// RefreshActivityStatus and TryInitialiseLocalRoutes reuse the current value without
		/// incrementing.
		/// </summary>
		private int m_traceEventId;

		internal RoutesRefresher()
		{
			m_initialiseLocalRoutesBatcher = new NoArgumentsBatcher("InitialiseLocalRoutes", s_traceSource,
				InitialiseLocalRoutes, 1000);
			// These handlers stay subscribed to singleton events for as long as those singletons
			// hold them.
			Router.Instance.RouteStreamer.RegisteredStreamingNode += RouteStreamer_RegisteredStreamingNode;
			Router.Instance.RouteStreamer.DeregisteringStreamingNode += RouteStreamer_DeregisteringStreamingNode;

			NetManager.Instance.Domains.DomainNetworkStatusChanged += Domains_DomainNetworkStatusChanged;
			NetManager.Instance.Domains.DomainToBeDeregistered += Domains_DomainToBeDeregistered;
			NetManager.Instance.Permissions.PermissionAdjusted += Permissions_PermissionChanged;
			NetManager.Instance.Permissions.PermissionToBeDeregistered += Permissions_PermissionChanged;
		}

		/// <summary>
		/// Turns the new node's host ID into an address, so routes that depend on it are
		/// re-evaluated like a domain status change.
		/// </summary>
		private void RouteStreamer_RegisteredStreamingNode(object sender, RegistrationEventArgs<HostID> e)
		{
			var item = e.Item;
			var address = new Address(item);
			RefreshRoutesDependentOnAddress(address, $"registered streaming node [{address.ToDecoratedString()}]");
		}

		private void RouteStreamer_DeregisteringStreamingNode(object sender, RegistrationEventArgs<HostID> e)
		{
			var item = e.Item;
			// Only routes that pass through the node are dropped; when there are none, nothing is
			// traced or dropped.
			Route[] routes = RouteDatabase.Instance.GetRoutesVisitingNode(item);
			if (routes.Length == 0)
			{
				return;
			}

			string nodeName =
				item.ToDecoratedString(DecoratedStringFlags
					.ExcludeSubnetFormatting); //Specific subnet addresses prefer to not be decorated.
			s_traceSource.TraceInformation(
				$"Starting to drop {routes.Length} routes due to streaming node at {nodeName} being unregistered.");
			Router.Instance.RoutingServer.DropRoutes(routes, "StreamManager_DeregisteringStreamingNode");
			s_traceSource.TraceInformation(
				$"Finished dropping routes due to streaming node at {nodeName} being unregistered.");
		}

		/// <summary>
		/// The status text is added to the reason only while the domain can still be looked up. For
		/// host addresses, ownership is refreshed before activity.
		/// </summary>
		private void Domains_DomainNetworkStatusChanged(object sender, NetworkStatusEventArgs<Address> e)
		{
			var address = e.Id;
			var description =
				new StringBuilder().AppendFormat("domain [{0}]", address.ToDecoratedString());
			Domain domain = NetManager.Instance.Domains.GetDomain(address);
			if (domain != null)
			{
				description.AppendFormat(" network status changed to {0}", domain.NetStatus);
			}

			string reason = description.ToString();
			if (address.IsHostID)
			{
				RefreshOwnershipStatusOfRoutesOfClient(address.HostID, reason);
			}

			RefreshRoutesDependentOnAddress(address, reason);
		}

		private void Domains_DomainToBeDeregistered(object sender, RegistrationEventArgs<Address> e)
		{
			Address item = e.Item;
			// Acts only when the redirector maps the domain to itself; a domain redirected
			// elsewhere returns without dropping anything.
			Address redirectedAddress = NetManager.Instance.Domains.Redirector.GetRedirectedDomain(item).Address;
			if (redirectedAddress != item)
			{
				return;
			}

			// Routes are dropped first, and only then are the host's streaming node and routing
			// client registrations removed.
			Router.Instance.RoutingServer.DropAllRoutesWithinDomain(redirectedAddress, "Domains_DomainToBeDeregistered");
			if (item.IsHostID)
			{
				DeregisterHostServices(item.HostID);
			}
		}

		private void DeregisterHostServices(HostID hostId)
		{
			// Each deregistration is traced only when the call reports that something was removed.
			if (Router.Instance.RouteStreamer.DeregisterStreamingNode(hostId))
			{
				s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Deregistered streaming node for {0}",
					hostId);
			}

			if (RoutingClientRegistry.Deregister(hostId))
			{
				s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Deregistered routing client for {0}", hostId);
			}
		}

		private void Permissions_PermissionChanged(object sender, RegistrationEventArgs<Permission> e)
		{
			// The same handler serves both an adjusted permission and one about to be
			// deregistered; every route governed by it is reapplied.
			foreach (Route route in RouteDatabase.Instance.GetRoutesGovernedByPermission(e.Item))
			{
				Router.Instance.RoutingServer.ReapplyRoute(route);
			}
		}

		/// <summary>
		/// Returns when the address is not a Host domain. The target status is Owned when the host
		/// is FullyReachable and Orphaned otherwise; only routes not already at the target are
		/// changed.
		/// </summary>
		public void RefreshOwnershipStatusOfRoutesOfClient(HostID clientId, string reason)
		{
			var host = NetManager.Instance.Domains.GetDomain(new Address(clientId)) as Host;
			if (host == null)
			{
				return;
			}

			var targetOwnershipStatus = host.NetStatus ==
			                            NetworkStatus.FullyReachable
				? Route.Ownership.Owned
				: Route.Ownership.Orphaned;
			Route[] routesOfClient = RouteDatabase.Instance.GetRoutesOfClient(clientId)
				.Where(r => r.OwnershipStatus != targetOwnershipStatus).ToArray();
			int routesOfClientCount = routesOfClient.Length;
			if (routesOfClientCount == 0)
			{
				return;
			}

			lock (m_initialisationLocker)
			{
				++m_traceEventId;
				s_traceSource.TraceEvent(TraceEventType.Verbose, m_traceEventId,
					$"Updating ownership status of {routesOfClientCount} routes to {targetOwnershipStatus} because {reason}.");
				foreach (Route route in routesOfClient)
				{
					route.OwnershipStatus = targetOwnershipStatus;
				}
			}
		}

		/// <summary>
		/// Selects local-client routes with two filters. The first filter always keeps
		/// uninitialised routes when the address is a host, and otherwise keeps only routes that
		/// use the address. The second filter keeps only Active routes when the domain is not fully
		/// reachable, and only non-Active routes when it is. Example: a host goes unreachable; its
		/// uninitialised route passes the first filter but fails the second, because it is not
		/// Active. Returns when the domain is unknown.
		/// </summary>
		public void RefreshRoutesDependentOnAddress(Address address, string reason)
		{
			Address address2 = address;
			Domain domain = NetManager.Instance.Domains.GetDomain(address2);
			if (domain == null)
			{
				return;
			}

			Route[] routesToRefresh = RouteDatabase.Instance.GetRoutesOfClient(NetManager.Instance.LocalId)
				.Where(delegate(Route r)
				{
					if (!address2.IsHostID || r.ActivityStatus != Route.Activity.Uninitialised)
					{
						return r.UsesAddress(address2);
					}

					return true;
				}).Where(delegate(Route r)
				{
					if (domain.NetStatus != NetworkStatus.FullyReachable)
					{
						return r.ActivityStatus == Route.Activity.Active;
					}

					return r.ActivityStatus != Route.Activity.Active;
				}).ToArray();
			int routeCount = routesToRefresh.Length;
			if (routeCount == 0)
			{
				return;
			}

			lock (m_initialisationLocker)
			{
				m_traceEventId++;
				s_traceSource.TraceEvent(TraceEventType.Verbose, m_traceEventId,
					string.Format("Refreshing activity status of {0} routes because {1}.", routeCount, reason));
				foreach (Route route in routesToRefresh)
				{
					RefreshActivityStatus(route);
				}
			}
		}

        /// <summary>
        /// Uninitialised routes are sent back to the router to be found again; initialised ones are
        /// updated in place.
        /// </summary>
        private void RefreshActivityStatus(Route route)
        {
            Route.Activity activityStatus = route.ActivityStatus;
            if (activityStatus != Route.Activity.Uninitialised)
            {
                // Route.Activity is an enum, so this subtraction selects Active and the member
                // after it. A change is traced only when processing actually altered the status.
                if (activityStatus - Route.Activity.Active <= 1 &&
                    route.UpdateActivityStatus(Router.Instance) != activityStatus)
                {
                    s_traceSource.TraceEvent(TraceEventType.Information, m_traceEventId,
                        $"Route {route.ToDecoratedString(DecoratedStringFlags.ExcludeSubnetFormatting)} is now {route.ActivityStatus}.");
                }
            }
            else
            {
                Router.Instance.RefindRoute(route);
            }
        }

		/// <summary>
		/// Only traces the request under the lock and asks the batcher; the routes are actually
		/// initialised later, in InitialiseLocalRoutes.
		/// </summary>
		public void TryInitialiseLocalRoutes(string reason)
		{
			lock (m_initialisationLocker)
			{
				s_traceSource.TraceEvent(TraceEventType.Verbose, m_traceEventId,
					"Requesting to initialise uninitialised local routes because " + reason + ".");
			}

			m_initialiseLocalRoutesBatcher.RequestToCallAction();
		}

		/// <summary>
		/// Picks local routes still Uninitialised under the lock and asks the router to refind each
		/// one; nothing is traced when none are found.
		/// </summary>
		private void InitialiseLocalRoutes()
		{
			lock (m_initialisationLocker)
			{
				Route[] routesToInitialise = RouteDatabase.Instance.GetRoutesOfClient(NetManager.Instance.LocalId)
					.Where(r => r.ActivityStatus == Route.Activity.Uninitialised)
					.ToArray();
				int routeCount = routesToInitialise.Length;
				if (routeCount == 0)
				{
					return;
				}

				m_traceEventId++;
				s_traceSource.TraceEvent(TraceEventType.Verbose, m_traceEventId,
					string.Format("Attempting to initialise {0} routes.", routeCount));
				foreach (Route route in routesToInitialise)
				{
					Router.Instance.RefindRoute(route);
				}
			}
		}

		public void HandleLossOfResourceAtAddress(Address address)
		{
			// The address must not be FullyMasked, which keeps WithinDomain narrowed to a real
			// domain.
			PriroraAssert.Assert(address != Address.FullyMasked);
			lock (m_initialisationLocker)
			{
				// Only local routes inside the lost domain that have left the Uninitialised state
				// are deinitialised.
				Route[] routesToDeinitialise = RouteDatabase.Instance.GetRoutesOfClient(NetManager.Instance.LocalId)
					.WithinDomain(address)
					.Where(r => r.ActivityStatus != Route.Activity.Uninitialised).ToArray();
				int routeCount = routesToDeinitialise.Length;
				if (routeCount == 0)
				{
					return;
				}

				m_traceEventId++;
				s_traceSource.TraceEvent(TraceEventType.Verbose, m_traceEventId,
					$"Attempting to deinitialise {routeCount} routes because of loss of resource at [{address.ToDecoratedString()}].");
				foreach (Route route in routesToDeinitialise)
				{
					route.TryDeinitialise(Router.Instance);
				}
			}
		}

		public void Dispose()
		{
			// Only the batcher is released here.
			m_initialiseLocalRoutesBatcher.Dispose();
		}
	}
}
