using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names one assigner control: its name, regularity, regular and index. The assigner keys
    /// its registry on HashU64, a 64-bit hash of the four parts.
    /// </summary>
    [DataContract, ProtoContract]
    public class ControlId : IEquatable<ControlId>
    {
        public ControlId() { }

        public ControlId(string name, AssignerRegularity regularity = AssignerRegularity.Global, int regular = 0, int index = 0)
        {
            Name = name;
            Regularity = regularity;
            Regular = regular;
            Index = index;
        }

        public ControlId(ControlId other)
            : this(other.Name, other.Regularity, other.Regular, other.Index)
        {
        }

        [DataMember, ProtoMember(1)] public string Name { get; private set; }
        [DataMember, ProtoMember(2)] public AssignerRegularity Regularity { get; private set; }
        [DataMember, ProtoMember(3)] public int Regular { get; private set; }
        [DataMember, ProtoMember(4)] public int Index { get; private set; }

        /// <summary>The same 64-bit hash as a function id of the same four parts.</summary>
        public ulong HashU64 => FunctionId.GetHashCodeU64(Name, Regularity, Regular, Index);

        public bool Equals(ControlId other)
        {
            return !ReferenceEquals(other, null) && Name == other.Name && Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ControlId);
        }

        public override int GetHashCode()
        {
            return HashU64.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", Name, Regularity, Regular, Index);
        }
    }
}
