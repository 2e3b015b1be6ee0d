/*
 * Event payload pairing an AssignerRegularity, an integer and an FftOverlayControllerType,
 * serialised by DataContract and protobuf-net, with value equality over all three.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    [DataContract]
    public class FftOverlayControllerRegRegTypeValueEventArgs : ValueEventArgs
    {
        public FftOverlayControllerRegRegTypeValueEventArgs(AssignerRegularity regularity, int regular, FftOverlayControllerType type)
        {
            Regularity = regularity;
            Regular = regular;
            Type = type;
        }

        public FftOverlayControllerRegRegTypeValueEventArgs()
        {
            // Default state is NotSet, 0 and None.
            Regularity = AssignerRegularity.NotSet;
            Regular = 0;
            Type = FftOverlayControllerType.None;
        }

        [DataMember]
        [ProtoMember(1)]
        public AssignerRegularity Regularity { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public int Regular { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public FftOverlayControllerType Type { get; private set; }

        public bool Equals(FftOverlayControllerRegRegTypeValueEventArgs other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Requires an exact type match, so a subclass instance never equals a base instance
            // even when all three values agree.
            if (other.GetType() != this.GetType())
                return false;
            return (this.Regularity == other.Regularity) && (this.Regular == other.Regular) && (this.Type == other.Type);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as FftOverlayControllerRegRegTypeValueEventArgs);
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR. For example, Regularity 1, Regular 2 and Type
            // 0 give (397 ^ 2) * 397 ^ 0 = 399 * 397 = 158403.
            return (((int)this.Regularity * 397) ^ this.Regular) * 397 ^ (int)this.Type;
        }
    }
}
