/*
 * Publishes, for each named destination route point, an assigner function that shows the offline
 * status of the hosts whose sources are routed to that point. OfflineStatusManager keeps three
 * maps: the function for each route point, the hosts routed to each point, and the last known
 * offline status for each host. Route changes arrive through DspDestRouteNamesRefresher into
 * ProcessDspDestRoutes, which also writes routed hosts into the managers of the processing block's
 * slave servers. Offline status events from OfflineStatusHandler then refresh the displayed lists.
 * A destination must be passed to RegisterRoutingDest before its routes arrive, otherwise
 * ProcessDspDestRoutes throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
	public class RoutedOfflineStatusServer
	{
		/// <summary>
		/// Supplies the slave servers whose managers are fed per-component routes, builds the
		/// function ids, and gives a text used in trace messages.
		/// </summary>
		public interface IRoutedOfflineStatusProcessingBlock
		{
			IEnumerable<RoutedOfflineStatusServer> Slaves { get; }
			FunctionId BuildFunctionId(string functionName);
            string DebugMessage();
        }

		private class OfflineStatusManager : DspDestRouteNamesRefresher.IHandler
		{
            private readonly RoutedOfflineStatusServer.IRoutedOfflineStatusProcessingBlock processingBlock;
			private readonly Dictionary<NamedRoutePoint, RoutedHostsOfflineStatusAssignerFunction> functions;
			/// <summary>
			/// Holds the hosts routed to each route point. It is written by this manager's
			/// ProcessDspDestRoutes and by that of any server that has this one as a slave, always
			/// under syncRoot.
			/// </summary>
			private readonly Dictionary<NamedRoutePoint, List<HostID>> routedHostIds = new Dictionary<NamedRoutePoint, List<HostID>>();
			private readonly object syncRoot = new object();
			/// <summary>
			/// Holds the last known status for each host, recorded only for hosts that are in some
			/// routedHostIds list at the time of the update.
			/// </summary>
			private readonly Dictionary<HostID, bool> offlineStatuses = new Dictionary<HostID, bool>();
			private readonly DspDestRouteNamesRefresher routeNamesRefresher;
			private readonly Dictionary<IDspDest, NamedRoutePoint> routePoints = new Dictionary<IDspDest, NamedRoutePoint>();

			public OfflineStatusManager(IRoutedOfflineStatusProcessingBlock processingBlock, IEnumerable<NamedRoutePoint> destRoutePoints)
			{
				this.processingBlock = processingBlock;
				functions = BuildFunctions(this.processingBlock, destRoutePoints);
				routeNamesRefresher = new DspDestRouteNamesRefresher(this);
				OfflineStatusHandler.Instance.OfflineStatusChanged += OnOfflineStatusChanged;
			}

			private void UpdateOfflineStatus(HostID hostId, bool offlineStatus)
			{
				ssdTrace.TraceEvent(TraceEventType.Verbose, 0, "HandleOfflineStatusChangedEvent for " + processingBlock.DebugMessage());
				lock (syncRoot)
				{
					// The status is stored only if the host is routed to some point, but the full
					// status list of every known route point is resent on each call, including
					// points the host is not routed to.
					foreach (NamedRoutePoint destRoutePoint in routedHostIds.Keys)
					{
						if (routedHostIds[destRoutePoint].Contains(hostId))
						{
							offlineStatuses[hostId] = offlineStatus;
						}

						GetFunction(destRoutePoint)?.SendToDisplays(new BoolListValueEventArgs(GetOfflineStatuses(destRoutePoint)));
					}
				}
			}
			private void OnOfflineStatusChanged(object sender, EventArgs e)
			{
				var args = e as OfflineStatusEventArgs;
				if (args == null)
				{
					return;
				}
				UpdateOfflineStatus(args.HostId, args.OfflineStatus);
			}

			private void ClearOfflineStatus(NamedRoutePoint destRoutePoint)
			{
				GetFunction(destRoutePoint)?.SendToDisplays(EmptyOfflineStatuses);
				// Sends the shared empty list to this manager's function and to the function for
				// the same route point in every slave.
				processingBlock.Slaves.ForEach(_ => _.manager.GetFunction(destRoutePoint)?.SendToDisplays(EmptyOfflineStatuses));
			}

			private List<bool> GetOfflineStatuses(NamedRoutePoint destRoutePoint)
			{
				var offlineStatusList = new List<bool>();
				lock (syncRoot)
				{
					PriroraAssert.Assert(routedHostIds.ContainsKey(destRoutePoint));
					foreach (HostID hostId in routedHostIds[destRoutePoint])
					{
						// Hosts with no recorded status are skipped with a trace message, so the
						// list can be shorter than the number of routed hosts.
						if (offlineStatuses.ContainsKey(hostId))
						{
							offlineStatusList.Add(offlineStatuses[hostId]);
						}
						else
						{
							ssdTrace.TraceEvent(TraceEventType.Information, 0, "No routed offline status found for HostId {0} connected to routePoint [{1}]", hostId, destRoutePoint);
						}
					}
				}
				return offlineStatusList;
			}
			public void RegisterRoutingDest(IDspDest dspDest, int index = 0)
			{
				PriroraAssert.Assert(dspDest != null);

				bool registered = false;

				lock (routePoints)
				{
					var namedRoutePoint = NamedRoutePoint.BuildFromRoutable(dspDest, index);
					// Only destinations whose route point was given to the constructor are
					// tracked, and others are ignored without notice. Registering the same
					// destination twice makes Dictionary.Add throw.
					if (functions.ContainsKey(namedRoutePoint))
					{
						routePoints.Add(dspDest, namedRoutePoint);
						registered = true;
					}
				}

				if (registered)
				{
					routeNamesRefresher.RegisterRoutingDest(dspDest);
				}
			}


			private RoutedHostsOfflineStatusAssignerFunction GetFunction(NamedRoutePoint destRoutePoint)
			{
				RoutedHostsOfflineStatusAssignerFunction function;
				// Returns null for route points without a function, which callers skip through the
				// null-conditional call.
				return functions.TryGetValue(destRoutePoint, out function) ? function : null;
			}

			public void ProcessDspDestRoutes(RoutesEventArgs<IDspDest> e)
			{
				IDspDest dspDest = e.Routable;
				if (dspDest == null)
				{
					throw new ArgumentException("DSP dest is null", "e");
				}

				NamedRoutePoint targetRoutePoint;
				if (!routePoints.TryGetValue(dspDest, out targetRoutePoint))
				{
					throw new ArgumentException("Unknown dest", "e");
				}

				ssdTrace.TraceEvent(TraceEventType.Verbose, 0, string.Format("ReportRoutesFromSource {0}", dspDest));

				var affectedHostIds = new List<HostID>();
				int n = 1;
				foreach (var offlineStatusManager in processingBlock.Slaves.Select(_ => _.manager).ToArray())
				{
					// Slave n, counting from 1, is paired with the first route whose destination
					// component is n. Example: two slaves and routes with components 1 and 2 from
					// hosts hA and hB give slave 1 {hA}, slave 2 {hB} and this manager {hA, hB}.
					// Routes with components above the slave count are not read.
					var targetRoute = e.Routes.FirstOrDefault(_ => _.Destination.Address.Component == n);
					if (targetRoute != null)
					{
						HostID hostId = targetRoute.Source.Address.HostID;
						affectedHostIds.Add(hostId);
						lock (offlineStatusManager.syncRoot)
						{
							offlineStatusManager.routedHostIds[targetRoutePoint] = new List<HostID> { hostId };
						}
					}
					else
					{
						lock (offlineStatusManager.syncRoot)
						{
							// A slave with no matching route gets an empty list, so its earlier
							// host is dropped.
							offlineStatusManager.routedHostIds[targetRoutePoint] = new List<HostID>();
						}
					}
					n++;
				}

				lock (syncRoot)
				{
					routedHostIds[targetRoutePoint] = new List<HostID>(affectedHostIds);
				}
				if (affectedHostIds.Any())
				{
					foreach (HostID hostId in affectedHostIds)
					{
						// Each affected host's current status is fetched from OfflineStatusHandler
						// and pushed to this manager and to every slave, so their lists refresh
						// right after the route change instead of waiting for the next status
						// event.
						UpdateOfflineStatus(hostId, OfflineStatusHandler.Instance.IsHostIdOffline(hostId));
						processingBlock.Slaves.ForEach(_ => _.manager.UpdateOfflineStatus(hostId, OfflineStatusHandler.Instance.IsHostIdOffline(hostId)));
					}
				}
				else
				{
					// No slave matched any route, so the displays for this point are cleared here
					// and in the slaves.
					ClearOfflineStatus(targetRoutePoint);
				}
			}
		}

		#region Static

		private static Dictionary<NamedRoutePoint, RoutedHostsOfflineStatusAssignerFunction> BuildFunctions(IRoutedOfflineStatusProcessingBlock processingBlock, IEnumerable<NamedRoutePoint> destRoutePoints)
		{
			// Each function id is the route point name plus FunctionNameSuffix, and duplicate
			// route points make ToDictionary throw.
			return destRoutePoints.ToDictionary(_ => _, _ => new RoutedHostsOfflineStatusAssignerFunction(processingBlock.BuildFunctionId(_.Name + FunctionNameSuffix)));
		}

		private static readonly SeverityTraceSource ssdTrace = new SeverityTraceSource("ConsoleRouting.RemoteClientSupport.RoutedAddressServer");
		/// <summary>
		/// A single shared empty list instance, sent whenever a route point's displays are cleared.
		/// </summary>
		private static readonly BoolListValueEventArgs EmptyOfflineStatuses = new BoolListValueEventArgs();

		#endregion

		#region Initialisation

		private const string FunctionNameSuffix = " Routed Offline Status";
		/// <summary>
		/// Other servers' managers reach this one through their slave list to write routed hosts
		/// and push statuses.
		/// </summary>
		private readonly OfflineStatusManager manager;
		
		public RoutedOfflineStatusServer(IRoutedOfflineStatusProcessingBlock processingBlock, IEnumerable<NamedRoutePoint> destRoutePoints)
		{
			PriroraAssert.Assert(processingBlock != null);
			PriroraAssert.Assert(destRoutePoints != null);
			manager = new OfflineStatusManager(processingBlock, destRoutePoints);
		}

		public void RegisterRoutingDest(IDspDest dspDest, int index = 0)
		{
			PriroraAssert.Assert(dspDest != null);
			manager.RegisterRoutingDest(dspDest, index); 
		}

		#endregion
	}
}
