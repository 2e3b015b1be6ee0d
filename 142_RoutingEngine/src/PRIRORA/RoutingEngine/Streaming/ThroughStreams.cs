/*
 * Defines the two kinds of receiving stream that a path links together. ThroughStream passes a
 * signal from an rx terminal port to a tx port on the same host, so it can both receive and feed.
 * TerminalStream only receives, ending at an rx port. Each keeps its feeder behind the explicit
 * IStreamsIn.FeedingStream property, which the decorated text shows when IncludeChildStreams is
 * set. Equality adds the terminal specifiers to the base Stream comparison, and the hash codes mix
 * in the same fields so that equal streams hash alike.
 */
using System;
using System.Text;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Streaming
{
    public class ThroughStream : Stream, IStreamsIn, IStreamsOut, IEquatable<ThroughStream>
    {
        private IStreamsOut feedingStream;
        private readonly TerminalSpecifier rxProfile;
        private readonly TerminalSpecifier txProfile;

        /// <summary>
        /// The node id and both local addresses come from the profiles: the node is the rx
        /// terminal's host, the source is the rx address and the destination is the tx address.
        /// </summary>
        public ThroughStream(HostID serverId, Signals signal, TerminalSpecifier rxProfile, TerminalSpecifier txProfile)
            : base(serverId, rxProfile.Terminal.HostID, signal, rxProfile.Address, txProfile.Address)
        {
            // A through stream must stay on one host; when the rx and tx hosts differ it throws,
            // and the profile fields are never set.
            if (rxProfile.Terminal.HostID != txProfile.Terminal.HostID)
            {
                throw new ArgumentException("Host ID of tx port does not match that of the rx port.", "txProfile");
            }

            this.rxProfile = rxProfile;
            this.txProfile = txProfile;
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IStreamsIn reference; whatever links
        /// the streams sets it.
        /// </summary>
        IStreamsOut IStreamsIn.FeedingStream
        {
            get => feedingStream;
            set => feedingStream = value;
        }

        public TerminalSpecifier Rx => rxProfile;

        public TerminalSpecifier Tx => txProfile;

        public bool Equals(ThroughStream other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equal only when the base parts and both specifiers match; TerminalSpecifier compares
            // terminal, slot, protocol and address.
            return base.Equals(other) && Rx.Equals(other.Rx) && Tx.Equals(other.Tx);
        }

        public static bool operator ==(ThroughStream left, ThroughStream right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(ThroughStream left, ThroughStream right)
        {
            return !(left == right);
        }

        public override bool Equals(object other)
        {
            return Equals(other as ThroughStream);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field is mixed in by multiplying by 397 and then XOR-ing; unchecked lets
                // the multiplication wrap instead of throwing on overflow.
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ Rx.GetHashCode();
                hashCode = (hashCode * 397) ^ Tx.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString()
        {
            return new StringBuilder(base.ToString())
                .Append("[")
                .Append(Rx)
                .Append("->")
                .Append(Tx)
                .Append("]")
                .ToString();
        }

        public override string ToDecoratedString(DecoratedStringFlags flags)
        {
            var descriptor = new StringBuilder(base.ToDecoratedString(flags))
                .Append(" from ")
                .Append(Rx.ToDecoratedString(flags))
                .Append(" to ")
                .Append(Tx.ToDecoratedString(flags));

            if (flags.HasBitFlag(DecoratedStringFlags.IncludeChildStreams))
            {
                // The feeder is described with the Defaults flags, not the caller's flags. When
                // there is no feeder, or the feeder is not a Stream, "none" is printed.
                string feedSource = (feedingStream as Stream)?.ToDecoratedString(DecoratedStringFlags.Defaults) ?? "none";
                descriptor.Append("[fed by: ").Append(feedSource).Append("]");
            }

            return descriptor.ToString();
        }

        /// <summary>
        /// Shallow copy: the clone shares the specifiers and the feeder reference with the
        /// original.
        /// </summary>
        public override object DeepClone()
        {
            return MemberwiseClone();
        }
    }

    public class TerminalStream : Stream, IStreamsIn, IEquatable<TerminalStream>
    {
        private IStreamsOut feedingStream;
        private readonly TerminalSpecifier rxProfile;

        /// <summary>
        /// When no remote source is known, the source is Address.FullyMasked.
        /// </summary>
        public TerminalStream(HostID serverId, Signals signal, TerminalSpecifier rxProfile) :
            this(serverId, signal, rxProfile, Address.FullyMasked)
        {
        }

        /// <summary>
        /// The source is the remote address and the destination is the rx port's address; the node
        /// is the rx terminal's host.
        /// </summary>
        public TerminalStream(HostID serverId, Signals signal, TerminalSpecifier rxProfile, Address remoteSource) :
            base(serverId, rxProfile.Terminal.HostID, signal, remoteSource, rxProfile.Address)
        {
            this.rxProfile = rxProfile;
        }

        IStreamsOut IStreamsIn.FeedingStream
        {
            get => feedingStream;
            set => feedingStream = value;
        }

        public TerminalSpecifier Rx => rxProfile;

        public bool Equals(TerminalStream other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return base.Equals(other) && Rx.Equals(other.Rx);
        }

        public static bool operator ==(TerminalStream left, TerminalStream right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(TerminalStream left, TerminalStream right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TerminalStream);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ Rx.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString()
        {
            // Shows the rx specifier followed by the destination address, since a terminal stream
            // has no tx specifier.
            return new StringBuilder(base.ToString())
                .Append("[")
                .Append(Rx)
                .Append("->")
                .Append(Destination)
                .Append("]")
                .ToString();
        }

        public override string ToDecoratedString(DecoratedStringFlags flags)
        {
            var descriptor = new StringBuilder(base.ToDecoratedString(flags))
                .Append(" from ")
                .Append(Rx.ToDecoratedString(flags))
                .Append(" to ")
                .Append(NetManager.Instance.Domains.Lookup(Destination));

            if (flags.HasBitFlag(DecoratedStringFlags.IncludeChildStreams))
            {
                string feedSource = (feedingStream as Stream)?.ToDecoratedString(DecoratedStringFlags.Defaults) ?? "none";
                descriptor.Append("[fed by: ").Append(feedSource).Append("]");
            }

            return descriptor.ToString();
        }

        public override object DeepClone()
        {
            return MemberwiseClone();
        }
    }
}
