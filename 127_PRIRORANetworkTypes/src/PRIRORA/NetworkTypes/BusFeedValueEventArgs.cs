using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    [KnownType(typeof(BusEffectiveFeedValueEventArgs))]
    [ProtoInclude(100, typeof(BusEffectiveFeedValueEventArgs))]
    public class BusFeedValueEventArgs : ValueEventArgs
    {
        public BusFeedValueEventArgs() { }

        public BusFeedValueEventArgs(BusFeedPoint busFeedValue)
        {
            BusFeedValue = busFeedValue;
            EffectiveFeedPoint = busFeedValue;
        }

        /// <summary>A feed point and the point in effect for it (another than the value when it is Automatic).</summary>
        public BusFeedValueEventArgs(BusFeedPoint busFeedValue, BusFeedPoint effectiveFeedPoint)
        {
            BusFeedValue = busFeedValue;
            EffectiveFeedPoint = effectiveFeedPoint;
        }

        [DataMember, ProtoMember(1)] public BusFeedPoint BusFeedValue { get; private set; }

        [DataMember, ProtoMember(2)] public BusFeedPoint EffectiveFeedPoint { get; private set; }

        public BusFeedPoint GetEffectiveFeedPoint()
        {
            return EffectiveFeedPoint;
        }
    }

    /// <summary>Where a bus is fed from a path relative to the path's fader.</summary>
    public enum BusFeedRelativeToFader
    {
        None,
        PreFader,
        PostFader,
    }

    /// <summary>The feed point in effect for a bus, and where it lies relative to the fader.</summary>
    [DataContract, ProtoContract]
    public class BusEffectiveFeedValueEventArgs : BusFeedValueEventArgs
    {
        public BusEffectiveFeedValueEventArgs() { }

        public BusEffectiveFeedValueEventArgs(BusFeedPoint busFeedValue, BusFeedPoint effectiveFeedPoint, BusFeedRelativeToFader feedRelativeToFader)
            : base(busFeedValue, effectiveFeedPoint)
        {
            FeedRelativeToFader = feedRelativeToFader;
        }

        [DataMember, ProtoMember(1)] public BusFeedRelativeToFader FeedRelativeToFader { get; private set; }
    }
}
