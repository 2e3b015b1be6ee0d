/*
 * Wraps a Dante transmit channel as a routing source named "Output" at the DanteTx routing point,
 * so two wrappers of one channel compare and hash as equal.
 */
using System;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;

namespace DraneNo.IODevice.Routing
{
    sealed class DanteTxChannelSource
        : IDanteAudioSource, IRoutable, IIndexed<int>, IEquatable<DanteTxChannelSource>
    {
        public DanteTxChannelSource(TxChannel txChannel)
        {
            TxChannel = txChannel;
        }

        public TxChannel TxChannel { get; }

        /// <summary>
        /// Read from the wrapped channel on each access rather than stored, so it follows the
        /// channel's current index.
        /// </summary>
        public int Index => TxChannel.Index;

        public string RouteName => "Output";

        public RoutingAssignerArgs.RoutingPoint RoutingPoint => RoutingAssignerArgs.RoutingPoint.DanteTx;

        public override bool Equals(object obj) => Equals(obj as DanteTxChannelSource);

        public override int GetHashCode() => unchecked((TxChannel.GetHashCode() * 397) ^ Index.GetHashCode());

        public bool Equals(DanteTxChannelSource other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // Reference identity of the channel decides equality, so separate channel objects with
            // the same index stay distinct.
            return ReferenceEquals(TxChannel, other.TxChannel) && Index.Equals(other.Index);
        }

        public static bool operator ==(DanteTxChannelSource left, DanteTxChannelSource right)
        {
            if (left is null)
                return right is null;

            return left.Equals(right);
        }

        public static bool operator !=(DanteTxChannelSource left, DanteTxChannelSource right) => !(left == right);

        /// <summary>
        /// Casts to the facade channel type to reach its DebugName.
        /// </summary>
        public override string ToString() => ((DanteFacade.Routing.Channel)TxChannel).DebugName;
    }
}
