using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Root of every value and prepare message that one process sends to another: it carries the
    /// surface the message came from and the sender's sequence number.
    /// </summary>
    [DataContract, ProtoContract]
    [KnownType(typeof(PrepareEventArgs))]
    [KnownType(typeof(ValueEventArgs))]
    [ProtoInclude(100, typeof(PrepareEventArgs))]
    [ProtoInclude(101, typeof(ValueEventArgs))]
    public abstract class AssignerArgs : EventArgs, ICloneable
    {
        [DataMember, ProtoMember(1)]
        public short SurfaceId { get; set; }

        [DataMember, ProtoMember(2)]
        public int SequenceNo { get; set; }

        // A shallow copy: reference members are shared with the original.
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
