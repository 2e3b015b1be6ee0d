using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static PRIRORA.IONet.DecoratedStringFlags;

namespace PRIRORA.RoutingEngine {
    #region AddressedRoutesSpecifier ------------------------------------------
    /// <summary>Defines proposed routes between source and destination addresses, including layer and behaviour.</summary>
    public class AddressedRoutesSpecifier : INetDecoratable {
        #region Constants
        private static readonly SeverityTraceSource Trace = RoutingTraceSource.Trace;

        /// <summary>Default layer a new AddressedRoutesSpecifier object uses.</summary>
        public const Layers DefaultLayer = Layers.TransportLocal;

        private static readonly HostID DefaultHostId = HostID.Default;
        #endregion

        #region Constructors
        /// <summary>Constructs a RoutingDescriptor from the given parameters using the current default values.</summary>
        /// <param name="                 source">Source address to accept.</param>
        /// <param name="            destination">Destination address to accept.</param>
        public AddressedRoutesSpecifier(Address source, Address destination)
            : this(new[] { source }, new[] { destination }) {
            // Single-address routes reject fully masked addresses; the sequence constructor
            // performs no such check.
            PriroraAssert.Assert(!source.IsFullyMasked);
            PriroraAssert.Assert(!destination.IsFullyMasked);
        }

        /// <summary>Constructs a RoutingDescriptor from the given parameters using the current default values.</summary>
        /// <param name="              sources">Source addresses to accept.</param>
        /// <param name="         destinations">Destination addresses to accept.</param>
        public AddressedRoutesSpecifier(IEnumerable<Address> sources, IEnumerable<Address> destinations)
        {
            PriroraAssert.Assert(sources != null);
            PriroraAssert.Assert(destinations != null);
            // The sequences are copied into arrays, so later changes to the caller's collections
            // do not alter this specifier.
            this.Sources = sources.ToArray();
            this.Destinations = destinations.ToArray();
            // Starts unset so that ValidateInContext can substitute the local host id on first
            // validation.
            _clientId = DefaultHostId;
            this.Layer = DefaultLayer;
        }
        #endregion

        #region Properties
        /// <summary>Gets or sets the acceptable source addresses for proposed paths.</summary>
        public Address[] Sources {
            get;
            private set;
        }

        /// <summary>Gets or sets the acceptable destination addresses for proposed paths.</summary>
        public Address[] Destinations {
            get;
            private set;
        }

        /// <summary>Gets or sets the identifier of the requesting host.</summary>
        public HostID ClientId {
            get => _clientId;
            set => _clientId = value;
        }
        private HostID _clientId;

        /// <summary>Gets or sets the layer the streams should work on.</summary>
        public Layers Layer {
            get;
            set;
        }

        /// <summary>Gets or sets the behaviour items of the match.</summary>
        public RoutingBehaviour Behaviour {
            get;
            set;
        }
        #endregion

        #region Methods
        /// <summary>Validates the descriptor in the current context, i.e. whether all its addresses, use and things are possible.</summary>
        /// <returns>The result.</returns>
        public Result ValidateInContext() {
            var dm = NetManager.Instance.Domains;

            // An unset client id is filled in with the local host id, so this check has a side
            // effect: after one call, ClientId is always set and later calls take the domain
            // lookup branch instead.
            if (!ClientId.IsSet) {
                ClientId = NetManager.Instance.LocalId;
                Trace.TraceEvent(TraceEventType.Verbose, 0, "Implicitly using local host {0} as routing client.", ClientId);
            } else if (dm.GetDomain(new Address(ClientId)) == null) {
                return Result.UnknownClient;
            }

            // The first source with no domain stops the check; an empty Sources array passes,
            // since Any is false on an empty sequence.
            if (Sources.Any(src => dm.GetDomain(src) == null)) {
                return Result.UnknownSource;
            }

            // Destinations are checked only after all sources resolved, so UnknownDestination
            // implies every source is known. An empty array passes.
            if (Destinations.Any(dest => dm.GetDomain(dest) == null)) {
                return Result.UnknownDestination;
            }

            return Result.Ok;
        }

        private string Describe(Func<Address, string> resolver, DecoratedStringFlags flags) {
            PriroraAssert.Assert(resolver != null);
            // Joins the resolved addresses with single spaces; an empty array yields whatever
            // AsString returns for an empty sequence.
            Func<Address[], string> descr = a => a.Select(resolver).AsString(false, true, " ", null, null);
            var ret = new System.Text.StringBuilder("Addressed routes specifier ")
                .Append("[sources: ").Append(descr(Sources)).Append("]")
                .Append("[dests: ").Append(descr(Destinations)).Append("]")
                .Append("[client: ").Append(resolver(new Address(ClientId))).Append("]");
            // Layer and behaviour are appended only when AdditionalInformation is requested, so
            // ToString never shows them.
            if (flags.HasBitFlag(AdditionalInformation)) {
                ret
                    .Append("[layer: ").Append(Layer).Append("]")
                    .Append("[replace: ").Append(Behaviour.ReplaceMode).Append("]")
                    .Append("[failure policy: ").Append(Behaviour.FailurePolicy).Append("]");
            }
            return ret.ToString();
        }
        #endregion

        #region INetDecoratable implementation
        /// <summary>Gets a human readable string describing the current state of the instance.</summary>
        /// <returns>A string with the current data of the object.</returns>
        public override string ToString() {
            return Describe(a => a.ToString(), default);
        }

        /// <summary>Returns a human readable string describing the current state of the instance adding the specified flags.</summary>
        /// <param name="flags">Flags to be added to the resulting string; <see cref="DecoratedStringFlags" />.</param>
        /// <returns>A string with the current data of the object.</returns>
        public string ToDecoratedString(DecoratedStringFlags flags = default(DecoratedStringFlags)) {
            return Describe(a => DecorateAddress(flags, a), flags);
        }

        private static string DecorateAddress(DecoratedStringFlags flags, Address a) {
            var adr = a.ToDecoratedString(flags);
            // Without MultilineList each address gets its own line prefix; with it the address is
            // returned unchanged.
            return !flags.HasBitFlag(MultilineList) ? $"\n {adr}" : adr;
        }
        #endregion
    }
    #endregion

    #region LocalClientRoutesUnmaker ------------------------------------------
    /// <summary>Provides managed route unmaking related actions one would like the locally active routing client to perform.</summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class LocalClientRoutesUnmaker {
        #region Shared data
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("RoutingEngine.LocalClientRoutesUnmaker", SourceLevels.Information);
        private readonly object _syncActivity = new object();
        private int _activity;
        private readonly Router _rootManager;
        private readonly HostID _localClientId;
        #endregion data

        #region Internal constructors
        /// <summary>MEF constructor.</summary>
        /// <param name="rootManager">The root manager.</param>
        /// <param name="routingClient">The routing client.</param>
        [ImportingConstructor]
        private LocalClientRoutesUnmaker(Router rootManager, IRoutingClient routingClient) {
            _rootManager = rootManager;
            _localClientId = routingClient.ClientId;
        }

        #endregion

        #region Methods
        /// <summary>Unmakes all routes belonging to the local routing client.</summary>
        public void UnmakeAllRoutes() {
            var activity = NextActivityId();
            var count = RouteDatabase.Instance.GetRoutesOfClient(NetManager.Instance.LocalId).Length;
            Trace.TraceEvent(TraceEventType.Information, activity, "Starting to unmake all routes belonging to the local routing client (current: {0}).", count);
            // The routes are counted before and after disposal only for the trace. The count uses
            // the local host id, while disposal uses the client id taken at construction.
            _rootManager.RoutingServer.UnmakeAllRoutesOfClient(_localClientId, nameof(UnmakeAllRoutes));
            count = RouteDatabase.Instance.GetRoutesOfClient(NetManager.Instance.LocalId).Length;
            Trace.TraceEvent(TraceEventType.Information, activity, "Finished unmaking all routes belonging to the local routing client (current: {0}).", count);
        }

        /// <summary>Unmakes all routes belonging to the local routing client within the domain of the given address.</summary>
        /// <param name="scopeAddress">Address of the domain to work in.</param>
        /// <param name="reportFailuresAction">Action receiving failure reports.</param>
        public void UnmakeAllRoutesWithinDomain(Address scopeAddress, Action<string> reportFailuresAction) {
            PriroraAssert.Assert(reportFailuresAction != null, "reportFailuresAction != null");
            var activity = NextActivityId();
            var domain = NetManager.Instance.Domains.Lookup(scopeAddress);
            // An address outside every known domain is rejected before any route is touched.
            if (domain == null) {
                throw new ArgumentException("Provided address does not resolve to a valid domain", nameof(scopeAddress));
            }
            Trace.TraceEvent(TraceEventType.Information, activity, "Starting to unmake all routes belonging to the local routing client within {0}.", domain);
            // The routing server reports failures through the callback rather than by throwing,
            // which is why the callback is asserted non-null.
            _rootManager.RoutingServer.UnmakeAllRoutesOfClientWithinDomain(_localClientId, scopeAddress, reportFailuresAction, nameof(UnmakeAllRoutesWithinDomain));
            Trace.TraceEvent(TraceEventType.Information, activity, "Finished unmaking all routes belonging to the local routing client within {0}.", domain);
        }

        /// <summary>Drops all routes of the local routing client that leave or enter the local host.</summary>
        public void DropExternalRoutes() {
            var activity = NextActivityId();
            // The selection is materialised before DropRoutes so the set that is dropped is the
            // same one that was counted.
            var routes = RouteDatabase.Instance.GetRoutesOfClient(_localClientId).Where(IsExternal).ToArray();
            Trace.TraceEvent(TraceEventType.Information, activity, "Starting to drop all external routes belonging to the local routing client (current: {0}).", routes.Length);
            _rootManager.RoutingServer.DropRoutes(routes, nameof(DropExternalRoutes));
            // Re-queried after dropping, so the finishing trace shows how many external routes
            // remain.
            routes = RouteDatabase.Instance.GetRoutesOfClient(_localClientId).Where(IsExternal).ToArray();
            Trace.TraceEvent(TraceEventType.Information, activity, "Finished dropping all external routes belonging to the local routing client (current: {0}).", routes.Length);
        }
        #endregion

        #region helpers
        /// <summary>Gets an inner sequence number.</summary>
        /// <returns>The sequence number the calling task has assigned to it.</returns>
        private int NextActivityId() {
            // The lock makes the increment atomic so concurrent callers get distinct activity ids;
            // for example, two calls starting with _activity at 5 return 5 and 6.
            int ret;
            lock (_syncActivity) {
                ret = _activity++;
            }
            return ret;
        }

        /// <summary>
        /// A route is internal only when both its source and destination host equal the local
        /// client id; everything else, including routes that merely end on this host, counts as
        /// external.
        /// </summary>
        private bool IsExternal(Route route) {
            if (route.Source.Address.HostID.Equals(_localClientId)) {
                return !route.Destination.Address.HostID.Equals(_localClientId);
            }
            return true;
        }
        #endregion
    }
    #endregion

    public class Path : IEquatable<Path>, INetDecoratable, IDeepCloneable {
        private readonly SynchronizedList<Stream> _streams = new SynchronizedList<Stream>();

        #region Constructors
        public Path(Signals carriedSignal, Address startsAt, Address finishesAt) {
            Signal = carriedSignal;
            Source = startsAt;
            Destination = finishesAt;
        }

        private Path() {}
        #endregion

        #region Properties
        public Signals Signal {
            get;
        }

        public Address Source {
            get;
        }

        public Address Destination {
            get;
        }

        public IEnumerable<Stream> Streams => _streams;

        /// <summary>
        /// Compares host ids only, so addresses that differ within the same host still form an
        /// internal path.
        /// </summary>
        public bool IsInternal => Source.HostID == Destination.HostID;
        #endregion

        #region Methods
        internal void SetContents(IEnumerable<Stream> newStreams) {
            PriroraAssert.Assert(newStreams != null);
            _streams.SetContents(newStreams);
        }

        internal void Clear() {
            _streams.Clear();
        }

        public object DeepClone() {
            Path ret = new Path(Signal, Source, Destination);
            // The clone receives deep copies of the streams, so changing a stream in the clone
            // does not affect this path.
            ret._streams.AddRange(_streams.DeepClones());
            return ret;
        }

        internal bool NestsHostAddress(Address addr) {
            if (addr.EqualsOrNests(Source) || addr.EqualsOrNests(Destination)) {
                return true;
            }
            // A path also nests the address if any stream's endpoints, node, or matcher-resolved
            // usage match it; the path's own endpoints are checked first as the cheaper test.
            return _streams.Any(str => addr.EqualsOrNests(str.Source) || addr.EqualsOrNests(str.Destination) || addr.Equals(new Address(str.NodeID)) || StreamToAddressMatcher.UsesAddress(str, addr));
        }
        #endregion

        public string ToDecoratedString(DecoratedStringFlags flags) {
            var ret = new System.Text.StringBuilder()
                .Append(Signal)
                .Append(" from '").Append(NetManager.Instance.Domains.Lookup(Source))
                .Append("' to '").Append(NetManager.Instance.Domains.Lookup(Destination)).Append("'");
            if (IsInternal) {
                ret.Append("' [internal]");
            }
            if (flags.HasBitFlag(AdditionalInformation)) {
                var addBreaks = flags.HasBitFlag(MultilineList);
                // Without MultilineList each stream starts on a new line; with it the streams are
                // only tab-separated.
                _streams.ForEach(s => {
                    if (!addBreaks) {
                        ret.AppendLine();
                    }
                    ret.Append("\t" + s.ToDecoratedString(flags) + " ");
                });
            }

            return ret.ToString();
        }

        public override string ToString() {
            var ret = new System.Text.StringBuilder("[").Append(Signal).Append("]");
            if (IsInternal) {
                ret.Append("[internal]");
            }
            ret.Append("[").Append(Source).Append("->").Append(Destination).Append("]");
            return ret.ToString();
        }

        #region IEquatable
        /// <inheritdoc />
        public bool Equals(Path other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // Equality ignores the carried streams, so two paths with the same endpoints and
            // signal are equal regardless of what they carry. GetHashCode uses the same three
            // fields.
            return Source == other.Source && Destination == other.Destination && Signal == other.Signal;
        }

        /// <summary>Checks two paths for equality.</summary>
        /// <param name="left"> The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        ///   <see langword="true"/> if the two objects are equal according to carried signal, source and destination; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool operator ==(Path left, Path right) {
            // Two nulls compare equal, and a null left operand equals only a null right operand.
            if (ReferenceEquals(left, null)) {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        /// <summary>Checks two paths for inequality.</summary>
        /// <param name="left"> The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>
        ///   <see langword="true"/> if the two paths differ in carried signal, source or destination; otherwise, returns <see langword="false"/>.
        /// </returns>
        public static bool operator !=(Path left, Path right) {
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) {
            return Equals(obj as Path);
        }

        /// <inheritdoc />
        public override int GetHashCode() {
            unchecked {
                // Combines the three fields used by Equals, multiplying by 397 between each;
                // unchecked lets the products wrap on overflow instead of throwing.
                var hashCode = Source.GetHashCode();
                hashCode = (hashCode * 397) ^ Destination.GetHashCode();
                hashCode = (hashCode * 397) ^ Signal.GetHashCode();
                return hashCode;
            }
        }
        #endregion
    }

}
