/*
 * Defines a stream that stays inside one streaming node, constructed from the same server id, node
 * id, signal and local source and destination addresses that the base Stream takes. Equality and
 * hashing are taken wholly from Stream, so two internal streams are equal exactly when their base
 * parts are. The typed operators and object.Equals all lead into the typed Equals. The text forms
 * add the source and destination, either as raw addresses or resolved through NetManager's domain
 * lookup.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.IONet;

namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>Class defining a stream as being used internally by a streaming node.</summary>
    [DataContract]
    public class InternalStream : Stream, IEquatable<InternalStream>
    {
        public InternalStream(HostID serverId, HostID nodeId, Signals signal, Address localSource,
            Address localDestination)
            : base(serverId, nodeId, signal, localSource, localDestination)
        {
        }

        public bool Equals(InternalStream other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return base.Equals(other);
        }

        /// <summary>
        /// A null left operand is handled here, because calling Equals on it would throw; two nulls
        /// compare equal.
        /// </summary>
        public static bool operator ==(InternalStream left, InternalStream right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(InternalStream left, InternalStream right)
        {
            return !(left == right);
        }

        public override bool Equals(object other)
        {
            return Equals(other as InternalStream);
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode());
        }

        public override string ToString()
        {
            return new StringBuilder(base.ToString())
                .Append("[")
                .Append(Source)
                .Append("->")
                .Append(Destination)
                .Append("]")
                .ToString();
        }

        public override string ToDecoratedString(DecoratedStringFlags flags)
        {
            var extDescriptor = base.ToDecoratedString(flags);
            var origin = NetManager.Instance.Domains.Lookup(Source);
            var destination = NetManager.Instance.Domains.Lookup(Destination);
            return $"{extDescriptor} from {origin} to {destination}";
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so reference-typed fields are shared with the
        /// clone.
        /// </summary>
        public override object DeepClone()
        {
            return MemberwiseClone();
        }
    }
}
