/*
 * Wraps a Dante receive channel as a routing destination named "Input" at the DanteRx routing
 * point, with equality tied to the wrapped channel object.
 */
using System;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;

namespace DraneNo.IODevice.Routing
{
    sealed class DanteRxChannelDest
        : IDanteAudioDest, IRoutable, IIndexed<int>, IEquatable<DanteRxChannelDest>
    {
        public DanteRxChannelDest(RxChannel rxChannel)
        {
            RxChannel = rxChannel;
        }

        public RxChannel RxChannel { get; }

        public int Index => RxChannel.Index;

        public string RouteName => "Input";

        public RoutingAssignerArgs.RoutingPoint RoutingPoint => RoutingAssignerArgs.RoutingPoint.DanteRx;

        public override bool Equals(object obj) => Equals(obj as DanteRxChannelDest);

        /// <summary>
        /// Multiplies by 397 and XORs in the index; unchecked lets the product wrap on overflow
        /// instead of throwing.
        /// </summary>
        public override int GetHashCode() => unchecked((RxChannel.GetHashCode() * 397) ^ Index.GetHashCode());

        public bool Equals(DanteRxChannelDest other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // Compares channels by reference, so two wrappers match only when they hold the very
            // same channel object.
            return ReferenceEquals(RxChannel, other.RxChannel) && Index.Equals(other.Index);
        }

        public static bool operator ==(DanteRxChannelDest left, DanteRxChannelDest right)
        {
            // A null left operand is handled here because calling Equals on it would throw.
            if (left is null)
                return right is null;

            return left.Equals(right);
        }

        public static bool operator !=(DanteRxChannelDest left, DanteRxChannelDest right) => !(left == right);

        public override string ToString() => ((DanteFacade.Routing.Channel)RxChannel).DebugName;
    }
}
