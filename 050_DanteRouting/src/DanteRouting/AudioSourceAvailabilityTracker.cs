/*
 * Keeps router shadow routes in step with the subscriptions of Dante receive channels. Audio
 * sources that become available are gathered by a batcher and handed in groups to
 * SubscriptionRouteMatcher, which re-evaluates each dest it finds subscribed to them.
 * DanteSubscriptionTracker maps each registered dest's receive channel to the dest and raises
 * start and stop events. On those events SubscriptionTracker hooks the channel's
 * SubscriptionChanged event and queues changed dests for the same matcher. For each dest, the
 * matcher either records a shadow route through the NetworkTracking helpers when the
 * subscription's addresses resolve, or drops the client's shadow routes in the dest's domain when
 * the dest has no subscription; an optional activity handler hears of each change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using FacadeRxChannel = DanteFacade.Routing.RxChannel;

namespace DanteRouting
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof (IDanteRoutingInitComponent))]
	internal sealed class AudioSourceAvailabilityTracker : IDanteRoutingInitComponent
	{
		/// <summary>
		/// Collects sources reported as available and passes them to RefreshRoutes as arrays,
		/// rather than making one refresh call per event.
		/// </summary>
		private readonly Batcher<IDanteAudioSource> sourceBatcher;

		private readonly SubscriptionRouteMatcher routeMatcher;

		[ImportingConstructor]
		private AudioSourceAvailabilityTracker(SubscriptionRouteMatcher routeMatcher)
		{
			sourceBatcher = new Batcher<IDanteAudioSource>("DanteRouting.SubscriptionTracker",
				DanteRoutingTraceSource.Trace, RefreshRoutes,
				1000);
			this.routeMatcher = routeMatcher;
			// The handler stays attached for the life of the shared instance; only sources
			// announced after this subscription reach the batcher.
			AudioSourceLookup.Instance.AudioSourceAvailable += OnAudioSourceAvailable;
		}

		private void RefreshRoutes(IDanteAudioSource[] audioSources)
		{
			routeMatcher.RefreshAllRoutesFromSources(audioSources);
		}

		private void OnAudioSourceAvailable(object sender, RegistrationEventArgs<IDanteAudioSource> e)
		{
			// Only queues the item; the route work happens later in the batcher's callback.
			sourceBatcher.AddData(e.Item);
		}
	}

	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class SubscriptionRouteMatcher
	{
		private readonly DanteIoRegistry ioRegistry = DanteIoRegistry.Instance;

		private readonly Router router;

		/// <summary>
		/// May be null because the import allows a default, so every use below either checks it or
		/// uses the null-conditional call.
		/// </summary>
		private readonly IHandlesDanteNetworkRoutingActivity activityHandler;

		[ImportingConstructor]
		private SubscriptionRouteMatcher(Router router,
			[Import(AllowDefault = true)] IHandlesDanteNetworkRoutingActivity activityHandler)
		{
			this.router = router;
			this.activityHandler = activityHandler;
		}

		private static TraceSource Log => DanteRoutingTraceSource.Trace;


		public void RefreshAllRoutesFromSources(IDanteAudioSource[] audioSources)
		{
			PriroraAssert.Assert(audioSources != null, "audioSources != null");
			Log.TraceEvent(TraceEventType.Information, 0, "SubscriptionRouteMatcher.RefreshAllRoutesFromSources.");
			// ToArray forces the lazy Select, so each dest found by GetSubscribedDests is updated
			// even when the Information trace below is off.
			var results = audioSources.GetSubscribedDests(ioRegistry).Select(UpdateRouterUsingCurrentSubscription).ToArray();
			// No subscribed dests means nothing was updated and nothing more is logged.
			if (results.Length == 0)
			{
				return;
			}
			// Checked first so the grouping and string building run only when Information tracing
			// is enabled.
			if (Log.Switch.ShouldTrace(TraceEventType.Information))
			{
				// Tallies identical results; for example three Success and one UnknownAddress give
				// two groups, with counts 3 and 1.
				var allResultsAsString =
					results.GroupBy(result => result).Select(group => $"{group.Count()} result: {group.Key}")
						.AsString(false, true, " ", null, null);
				Log.TraceEvent(TraceEventType.Information, 0, "SubscriptionRouteMatcher.RefreshAllRoutesFromSources {0}.",
					allResultsAsString);
			}
		}

		/// <summary>
		/// Aligns the router with one dest's current subscription and returns the outcome; used
		/// both by batch refreshes and by single subscription changes.
		/// </summary>
		public Result UpdateRouterUsingCurrentSubscription(IDanteAudioDest danteAudioDest)
		{
			PriroraAssert.Assert(danteAudioDest != null, "danteAudioDest != null");
			// Reported before the address lookup, so the handler hears about a missing
			// subscription whatever the lookup returns.
			if (!danteAudioDest.IsSubscribed())
			{
				activityHandler?.HandleNoSubscription(danteAudioDest);
			}
			// Resolves the subscription into router addresses; the returned result picks the
			// branch below.
			Result result = danteAudioDest.GetAddressesEquivalentToSubscription(Log,
				out var subscriptionSourceAddress,
				out var subscriptionDestAddress);
			switch (result)
			{
				case Result.Success:
					// Skipped when either address lacks a transport-layer domain or the two are
					// already routed to each other, and that case still counts as Success.
					if (router.ShouldMakeSubscriptionShadowRoute(subscriptionSourceAddress, subscriptionDestAddress))
					{
						Log.TraceEvent(TraceEventType.Verbose, 0,
							"{0} making Route ({1} to {2}) to match valid subscription.",
							"SubscriptionRouteMatcher.UpdateRouterUsingCurrentSubscription:", subscriptionSourceAddress,
							subscriptionDestAddress);
						Route subscriptionShadowRoute;
						// The shadow route's own result is returned, so RouteAlreadyExists or
						// ClientNotRegistered pass straight through to the caller.
						Result result2 = router.MakeSubscriptionShadowRoute(subscriptionSourceAddress,
							subscriptionDestAddress, out subscriptionShadowRoute);
						// The out route can be null, so the handler hears of a replacement only
						// when one was produced; the client id is the dest address's host id.
						if (subscriptionShadowRoute != null && activityHandler != null)
						{
							var clientId = NetworkTracking.GetClientId(subscriptionDestAddress);
							activityHandler.HandleRouteReplaced(subscriptionShadowRoute, clientId);
						}
						return result2;
					}
					else
					{
						Log.TraceEvent(TraceEventType.Verbose, 0,
							"{0} not making a new route ({1} to {2}) to match subscription.",
							"SubscriptionRouteMatcher.UpdateRouterUsingCurrentSubscription:", subscriptionSourceAddress,
							subscriptionDestAddress);
						return Result.Success;
					}
				case Result.UnknownAddress:
					// Only an unsubscribed dest whose dest address is not fully masked clears
					// routes; otherwise UnknownAddress is returned as is.
					if (!subscriptionDestAddress.IsFullyMasked && !danteAudioDest.IsSubscribed())
					{
						// Nothing is dropped for a dest address outside a transport-layer domain,
						// and the call reports Success.
						if (!NetworkTracking.HasTransportDomain(subscriptionDestAddress))
						{
							return Result.Success;
						}
						var subscriptionClientId = NetworkTracking.GetClientId(subscriptionDestAddress);
						// Drops this client's shadow routes in the dest's domain; the map's values
						// are Results, and the first one becomes this method's result.
						var dictionary =
							router.RoutingServer.DropAllShadowRoutesWithinDomain(subscriptionDestAddress,
								subscriptionClientId,
								"UpdateRouterUsingCurrentSubscription");
						// An empty map means nothing was dropped, so the handler is not called.
						if (dictionary.Count == 0)
						{
							return Result.Success;
						}
						activityHandler?.HandleRoutesUnmade(dictionary, subscriptionClientId);
						return dictionary.First().Value;
					}
					return result;
				default:
					return result;
			}
		}
	}

	internal static class NetworkTracking
	{
		/// <summary>
		/// Shared by every subscription shadow route, with the AllowAll failure policy and the
		/// AllowEqualOrSuperior replace mode.
		/// </summary>
		private static readonly RoutingBehaviour SubscriptionRoutingBehaviour = new RoutingBehaviour(FailurePolicy.AllowAll,
			ReplaceMode.AllowEqualOrSuperior, false);

		/// <summary>
		/// Both ends must belong to transport-layer domains, and an existing route between them
		/// makes a new one unnecessary.
		/// </summary>
		public static bool ShouldMakeSubscriptionShadowRoute(this Router router, Address sourceAddress, Address destAddress)
		{
			if (!HasTransportDomain(sourceAddress))
			{
				return false;
			}
			if (!HasTransportDomain(destAddress))
			{
				return false;
			}
			if (RouteDatabase.Instance.AreRoutedToEachOther(sourceAddress, destAddress))
			{
				return false;
			}
			return true;
		}

		public static bool HasTransportDomain(Address address)
		{
			// An address in no known domain returns false rather than failing.
			Domain domain = NetManager.Instance.Domains.GetDomain(address);
			if (domain == null)
			{
				return false;
			}
			// True only when the domain's layer flags include Transport.
			return ((NetEntity) domain).Layers.HasBitFlag(Layers.Transport);
		}

		/// <summary>
		/// Shadow routes are made and dropped under the host of the dest address, so both paths use
		/// this same id.
		/// </summary>
		public static HostID GetClientId(Address address)
		{
			return address.HostID;
		}

		public static Result MakeSubscriptionShadowRoute(this Router router, Address sourceAddress, Address destAddress,
			out Route shadowRoute)
		{
			SeverityTraceSource trace = DanteRoutingTraceSource.Trace;
			var clientId = GetClientId(destAddress);
			AddressedRoutesSpecifier routeSpecifier = new AddressedRoutesSpecifier(sourceAddress, destAddress)
			{
				ClientId = clientId,
				Behaviour = SubscriptionRoutingBehaviour
			};
			// Records the route for the audio signal; shadowRoute is whatever the routing server
			// returns, which callers treat as possibly null.
			Result result = router.RoutingServer.RecordShadowRoute(routeSpecifier, Signals.Audio, out shadowRoute);
			switch (result)
			{
				// An existing route and an unnotified client are logged at Information, not as
				// errors, and their results still go back to the caller.
				case Result.RouteAlreadyExists:
					trace.TraceEvent(TraceEventType.Information, 0, "{0} Router already has route from {1} to {2}.",
						"DanteRouting.NetworkTracking.MakeSubscriptionShadowRoute:", sourceAddress, destAddress);
					break;
				case Result.ClientNotRegistered:
					trace.TraceEvent(TraceEventType.Information, 0,
						"{0} made equivalent Route {1} to {2} but Client could not be notified.",
						"DanteRouting.NetworkTracking.MakeSubscriptionShadowRoute:", sourceAddress, destAddress);
					break;
				default:
					// Any result other than these and Success is logged as an error, along with
					// its value.
					if (result == Result.Success)
					{
						trace.TraceEvent(TraceEventType.Verbose, 0, "{0} routed {1} to {2} OK.",
							"DanteRouting.NetworkTracking.MakeSubscriptionShadowRoute:", sourceAddress, destAddress);
					}
					else
					{
						trace.TraceEvent(TraceEventType.Error, 0, "{0} failed routing {1} to {2}: {3}.",
							"DanteRouting.NetworkTracking.MakeSubscriptionShadowRoute:", sourceAddress, destAddress, result);
					}
					break;
			}
			return result;
		}
	}

	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof (IDanteRoutingInitComponent))]
	internal sealed class SubscriptionTracker : IDanteRoutingInitComponent
	{
		/// <summary>
		/// Changed dests are queued here and handed to HandleSubscriptionChange by the queue,
		/// instead of being handled inside the channel's event.
		/// </summary>
		private readonly PcDataQueue<IDanteAudioDest> changedDestQueue;

		private readonly DanteSubscriptionTracker destTracker;

		private readonly SubscriptionRouteMatcher routeMatcher;

		[ImportingConstructor]
		private SubscriptionTracker(SubscriptionRouteMatcher routeMatcher)
		{
			destTracker = DanteSubscriptionTracker.Instance;
			this.routeMatcher = routeMatcher;
			changedDestQueue = new PcDataQueue<IDanteAudioDest>("DanteRouting.NetworkTracking.SubscriptionTracker",
				Log, HandleSubscriptionChange, ThreadPriority.Normal);
			// Dests whose monitoring started before this constructor ran raise no start event for
			// this instance.
			destTracker.DestMonitoringStopped += OnDestMonitoringStopped;
			destTracker.DestMonitoringStarted += OnDestMonitoringStarted;
		}

		private static TraceSource Log => DanteRoutingTraceSource.Trace;

		/// <summary>
		/// Each call adds one handler to the channel and the matching stop removes it, so starting
		/// twice for one dest would handle each change twice.
		/// </summary>
		private void StartMonitoringSubscriptionChanges(IDanteAudioDest audioDest)
		{
			PriroraAssert.Assert(audioDest != null, "audioDest != null");
			Log.TraceEvent(TraceEventType.Information, 0, "SubscriptionTracker.StartMonitoringSubscriptionChanges({0})",
				audioDest);
			RxChannel rxChannel = audioDest.RxChannel;
			PriroraAssert.Assert(rxChannel != null, "rxChannel != null");
			rxChannel.SubscriptionChanged += OnSubscriptionChanged;
		}

		private void StopMonitoringSubscriptionChanges(IDanteAudioDest audioDest)
		{
			PriroraAssert.Assert(audioDest != null, "audioDest != null");
			Log.TraceEvent(TraceEventType.Information, 0,
				"SubscriptionTracker.StopMonitoringSubscriptionChanges({0})", audioDest);
			RxChannel rxChannel = audioDest.RxChannel;
			PriroraAssert.Assert(rxChannel != null, "rxChannel != null");
			rxChannel.SubscriptionChanged -= OnSubscriptionChanged;
		}

		private void OnDestMonitoringStarted(object sender, RegistrationEventArgs<IDanteAudioDest> e)
		{
			var item = e.Item;
			StartMonitoringSubscriptionChanges(item);
			// Syncs the router right away, since the channel may already hold a subscription that
			// no change event will report.
			routeMatcher.UpdateRouterUsingCurrentSubscription(item);
		}

		private void OnDestMonitoringStopped(object sender, RegistrationEventArgs<IDanteAudioDest> e)
		{
			var item = e.Item;
			StopMonitoringSubscriptionChanges(item);
		}

		private void OnSubscriptionChanged(object sender, EventArgs e)
		{
			// The sender is cast to the facade channel type used as the tracker's key; a channel
			// unknown to the tracker yields null, and the change is dropped.
			var audioDest = destTracker.GetDanteAudioDest((FacadeRxChannel) sender);
			if (audioDest != null)
			{
				changedDestQueue.Enqueue(audioDest);
			}
		}

		private void HandleSubscriptionChange(IDanteAudioDest audioDest)
		{
			try
			{
				// Exceptions are logged with their message only, so they do not escape the queue's
				// handler.
				routeMatcher.UpdateRouterUsingCurrentSubscription(audioDest);
			}
			catch (Exception ex)
			{
				Log.TraceEvent(TraceEventType.Error, 0, "Encountered error handling change of subscription at {0}: {1}",
					audioDest, ex.Message);
			}
		}
	}

	/// <summary>
	/// Process-wide singleton that maps each registered dest's receive channel to the dest and
	/// announces when monitoring of a dest starts or stops.
	/// </summary>
	internal class DanteSubscriptionTracker
	{
		private readonly Dictionary<FacadeRxChannel, IDanteAudioDest> destsByRxChannel =
			new Dictionary<FacadeRxChannel, IDanteAudioDest>();

		/// <summary>
		/// Lazy creation means the registry handlers are attached on the first access to Instance.
		/// </summary>
		private static readonly Lazy<DanteSubscriptionTracker> instance =
			new Lazy<DanteSubscriptionTracker>(() => new DanteSubscriptionTracker());

		private DanteSubscriptionTracker()
		{
			var registry = DanteIoRegistry.Instance;
			registry.Dests.ItemsRegistered += OnDestsRegistered;
			registry.Dests.ItemDeregistered += OnDestDeregistered;
		}

		private static TraceSource Log => DanteRoutingTraceSource.Trace;

		public IDanteAudioDest GetDanteAudioDest(FacadeRxChannel rxChannel)
		{
			// Locked because the registration handlers write this map while the
			// subscription-change handlers read it.
			lock (destsByRxChannel)
			{
				if (destsByRxChannel.TryGetValue(rxChannel, out var value))
				{
					return value;
				}
			}
			// Reached only on a miss, and the trace runs outside the lock.
			Log.TraceEvent(TraceEventType.Information, 0,
				"DanteSubscriptionTracker.GetDanteAudioDest: no domain known for dest {0}", rxChannel);
			return null;
		}

		public static DanteSubscriptionTracker Instance => instance.Value;

		private void StartMonitoringDanteDestSubscriptions(IDanteAudioDest audioDest)
		{
			PriroraAssert.Assert(audioDest != null, "audioDest != null");
			RxChannel rxChannel = audioDest.RxChannel;
			PriroraAssert.Assert(rxChannel != null, "rxChannel != null");
			Log.TraceEvent(TraceEventType.Information, 0,
				"DanteSubscriptionTracker.StartMonitoringDanteDestSubscriptions({0})", audioDest);
			lock (destsByRxChannel)
			{
				// Assigning through the indexer overwrites an existing entry for the same channel
				// instead of throwing.
				destsByRxChannel[(FacadeRxChannel) rxChannel] = audioDest;
			}
			// Raised after the map is updated, so a change event fired once a listener hooks the
			// channel can already be resolved to this dest.
			OnDestMonitoringStarted(new RegistrationEventArgs<IDanteAudioDest>(audioDest));
		}

		private void StopMonitoringDanteDestSubscriptions(IDanteAudioDest audioDest)
		{
			var rxChannel = audioDest.RxChannel;
			PriroraAssert.Assert(rxChannel != null, "rxChannel != null");
			lock (destsByRxChannel)
			{
				// Removed before the stop event, so change events that arrive before listeners
				// unhook find no dest and are ignored.
				destsByRxChannel.Remove((FacadeRxChannel) rxChannel);
			}
			OnDestMonitoringStopped(new RegistrationEventArgs<IDanteAudioDest>(audioDest));
		}

		public event EventHandler<RegistrationEventArgs<IDanteAudioDest>> DestMonitoringStarted;

		private void OnDestMonitoringStarted(RegistrationEventArgs<IDanteAudioDest> e)
		{
			this.DestMonitoringStarted?.Invoke(this, e);
		}

		public event EventHandler<RegistrationEventArgs<IDanteAudioDest>> DestMonitoringStopped;

		private void OnDestMonitoringStopped(RegistrationEventArgs<IDanteAudioDest> e)
		{
			this.DestMonitoringStopped?.Invoke(this, e);
		}

		private void OnDestsRegistered(object sender, RegistrationEventArgs<AddressedRoutables<IDanteAudioDest>> e)
		{
			// A registration batch may hold several dests; each is mapped and announced in turn.
			foreach (AddressedRoutable<IDanteAudioDest> all in e.Item.All)
			{
				StartMonitoringDanteDestSubscriptions(all.Routable);
			}
		}

		private void OnDestDeregistered(object sender, RegistrationEventArgs<AddressedRoutable<IDanteAudioDest>> e)
		{
			StopMonitoringDanteDestSubscriptions(e.Item.Routable);
		}
	}
}
