/*
 * Collects source/destination pairs of uninitialised external routes under the name of each remote
 * host that is offline or unresolved, then reports them as status bar warnings. SplitFunction
 * fills the dictionary from a route and its context's first source and destination. ExtractDrive
 * skips the local host and uses DeployDeployment to judge whether each host is alive.
 * ConnectDevice emits the warnings and empties the dictionary, so stored routes surface only when
 * it runs.
 */
namespace RoutingEngine
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using PRIRORA.IONet;
	using PRIRORA.IONet.Domains;
	using PRIRORA.NetworkTypes;
	using PRIRORA.RoutingEngine;
	using PRIRORA.StatusBarLib;
	using PRIRORA.UtilsLib;
	using static System.String;

	/// <summary>
	/// Dictionary based utility that stores names of routes that are in process of being resolved
	/// preparing them for being reported to the status bar
	/// </summary>
	internal class DialogDictionaryPaneEditor
	{
		/// <summary>
		/// Maps each offline host name to the route pairs waiting on it; filled by SplitFunction
		/// and emptied by ConnectDevice.
		/// </summary>
		private readonly Dictionary<string, HashSet<AspectListPaneEditor>> offlineRoutes;

		#region Construction

		public DialogDictionaryPaneEditor()
		{
			this.offlineRoutes = new Dictionary<string, HashSet<AspectListPaneEditor>>();
		}

		#endregion

		#region Operations

		internal void SplitFunction(Route route, ServerCollectionPaneEditor context)
		{
			// Only the first source and destination are considered; an empty sequence yields
			// default, and processing stops at the next check.
			Address src = context.AddressedRoutesSpecifier.Sources.FirstOrDefault();
			Address destination = context.AddressedRoutesSpecifier.Destinations.FirstOrDefault();

			if (src == default || destination == default)
			{
				return;
			}

			// Routes that RouteDatabase does not know for this pair are ignored.
			if (RouteDatabase.Instance.GetRoute(src, destination) == null)
			{
				return;
			}

			if (!route.IsExternalRoute())
			{
				return;
			}

			switch (route.ActivityStatus)
			{
				case Route.Activity.Uninitialised:
					// Both ends are checked, so a route whose source and destination hosts are
					// both offline is recorded under two names; null names are dropped.
					foreach (string node in DialogDictionaryPaneEditor.ExtractDrive(src, destination).WhereNotNull())
					{
						if (!this.offlineRoutes.ContainsKey(node))
						{
							this.offlineRoutes[node] = new HashSet<AspectListPaneEditor>();
						}

						this.offlineRoutes[node].Add(new AspectListPaneEditor(src, destination));
					}

					break;

				case Route.Activity.Active:
					// Active routes not owned locally raise an immediate warning and are not
					// stored; all other activity states do nothing.
					if (!route.IsLocallyOwned())
					{
						StatusBar.SendMessage(new WarningMsgEventArgs(String.Concat("Route ", route.ToDecoratedString(DecoratedStringFlags.IncludeAll), " is not owned by this console")));
					}

					break;
			}
		}

		public void ConnectDevice()
		{
			// For each host, one warning per stored route is followed by one summary warning
			// naming the host.
			foreach (string nodeName in this.offlineRoutes.Keys)
			{
				foreach (AspectListPaneEditor route in this.offlineRoutes[nodeName])
				{
					StatusBar.SendMessage(new WarningMsgEventArgs(Format("Route offline: {0}", route)));
				}

				StatusBar.SendMessage(new WarningMsgEventArgs(Concat("Some routes were not initialised because ", nodeName, " is offline")));
			}

			// Clearing after reporting keeps the next call from repeating the same warnings.
			this.offlineRoutes.Clear();
		}

		/// <summary>
		/// Extracts the names of hosts for specified addresses provided they are offline or can't be resolved.
		/// </summary>
		private static IEnumerable<String> ExtractDrive(params Address[] addresses)
		{
			foreach (Address address in addresses)
			{
				// The local host is never reported as offline.
				if (address.HostID.Equals(RouteHelpers.GetLocalHostId()))
				{
					continue;
				}

				if (!DialogDictionaryPaneEditor.DeployDeployment(address.HostID, out string nameOrAddress))
				{
					yield return nameOrAddress;
				}
			}
		}

		/// <summary>
		/// Obtains host name for the specified ID returning whether this is the host is alive
		/// </summary>
		private static bool DeployDeployment(HostID hostId, out String name)
		{
			Address targetAddress = new Address(hostId);
			DomainName domainName = NetManager.Instance.Domains.Lookup(targetAddress);
			// The name is filled before the liveness check, so callers get it even when the host
			// counts as offline.
			name = domainName.ToString();

			Domain domain = NetManager.Instance.Domains.GetDomain(targetAddress);

			// Only a found domain with Dynamic status counts as alive; a missing domain or any
			// other status makes the caller yield this host's name.
			return domain != null && domain.NetStatus == NetworkStatus.Dynamic;
		}

		#endregion
	}
}
