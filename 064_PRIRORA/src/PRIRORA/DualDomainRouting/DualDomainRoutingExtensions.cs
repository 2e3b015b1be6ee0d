using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DualDomainRouting.Reporting;

namespace PRIRORA.DualDomainRouting
{
	/// <summary>
	/// Provides extension methods for several types related to Dual Domain Routing.
	/// </summary>
	public static class DualDomainRoutingExtensions
	{
		/// <summary>
		/// Indicates whether this <paramref name="route"/> 
		/// is a dual domain audio route terminating at <paramref name="localHostId"/>.
		/// </summary>
		/// <param name="route">This <see cref="Route"/>.</param>
		/// <param name="localHostId">The <see cref="HostID"/> of the local host.</param>
		/// <returns><c>true</c> if this <paramref name="route"/> 
		/// routes audio, <b>and</b>
		/// exactly one of its <see cref="Route.Source"/> or <see cref="Route.Destination"/> <see cref="Address.HostID"/>s equals <paramref name="localHostId"/>.</returns>
		public static bool IsDualDomain(this Route route, HostID localHostId)
		{
			if (route.RoutedSignal != Signals.Audio)
			{
				return false;
			}
			
			// XOR: a route with both ends on the local host, or neither end, is not dual domain.
			return localHostId.Equals(route.Source.Address.HostID) ^ localHostId.Equals(route.Destination.Address.HostID);
		}

		/// <summary>
		/// Gets the <see cref="SignalFlows"/> of this route with respect to a <paramref name="hostId"/> that might appear.
		/// </summary>
		/// <param name="route">This <see cref="Route"/>.</param>
		/// <param name="hostId">The <see cref="HostID"/> of the host being tested.</param>
		/// <returns><see cref="SignalFlows">Tx</see> if <paramref name="hostId"/> is the source of the <paramref name="route"/>,
		/// <see cref="SignalFlows">Rx</see> if it is the destination,
		/// otherwise none.</returns>
		public static SignalFlows GetSignalFlowWithRespectToHost(this Route route, HostID hostId)
		{
			// When source and destination are both on the host, Tx wins.
			if (hostId.Equals(route.Source.Address.HostID))
			{
				return SignalFlows.Tx;
			}

			if (hostId.Equals(route.Destination.Address.HostID))
			{
				return SignalFlows.Rx;
			}

			return SignalFlows.Neither;
		}

		/// <summary>
		/// Indicates whether this <paramref name="route"/> is a dual domain route that is connected 
		/// across the device indicated by <paramref name="deviceHostId"/>.
		/// </summary>
		/// <param name="route">This <see cref="Route"/>.</param>
		/// <param name="deviceHostId">The <see cref="HostID"/> of the host being tested.</param>
		/// <returns>bool</returns>
		public static bool IsDualDomainAcrossDevice(this Route route, HostID deviceHostId)
		{
			PriroraAssert.Assert(route != null);
			var deviceAddress = new Address(deviceHostId);

			// Routes that originate at or connect to the unit don't cross the unit.
			if (deviceAddress.Nests(route.Source.Address) || deviceAddress.Nests(route.Destination.Address))
			{
				return false;
			}

			// Dual-domain routes across the unit contain at least one generic hop to the device.
			return route.UsesAddress(deviceAddress);
		}

		/// <summary>
		/// Returns the collection of dual domain routes that route across the device indicated by <paramref name="deviceHostId"/>.
		/// </summary>
		/// <param name="routeDatabase">This <see cref="RouteDatabase"/>.</param>
		/// <param name="deviceHostId">The <see cref="HostID"/> of the host being tested.</param>
		/// <returns>The set of all routes that indicate routing signals across the device 
		/// indicated by <paramref name="deviceHostId"/>.</returns>
		public static HashSet<Route> GetDualDomainRoutesAcrossDevice(this RouteDatabase routeDatabase, HostID deviceHostId)
		{
			PriroraAssert.Assert(routeDatabase != null);

			// Unlike IsDualDomainAcrossDevice, this filters on exact HostID equality and does not
			// check the signal type, so routes ending at addresses nested under the device are
			// still included.
			return new HashSet<Route>(routeDatabase.GetRoutesVisitingNode(deviceHostId)
				.Where(route => deviceHostId.Equals(route.Source.Address.HostID) == false)
				.Where(route => deviceHostId.Equals(route.Destination.Address.HostID) == false));
		}

		/// <summary> Gets the <see cref="BandwidthUsage"/> in use / maximum available of this <see cref="ThroughStream"/> set. </summary>
		internal static BandwidthUsage GetBandwidthUsage(this HashSet<ThroughStream> throughStreams)
		{
			// Usage counts streams, not channels: e.g. 3 of 8 streams with non-zero UsageCount
			// gives 3 in use of 8.
			return new BandwidthUsage(
				(uint)throughStreams.Count(stream => stream.UsageCount != 0),
				(uint)throughStreams.Count);
		}

		/// <summary>
		/// Returns the <see cref="BandwidthUsage"/>s in use / maximum available of the Rx and Tx <see cref="ThroughStream"/>s.
		/// </summary>
		internal static Dictionary<SignalFlows, BandwidthUsage> GetBandwidthUsages(this StreamingNode streamingNode, DanteCommunicationsProtocol protocol)
		{
			PriroraAssert.Assert(streamingNode != null);
			var allThroughStreams = streamingNode.ThroughStreams.ToArray();
			var rxStreams = new HashSet<ThroughStream>();
			var txStreams = new HashSet<ThroughStream>();
			foreach (var throughStream in allThroughStreams)
			{
				// Rx is tested first, so a stream whose Rx and Tx both use the protocol counts
				// only as Rx; streams using it on neither side are left out.
				if (protocol.Equals(throughStream.Rx.Protocol))
				{
					rxStreams.Add(throughStream);
				}
				else if (protocol.Equals(throughStream.Tx.Protocol))
				{
					txStreams.Add(throughStream);
				}
			}

			return new Dictionary<SignalFlows, BandwidthUsage>
			{
				[SignalFlows.Rx] = rxStreams.GetBandwidthUsage(),
				[SignalFlows.Tx] = txStreams.GetBandwidthUsage()
			};
		}

		/// <summary>
		/// Returns the <see cref="BandwidthUsage"/> in use / maximum available of this set of <see cref="BandwidthUsage"/>s.
		/// </summary>
		internal static BandwidthUsage GetTotalBandwidthUsage(this IEnumerable<BandwidthUsage> bandwidthUsages)
		{
			PriroraAssert.Assert(bandwidthUsages != null);

			uint totalStreamsInUse = 0;
			uint totalAvailableStreams = 0;

			foreach (var bandwidthUsage in bandwidthUsages)
			{
				// The uint sums wrap silently on overflow, since this runs unchecked by default.
				totalStreamsInUse += bandwidthUsage.ChannelsInUse;
				totalAvailableStreams += bandwidthUsage.MaximumBandwidth;
			}

			return new BandwidthUsage(totalStreamsInUse, totalAvailableStreams);
		}
	}
}
