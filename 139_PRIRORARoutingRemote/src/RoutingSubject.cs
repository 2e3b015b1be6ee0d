/*
 * Describes a subject by regularity, display number, index and routing point, on top of the
 * IOStyle kept by Subject. One constructor takes the style and point separately and leaves Index
 * at zero. The other reads both from an IoRoutingPoint and sets Index. Equality and hashing
 * combine all four fields with the base class's IOStyle and exact-type check.
 */
using System;
using PRIRORA.NetworkTypes;
using ProtoBuf;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
using Subject = PRIRORA.Routing.Remote.Subject;
using System.Runtime.Serialization;

namespace PRIRORA.Routing.Remote
{
    [ProtoContract, DataContract]
    public class RoutingSubject : Subject, IEquatable<RoutingSubject>
    {
        public RoutingSubject(AssignerRegularity regularity, int displayNumber,
            RoutingPoint routingPoint, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
            : base(ioStyle)
        {
            Regularity    = regularity;
            DisplayNumber = displayNumber;
            RoutingPoint  = routingPoint;
        }

        public RoutingSubject(AssignerRegularity regularity, int displayNumber, int index, IoRoutingPoint ioRoutingPoint)
            : base(ioRoutingPoint.IoStyle)
        {
            Regularity    = regularity;
            DisplayNumber = displayNumber;
            Index         = index;
            RoutingPoint  = ioRoutingPoint.RoutingPoint;
        }

        protected RoutingSubject() { }

        /// <summary>
        /// Tags 1–4 belong to this subtype's own protobuf message, reached through ProtoInclude tag
        /// 101 on Subject, so they don't clash with Subject's tag 1.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public AssignerRegularity Regularity { get; private set; }

        [DataMember, ProtoMember(2)]
        public int DisplayNumber { get; private set; }

        [DataMember, ProtoMember(3)]
        public int Index { get; private set; }

        [DataMember, ProtoMember(4)]
        public RoutingPoint RoutingPoint { get; private set; }

        public override string ToString()
        {
            return $"Subject: {Regularity}.{DisplayNumber}.{Index} '{RoutingPoint}' ({IOStyle})";
        }

        public override bool Equals(object obj) { return Equals(obj as RoutingSubject); }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field is mixed in by multiplying by 397 and xoring. unchecked makes the
                // multiply wrap on overflow even under checked compilation. Example: if Regularity
                // hashes to 1 and DisplayNumber is 2, then 1*397=397 and 397^2=399.
                int hashCode = Regularity.GetHashCode();
                hashCode = (hashCode * 397) ^ DisplayNumber;
                hashCode = (hashCode * 397) ^ Index;
                hashCode = (hashCode * 397) ^ RoutingPoint.GetHashCode();
                hashCode = (hashCode * 397) ^ base.GetHashCode();
                return hashCode;
            }
        }

        public bool Equals(RoutingSubject other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // base.Equals also requires the same runtime type and the same IOStyle.
            return Regularity == other.Regularity 
                   && DisplayNumber == other.DisplayNumber 
                   && Index == other.Index 
                   && RoutingPoint == other.RoutingPoint 
                   && base.Equals(other);
        }

        public override object DeepClone() { return MemberwiseClone(); }
    }
}
