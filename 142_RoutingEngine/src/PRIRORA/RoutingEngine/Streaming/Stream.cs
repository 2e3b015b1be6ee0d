using System;
using System.ComponentModel.Composition;

using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>
    ///   Canonical representation of data stream.
    /// </summary>
    public abstract class Stream: IEquatable<Stream>, INetDecoratable, IDeepCloneable
    {
        #region Class-Specific Fields

        /// <summary>
        ///   The runtime uid of the next stream created.  Starts at 1.
        /// </summary>
        private static uint nextRuntimeUid = 1;

        /// <summary>
        ///   Locks nextRuntimeUid so that runtime uids are unique.
        /// </summary>
        private static readonly object UidLock = new object();

        /// <summary>
        ///   Server domain ID
        /// </summary>
        private readonly HostID serverId;

        /// <summary>
        ///   Synthesis node id
        /// </summary>
        private readonly HostID nodeId;

        /// <summary>
        ///   The stream signal to accompany this source and destination.
        /// </summary>
        private readonly Signals signalType;

        /// <summary>
        ///   Unique ID of this stream.
        /// </summary>
        private readonly uint runtimeUid;
        
        /// <summary>
        ///   The source that feeds this sourceSignal type.  
        /// </summary>
        /// <remarks> 
        ///   This and destination can reference the intended source/destination of a 
        ///   stream, as opposed to the actual source and destinations, which would be this
        ///   true source or any stream in the chain between. 
        /// </remarks>
        private readonly Address source;

        /// <summary>
        ///   The intended or final destination of data in this stream, 
        ///   regardless of what position in the stream chain this stream holds.
        /// </summary>
        private readonly Address destination;

        /// <summary>
        ///   The number of times this stream is currently required. 
        /// </summary>
        private short usageCount;

        #endregion

        /// <summary>
        ///   Creates a new Stream.
        /// </summary>
        /// <param name="serverId">
        ///   The server of the synthesis node that will process this stream.
        /// </param>
        /// <param name="nodeId">
        ///   The synthesis node that will process this stream.
        /// </param>
        /// <param name="signal">
        ///   The sourceSignal type of the data in this stream.
        /// </param>
        /// <param name="source">
        ///   Address of the original source of this data in the chain of streams ending in <paramref name="destination">this stream</paramref>.
        /// </param>
        /// <param name="destination">
        ///   Address of the final destination of this data in this stream.  This may not be the next link in the chain - or may
        ///   even be anywhere down the chain in the future.
        /// </param>
        protected Stream(HostID serverId, HostID nodeId, Signals signal, Address source, Address destination)
        {
            this.serverId = serverId;
            this.nodeId = nodeId;
            this.signalType = signal;
            this.source = source;
            this.destination = destination;

            // The counter is static and shared by every stream on every thread, so the lock keeps
            // two constructors from taking the same uid. The uint increment is unchecked by
            // default, so it wraps to 0 after 4294967295 creations.
            lock (UidLock)
            {
                runtimeUid = nextRuntimeUid++;
            }
        }

        public HostID ServerId
        {
            get
            {
                return serverId;
            }
        }

        public HostID NodeID
        {
            get
            {
                return nodeId;
            }
        }

        public Signals Signal
        {
            get
            {
                return signalType;
            }
        }

        /// <summary>
        ///   Gets the original source of this stream.
        /// </summary>
        public Address Source
        {
            get
            {
                return source;
            }
        }

        /// <summary>
        ///   Gets the ultimate destination of this stream.
        /// </summary>
        public Address Destination
        {
            get
            {
                return destination;
            }
        }

        /// <summary>
        ///   Gets the unique runtime uid for this stream.
        /// </summary>
        public uint RuntimeUid
        {
            get
            {
                return runtimeUid;
            }
        }

        /// <summary>
        ///   Gets or sets the number of times this stream has been requested and delivered.
        /// </summary>
        /// <remarks>
        ///   This is here instead of in StreamingNode because we might want to implement a kind of unique mask thing so that we can tell 
        ///   who is a source of a stream, so that we can properly handle subscriptions to the stream on terminal shutdown,
        ///   for instance
        /// </remarks>
        public short UsageCount
        {
            get
            {
                return this.usageCount;
            }

            private set
            {
                this.usageCount = value;
            }
        }

        /// <summary>
        ///   Increments the stream usage count.
        /// </summary>
        /// <returns> True if successful, false otherwise. </returns>
        /// <remarks>  
        ///   Must be wrapped in a streamingRouteTable lock (see StreamingRouteTable for details) to ensure that everything is actually totally 
        ///   multithread-safe, even for things like threadA:start() -->stop() out-of-order stuff because it really is multithreaded)
        /// </remarks>
        internal bool IncrementUsage()
        {
            // There is no upper bound check here. Callers must hold the route table lock described
            // above.
            this.UsageCount++;
            
            return true;
        }

        /// <summary>
        ///   Decrements the stream usage count.
        /// </summary>
        /// <returns> True if successful, false otherwise. </returns>
        /// <remarks>  
        ///   Must be wrapped in a streamingRouteTable lock (see StreamingRouteTable for details) to ensure that everything is actually totally 
        ///   multithread-safe, even for things like threadA:start() -->stop() out-of-order stuff because it really is multithreaded)
        /// </remarks>
        internal bool DecrementUsage()
        {
            // The count never goes below zero. A decrement at zero leaves it unchanged and reports
            // false.
            if (this.UsageCount == 0)
            {
                return false;
            }

            this.UsageCount--;

            return true;
        }

        #region IEquatable Members

        /// <summary>
        ///   Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if the current object is equal to the <paramref
        ///    name="other" /> parameter; otherwise, <see langword="false" />.
        /// </returns>
        /// <param name="other"> An object to compare with this object. </param>
        public bool Equals(Stream other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Runtime uid, usage count and feed links are not part of equality. Two separately
            // built streams with the same server, node, signal, source and destination compare
            // equal, and so does any HashSet lookup keyed on them.
            return other.ServerId.Equals(ServerId) 
                && other.NodeID.Equals(NodeID) 
                && other.Signal == Signal 
                && other.Source == Source
                && other.Destination == Destination;
        }

        #endregion

        #region Overrides of Object

        /// <summary>
        ///   Determines whether two object instances are equal.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if the specified object  is equal to the current object;
        ///    otherwise, <see langword="false" />.
        /// </returns>
        /// <param name="left"> The left. </param>
        /// <param name="right"> The right. </param>
        public static bool operator ==(Stream left, Stream right)
        {
            // A null left operand is equal only to a null right operand. Otherwise Equals handles
            // a null right.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        ///   Determines whether two object instances are not equal.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if <paramref name="left" /> and <paramref
        ///    name="right" /> do not denote the same object; otherwise, <see
        ///    langword="false" />.
        /// </returns>
        /// <param name="left"> The left. </param>
        /// <param name="right"> The right. </param>
        public static bool operator !=(Stream left, Stream right)
        {
            return !(left == right);
        }

        /// <summary>
        ///   Determines whether the specified <see cref="T:System.Object" /> is equal to
        ///    the current <see cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if the specified <see cref="T:System.Object" /> is
        ///    equal to the current <see cref="T:System.Object" />; otherwise, <see
        ///    langword="false" />.
        /// </returns>
        /// <param name="other"> The <see cref="T:System.Object" /> to compare with the
        ///    current <see cref="T:System.Object" />. </param>
        /// <filterpriority> 2 </filterpriority>
        public override bool Equals(object other)
        {
            return this.Equals(other as Stream);
        }

        /// <summary>
        ///   Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        ///   A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        /// <filterpriority> 2 </filterpriority>
        public override int GetHashCode()
        {
            unchecked
            {
                // The hash uses the same five fields as Equals, so equal streams always hash
                // alike. The multiply by 397 under unchecked is allowed to overflow.
                var hash = serverId.GetHashCode();
                hash = (hash * 397) ^ nodeId.GetHashCode();
                hash = (hash * 397) ^ signalType.GetHashCode();
                hash = (hash * 397) ^ source.GetHashCode();

                return (hash * 397) ^ destination.GetHashCode();
            }
        }

        /// <summary>
        ///   Returns a <see cref="T:System.String" /> that represents the current <see
        ///    cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        ///   A <see cref="T:System.String" /> that represents the current <see
        ///    cref="T:System.Object" />.
        /// </returns>
        /// <filterpriority> 2 </filterpriority>
        public override string ToString()
        {
            // Only the node and the signal are printed, so distinct streams on the same node and
            // signal look identical in traces.
            return
                new System.Text.StringBuilder("[")
                    .Append(NodeID)
                    .Append("][")
                    .Append(signalType)
                    .Append("]")
                    .ToString();
        }

        /// <summary>
        ///   Returns a decorated string that represents the current <see cref="T:Stream" />.
        /// </summary>
        /// <returns>
        ///   A <see cref="T:System.String" /> that represents the current <see
        ///    cref="T:Stream" />.
        /// </returns>
        public virtual string ToDecoratedString(DecoratedStringFlags flags)
        {
            // The name comes from the process-wide NetManager domain lookup on the node address.
            var nodeName = NetManager.Instance.Domains.Lookup(new Address(NodeID));
            return string.Format("Node {0} streams {1}", nodeName, this.Signal);
        }
        #endregion Overrides of Object

        #region IDeepCloneable Members

        /// <summary>
        ///   Creates a deep clone of the current StackObject instance.
        /// </summary>
        /// <returns> A deep clone of the current StackObject instance. </returns>
        public abstract object DeepClone();

        #endregion
    }

    /// <summary>
    ///   OriginStream implementation.
    /// </summary>
    public class OriginStream : Stream, IStreamsOut, IEquatable<OriginStream>
    {
        /// <summary>
        ///   The target of this stream.
        /// </summary>
        private readonly TerminalSpecifier tx;

        /// <summary>
        ///   The destination of this stream.
        /// </summary>
        private IStreamsIn destination;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OriginStream" /> class.
        /// </summary>
        /// <param name="serverId">
        ///   The server the synthesis node is on.
        /// </param>
        /// <param name="signal">
        ///   The sourceSignal type of the data in this stream.
        /// </param>
        /// <param name="txProfile">
        ///   The TerminalSpecifier that collates this source node and sourceSignal type.
        /// </param>
        public OriginStream(HostID serverId, Signals signal, TerminalSpecifier txProfile)
            : this(serverId, signal, txProfile, Address.FullyMasked)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OriginStream" /> class.
        /// </summary>
        /// <param name="serverId">
        ///   The server the synthesis node is on.
        /// </param>
        /// <param name="signal"> The sourceSignal type of the data in this stream. </param>
        /// <param name="txProfile">
        ///   The TerminalSpecifier that collates this source node and sourceSignal type.
        /// </param>
        /// <param name="remoteDestination">
        ///   Destination that data in this stream is heading to eventually.
        /// </param>
        public OriginStream(
            HostID serverId,
            Signals signal,
            TerminalSpecifier txProfile,
            Address remoteDestination)
            : base(serverId, txProfile.Terminal.HostID, signal, txProfile.Address, remoteDestination)
        {
            // The base node ID is the host of the transmit terminal and the base source is the
            // transmit address. The short constructor uses Address.FullyMasked as the destination.
            this.tx = txProfile;
        }

        /// <summary>
        ///   Gets the source terminal of this stream, i.e. the host critical resource where data is originating.
        /// </summary>
        public TerminalSpecifier Tx
        {
            get
            {
                return this.tx;
            }
        }

        /// <summary>
        /// This link can be changed at any time and is not part of equality or the hash.
        /// </summary>
        public IStreamsIn StreamToFeed
        {
            get
            {
                return destination;
            }
            set
            {
                destination = value;
            }
        }

        #region IEquatable Members

        /// <summary>
        ///   Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if the current object is equal to the <paramref
        ///    name="other" /> parameter; otherwise, <see langword="false" />.
        /// </returns>
        /// <param name="other"> An object to compare with this object. </param>
        public bool Equals(OriginStream other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // On top of the base fields, an origin stream must also match on Tx.
            return base.Equals(other) && Tx.Equals(other.Tx);
        }

        #endregion

        #region Overrides of Object

        /// <summary>
        ///   Determines whether two object instances are equal.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if the specified object  is equal to the current object;
        ///    otherwise, <see langword="false" />.
        /// </returns>
        /// <param name="left"> The left. </param>
        /// <param name="right"> The right. </param>
        public static bool operator ==(OriginStream left, OriginStream right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        ///   Determines whether two object instances are not equal.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if <paramref name="left" /> and <paramref
        ///    name="right" /> do not denote the same object; otherwise, <see
        ///    langword="false" />.
        /// </returns>
        /// <param name="left"> The left. </param>
        /// <param name="right"> The right. </param>
        public static bool operator !=(OriginStream left, OriginStream right)
        {
            return !(left == right);
        }

        /// <summary>
        ///   Determines whether the specified <see cref="T:System.Object" /> is equal to
        ///    the current <see cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        ///   <see langword="true" /> if the specified <see cref="T:System.Object" /> is
        ///    equal to the current <see cref="T:System.Object" />; otherwise, <see
        ///    langword="false" />.
        /// </returns>
        /// <param name="obj"> The <see cref="T:System.Object" /> to compare with the
        ///    current <see cref="T:System.Object" />. </param>
        /// <filterpriority> 2 </filterpriority>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as OriginStream);
        }

        /// <summary>
        ///   Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        ///   A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        /// <filterpriority> 2 </filterpriority>
        public override int GetHashCode()
        {
            unchecked
            {
                // Tx is folded into the base hash, so equal origin streams still hash alike.
                return (base.GetHashCode() * 397) ^ this.Tx.GetHashCode();
            }
        }

        /// <summary>
        ///   Returns a <see cref="T:System.String" /> that represents the current <see
        ///    cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        ///   A <see cref="T:System.String" /> that represents the current <see
        ///    cref="T:System.Object" />.
        /// </returns>
        /// <filterpriority> 2 </filterpriority>
        public override string ToString()
        {
            return
                new System.Text.StringBuilder(base.ToString())
                    .Append("[")
                    .Append(this.Source)
                    .Append("->")
                    .Append(this.Tx)
                    .Append("]")
                    .ToString();
        }

        /// <summary>
        ///   Returns a decorated string that represents the current <see cref="T:OriginStream" />.
        /// </summary>
        /// <returns>
        ///   A <see cref="T:System.String" /> that represents the current <see
        ///    cref="T:OriginStream" />.
        /// </returns>
        public override string ToDecoratedString(DecoratedStringFlags flags)
        {
            var baseString = base.ToDecoratedString(flags);
            var address = NetManager.Instance.Domains.Lookup(Source);
            return string.Format("{0} from {1} to {2}", baseString, address, Tx.ToDecoratedString(flags));
        }
        #endregion Overrides of Object

        #region IDeepCloneable Members

        /// <summary>
        ///   Creates a deep clone of the current StackObject instance.
        /// </summary>
        /// <returns> A deep clone of the current StackObject instance. </returns>
        public override object DeepClone()
        {
            // MemberwiseClone copies every field, so the clone keeps the same runtime uid, usage
            // count, Tx and StreamToFeed references.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
