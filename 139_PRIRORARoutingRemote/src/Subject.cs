/*
 * Base type for subjects, holding only an IOStyle. ProtoInclude and KnownType register
 * AddressedSubject and RoutingSubject, so protobuf-net and the DataContract serializer can
 * round-trip them through a Subject-typed member.
 */
using System;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
using PRIRORA.UtilsLib;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.Routing.Remote
{
    [ProtoContract, ProtoInclude(100, typeof(AddressedSubject))]
    [ProtoInclude(101, typeof(RoutingSubject))]
    [KnownType(typeof(RoutingSubject)), KnownType(typeof(AddressedSubject))]
    [DataContract]
    public class Subject : IDeepCloneable, IEquatable<Subject>
    {
        protected Subject() { }

        public Subject(IoStyle ioStyle) { IOStyle = ioStyle; }

        /// <summary>
        /// Shared placeholder built with the protected constructor, so its IOStyle is the default
        /// value.
        /// </summary>
        public static readonly Subject None = new Subject();

        [DataMember, ProtoMember(1)]
        public IoStyle IOStyle { get; private set; }

        public virtual object DeepClone() { return MemberwiseClone(); }

        public bool Equals(Subject other)
        {
            if (other == null) return false;
            // Requires an exact runtime type match, so a plain Subject never equals a derived
            // instance with the same IOStyle.
            if (other.GetType() != GetType()) return false;
            return other.IOStyle == IOStyle;
        }

        public override bool Equals(object obj) { return Equals(obj as Subject); }

        public override int GetHashCode() { return (int) IOStyle; }
        public override string ToString() { return "Subject [" + IOStyle.ToString() + "]"; }
    }
}
