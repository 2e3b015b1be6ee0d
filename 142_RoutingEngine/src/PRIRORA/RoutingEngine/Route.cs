/*
 * Represents a signal route from a source address to a destination address on behalf of a client
 * host, and drives its lifecycle against a Router. Create turns the plain addresses into
 * authenticated ones through the permissions manager. Both construction and deserialization then
 * give the route a fresh runtime UID, a timestamp, a new Path and the status Uninitialised.
 * TryInitialise, TryDeinitialise and TryDeactivate move the route through the Activity states.
 * Each of them hands stream work to the router's RouteStreamer and then recomputes the status with
 * UpdateActivityStatus. Only the six DataMember properties are serialized, and equality and
 * hashing use exactly those six.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine
{
	[DataContract]
	public sealed class Route : INetDecoratable, IEquatable<Route>, IDeepCloneable
	{
		#region Private Fields
		private AuthenticatedAddress source;

		private AuthenticatedAddress destination;

		private HostID clientId;

		/// <summary>
		/// The sigs.
		/// </summary>
		private Signals routedSignal;

		private DateTime timestamp;

		private Layers layer;

		/// <summary>
		/// Client activity status.
		/// </summary>
		private Route.Activity activityStatus;

		private Route.Ownership ownershipStatus;

		/// <summary>
		/// Null until TryInitialise succeeds; ToDecoratedString prints it only when it has a value.
		/// </summary>
		private DateTime? initTimestamp;

		/// <summary>
		/// Process-local identifier taken from nextRuntimeUid; it is not serialized, so a
		/// deserialized route receives a new one.
		/// </summary>
		private uint runtimeUid;

		/// <summary>
		/// Set to null by TryDeactivate; UpdateActivityStatus reads a null path as Deactivated.
		/// </summary>
		private Path path;
		#endregion
		#region Private Constructors
		/// <summary>
		/// Deep-clones both addresses so that later changes to the caller's objects cannot reach
		/// the route.
		/// </summary>
		private Route(
			HostID clientId, AuthenticatedAddress source, AuthenticatedAddress destination, Signals signal
		)
		{
			// Check arguments
			PriroraAssert.Assert(clientId.IsSet);
			PriroraAssert.Assert(source != null);
			PriroraAssert.Assert(source.Address.QualifiedTo >= Qualification.None);
			PriroraAssert.Assert(destination != null);
			PriroraAssert.Assert(destination.Address.QualifiedTo >= Qualification.None);
			PriroraAssert.Assert(signal != Signals.None);

			// Set member fields
			Source = (AuthenticatedAddress)source.DeepClone();
			Destination = (AuthenticatedAddress)destination.DeepClone();
			ClientID = clientId;
			RoutedSignal = signal;
			// Must run after Source, Destination and RoutedSignal are assigned, because it builds
			// Path from them.
			ResetRuntimeState();
			OwnershipStatus = Ownership.Owned;
		}

		/// <summary>
		/// Parameterless constructor for deserialization purposes.
		/// </summary>
		private Route()
		{
		}
		#endregion

		#region Private Static Fields
		/// <summary>
		/// Global route ID counter.
		/// </summary>
		private static uint nextRuntimeUid = 1;

		/// <summary>
		/// Guards nextRuntimeUid so that routes constructed or deserialized concurrently never get
		/// the same UID.
		/// </summary>
		private static readonly object runtimeUidLock = new object();

		#endregion
		#region Public Static Methods

		/// <summary>
		/// Resolves the source and destination into authenticated addresses, each evaluated against
		/// the client host's own address, before constructing the route.
		/// </summary>
		internal static Route Create(
			HostID clientId, Address source, Address destination, Signals signal, Layers layer,
			Router router)
		{
			PriroraAssert.Assert(signal != Signals.None);
			PriroraAssert.Assert(router != null);

			PermissionsManager permMgr = NetManager.Instance.Permissions;

			var srcAddr = source;
			var dstAddr = destination;
			var clientAddr = new Address(clientId);
			var srcAuthAddr = permMgr.GetAuthenticatedAddress(srcAddr, clientAddr);
			var dstAuthAddr = permMgr.GetAuthenticatedAddress(dstAddr, clientAddr);

			// Layer is assigned in the object initializer, which runs after the constructor, so
			// ResetRuntimeState has already built Path before Layer is set.
			return new Route(clientId, srcAuthAddr, dstAuthAddr, signal) {Layer = layer};
		}

		#endregion
		#region Public Properties
		/// <summary>
		/// Orders 1 to 6 are the only serialized state; activity, ownership, init time, UID and
		/// path are all rebuilt or defaulted after deserialization.
		/// </summary>
		[DataMember(Order = 1)]
		public AuthenticatedAddress Source
		{
			get { return source; }
			private set { source = value; }
		}

		[DataMember(Order = 2)]
		public AuthenticatedAddress Destination
		{
			get { return destination; }
			private set { destination = value; }
		}

		[DataMember(Order = 3)]
		public HostID ClientID
		{
			get { return clientId; }
			private set { clientId = value; }
		}

		[DataMember(Order = 4)]
		public Signals RoutedSignal
		{
			get { return routedSignal; }
			private set { routedSignal = value; }
		}

		[DataMember(Order = 5)]
		public DateTime Timestamp
		{
			get { return timestamp; }
			private set { timestamp = value; }
		}

		[DataMember(Order = 6)]
		public Layers Layer
		{
			get { return layer; }
			private set { layer = value; }
		}

		public Route.Activity ActivityStatus
		{
			get { return activityStatus; }
			private set { activityStatus = value; }
		}

		public Route.Ownership OwnershipStatus
		{
			get { return ownershipStatus; }
			internal set { ownershipStatus = value; }
		}

		public DateTime? InitTimestamp
		{
			get { return initTimestamp; }
			private set { initTimestamp = value; }
		}

		public uint RuntimeUid
		{
			get { return runtimeUid; }
			internal set { runtimeUid = value; }
		}

		internal Path Path
		{
			get { return path; }
			private set { path = value; }
		}

		/// <summary>
		/// Yields an empty sequence rather than failing when the route has been deactivated and
		/// Path is null.
		/// </summary>
		internal IEnumerable<Stream> Streams => Path == null
			 ? Enumerable.Empty<Stream>()
			 : Path.Streams;

		/// <summary>
		/// Builds the copy through the parameterless constructor, so ResetRuntimeState does not run
		/// and no new UID, timestamp or path is generated; addresses and Path are deep-cloned, and
		/// a null Path stays null.
		/// </summary>
		public object DeepClone()
		{
			return new Route {
				ClientID = this.ClientID,
				RoutedSignal = this.RoutedSignal,
				Timestamp = this.Timestamp,
				ActivityStatus = this.ActivityStatus,
				OwnershipStatus = this.OwnershipStatus,
				Layer = this.Layer,
				Source = (AuthenticatedAddress)this.Source.DeepClone(),
				Destination = (AuthenticatedAddress)this.Destination.DeepClone(),
				Path = (Path)this.Path?.DeepClone(),
			};
		}
		#endregion
		#region Public Methods
		internal void ClearPath() { this.Path = null; }

		public override string ToString()
		{
			return new StringBuilder(256)
				.AppendFormat("[{0}][[{1}]->[{2}]][{3}][{4}][{5}][{6}]",
					ClientID, Source.Address, Destination.Address,
					RoutedSignal, ActivityStatus, OwnershipStatus, Layer
				)
				.ToString();
		}

		public string ToDecoratedString(DecoratedStringFlags flags = DecoratedStringFlags.Verbose)
		{
			var socketMgr = NetManager.Instance.Domains;
			var sb = new StringBuilder(256)
				.AppendFormat("[{0}][[{1}]->[{2}]][{3}][{4}][{5}][{6}]",
					socketMgr.Lookup(new Address(ClientID)),
					new DomainName(socketMgr.Lookup(Source.Address), true),
					new DomainName(socketMgr.Lookup(Destination.Address), true),
					RoutedSignal, ActivityStatus, OwnershipStatus, Layer
				);

			// Init time and path details are added only when the Callback flag is set.
			if (flags.HasBitFlag(DecoratedStringFlags.Callback))
			{
				// For example, flags set to Callback alone make forceNewline true, so the init
				// time starts on its own line; Callback together with Verbose keeps everything on
				// one line.
				bool forceNewline = !flags.HasBitFlag(DecoratedStringFlags.Verbose);
				if (InitTimestamp.HasValue)
				{
					if (forceNewline)
					{
						sb.AppendLine();
					}
					sb.Append(" Init time: ").Append(InitTimestamp.Value);
				}

				if (Path != null)
				{
					sb.Append("  ").Append(Path.ToDecoratedString(flags));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Compares only the serialized fields, so routes that differ only in activity, ownership,
		/// UID or path still count as equal. Timestamp comes from DateTime.Now at creation, so two
		/// separately created routes rarely match.
		/// </summary>
		public bool Equals(Route other)
		{
			if (other == null) { return false; }
			// Route does not overload ==, so this is a reference-equality shortcut.
			if (this == other) { return true; }
			return this.Timestamp == other.Timestamp
				&& this.ClientID == other.ClientID
				&& this.Source.Equals(other.Source)
				&& this.Destination.Equals(other.Destination)
				&& this.RoutedSignal == other.RoutedSignal
				&& this.Layer == other.Layer;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) { return false; }
			if (this.GetType() != obj.GetType()) { return false; }
			return Equals((Route)obj);
		}

		/// <summary>
		/// Mixes the same six fields that Equals compares, so equal routes always hash alike. The
		/// unchecked block lets the multiplication by 397 wrap around instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked {
				int hashCode = this.Timestamp.GetHashCode();
				hashCode = (hashCode * 397) ^ this.ClientID.GetHashCode();
				hashCode = (hashCode * 397) ^ this.Source.GetHashCode();
				hashCode = (hashCode * 397) ^ this.Destination.GetHashCode();
				hashCode = (hashCode * 397) ^ this.RoutedSignal.GetHashCode();
				hashCode = (hashCode * 397) ^ this.Layer.GetHashCode();
				return hashCode;
			}
		}
		#endregion
		#region Stuff that happens whenever (de-)serialised

		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			// The data-contract serializer does not run constructors, so this default applies
			// whenever the stream carries no Layer value.
			this.Layer = Layers.Unclassified_Controlled;
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// Runs after the members are read, so the serialized Timestamp is replaced by the
			// current time and a new Path and UID are created.
			ResetRuntimeState();
		}

		private void ResetRuntimeState()
		{
			// Set a fresh UID for this route
			lock (runtimeUidLock)
			{
				// The increment and the read happen under the lock, so each route gets a distinct
				// value.
				RuntimeUid = nextRuntimeUid++;
			}
			Timestamp = DateTime.Now;
			ActivityStatus = Route.Activity.Uninitialised;
			this.Path = new Path(RoutedSignal, Source.Address, Destination.Address);
		}
		#endregion

		#region Route Status Methods

		/// <summary>
		/// Initializes this object.
		/// </summary>
		/// <param name="router">The router.</param>
		internal Result TryInitialise(Router router)
		{
			// Only an Uninitialised route can be initialised. First the test-vector restrictions
			// are checked, then streams are configured. The first result that is not Ok is logged
			// and returned without changing any state.
			PriroraAssert.Assert(router != null);

			// Route must be uninitialised
			if (ActivityStatus != Route.Activity.Uninitialised)
			{
				return Result.InvalidRoute;
			}

			// Test vector
			Result tvStatus = Singleton<global::RoutingEngine.TestVector>.Instance.CheckRestrictions(this);
			// Streams are configured only if the restriction check passed.
			if (tvStatus == Result.Ok)
			{
				// Propagate to open streams
				tvStatus = router.RouteStreamer.ConfigureStreams(this);
			}
			if (tvStatus != Result.Ok)
			{
				router.Trace.TraceEvent(
					TraceEventType.Warning, 0, "Route.TryInitialise {0}: failed with {1}",
					ToDecoratedString(), tvStatus.ToDescription()
				);
				return tvStatus;
			}

			// From here on the call returns Ok even when the recomputed status is Suspended rather
			// than Active; that case is only traced as a warning.
			InitTimestamp = DateTime.Now;
			UpdateActivityStatus(router);
			TraceEventType tracelvl = Route.Activity.Active == ActivityStatus
				? TraceEventType.Information
				: TraceEventType.Warning;
			router.Trace.TraceEvent(
				tracelvl, 0, "Route.TryInitialise {0}: route status is {1}",
				ToDecoratedString(), ActivityStatus
			);

			return Result.Ok;
		}

		/// <summary>
		/// Deinitializes this object.
		/// </summary>
		/// <param name="router">The router.</param>
		internal Result TryDeinitialise(Router router)
		{
			// A route that is already Deactivated yields GeneralError, while a fresh one is a
			// no-op returning Ok. Unlike TryDeactivate, this keeps Path, so the recomputed status
			// depends on whatever streams the path still holds.
			PriroraAssert.Assert(router != null);

			// Nothing to do if route has deactivated already
			if (ActivityStatus == Activity.Deactivated)
			{
				return Result.GeneralError;
			}

			// Nothing to do if route is fresh
			if (ActivityStatus == Activity.Uninitialised)
			{
				return Result.Ok;
			}

			// Tell the router to close streams
			Result rc = router.RouteStreamer.ReleaseStreams(this);
			// A release failure is logged but does not stop the status update; the failing code is
			// still returned.
			if (rc != Result.Ok)
			{
				router.Trace.TraceEvent(
					TraceEventType.Warning, 0, "Route.TryDeinitialise {0}: failed with {1}",
					ToDecoratedString(), rc.ToDescription()
				);
			}

			UpdateActivityStatus(router);
			TraceEventType tracelvl = Route.Activity.Deactivated == ActivityStatus
				? TraceEventType.Information
				: TraceEventType.Warning;
			router.Trace.TraceEvent(
				tracelvl, 0, "Route.TryDeinitialise {0}: route status is {1}",
				ToDecoratedString(), ActivityStatus
			);

			return rc;
		}

		/// <summary>
		/// Deactivates this object.
		/// </summary>
		/// <param name="router">The router.</param>
		internal Result TryDeactivate(Router router)
		{
			// Both Uninitialised and Deactivated routes return Ok without touching streams.
			PriroraAssert.Assert(router != null);

			// Nothing to do if route is fresh or deactivated
			if (ActivityStatus == Route.Activity.Uninitialised
				|| ActivityStatus == Route.Activity.Deactivated)
			{
				return Result.Ok;
			}

			// Tell the router to close the route
			Result rc = router.RouteStreamer.ReleaseStreams(this);
			if (rc != Result.Ok)
			{
				router.Trace.TraceEvent(
					TraceEventType.Warning, 0, "Route.TryDeactivate {0}: failed with {1}",
					this, rc
				);
			}

			// Clearing the path before the update forces UpdateActivityStatus to report
			// Deactivated.
			ClearPath();
			UpdateActivityStatus(router);
			TraceEventType tracelvl = Route.Activity.Deactivated == ActivityStatus
				? TraceEventType.Information
				: TraceEventType.Warning;
			router.Trace.TraceEvent(
				tracelvl, 0, "Route.TryDeactivate {0}: route status is {1}",
				ToDecoratedString(), ActivityStatus
			);

			return rc;
		}

		/// <summary>
		/// Processes the address information and updates this route's activity status.
		/// </summary>
		/// <param name="router">Router handle.</param>
		internal Route.Activity UpdateActivityStatus(Router router)
		{
			// Decides the status in three steps: a null path means Deactivated, a path with no
			// streams means Uninitialised, and otherwise the status is Active if at least one
			// stream's node resolves to a domain that is not Destroyed, or Suspended if none does.
			PriroraAssert.Assert(router != null);

			var path = Path;
			if (path == null)
			{
				ActivityStatus = Route.Activity.Deactivated;
				return ActivityStatus;
			}

			// Snapshots the streams so that the count check and the domain query see the same set.
			var stms = path.Streams.ToArray();
			if (stms.Length == 0)
			{
				ActivityStatus = Route.Activity.Uninitialised;
				return ActivityStatus;
			}

			var domainsMgr = NetManager.Instance.Domains;
			var domains = stms.Select(stream => stream.NodeID)
				.Select(nodeId => new Address(nodeId))
				.Select(domainsMgr.GetDomain)
				.Where(domain => domain != null && domain.NetStatus != NetworkStatus.Destroyed);
			// For example, with two streams where one node has no domain and the other's domain is
			// Destroyed, no domain passes the filter and the route becomes Suspended.
			ActivityStatus = domains.Any() ? Route.Activity.Active : Route.Activity.Suspended;

			return ActivityStatus;
		}

		/// <summary>
		/// Returns whether this route uses the specified address.
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		public bool UsesAddress(Address address)
		{
			// A route without a path uses no address.
			return Path?.NestsHostAddress(address) ?? false;
		}
		#endregion
		#region Public Enums
		#region Activity Enum
		/// <summary>
		/// Uninitialised is 0, so it is also the default for an Activity field that has not been
		/// set.
		/// </summary>
		public enum Activity
		{
			Uninitialised = 0,
			Active = 1,
			Suspended = 2,
			Deactivated = 3,
		}
		#endregion
		#region Ownership Enum
		/// <summary>
		/// Owned is 0 and the constructor sets it explicitly; OwnershipStatus has an internal
		/// setter, so code elsewhere in the assembly can mark a route Orphaned.
		/// </summary>
		public enum Ownership
		{
			Owned = 0,
			Orphaned = 1,
		}
		#endregion
		#endregion
	}
}
