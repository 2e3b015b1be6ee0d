using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names one assigner group (of controls or of functions): its name, regularity, regular and index, equal by
    /// value to another id of the same kind.
    /// </summary>
    [DataContract]
    public abstract class AssignerGroupId<TId> : IEquatable<TId> where TId : AssignerGroupId<TId>
    {
        protected AssignerGroupId(string name, AssignerRegularity regularity, int regular, int index)
        {
            Name = name;
            Regularity = regularity;
            Regular = regular;
            Index = index;
        }

        [DataMember] public string Name { get; private set; }
        [DataMember] public AssignerRegularity Regularity { get; private set; }
        [DataMember] public int Regular { get; private set; }
        [DataMember] public int Index { get; private set; }

        public bool Equals(TId other)
        {
            return !ReferenceEquals(other, null) && Name == other.Name && Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TId);
        }

        public override int GetHashCode()
        {
            return FunctionId.GetHashCodeU64(Name, Regularity, Regular, Index).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", Name, Regularity, Regular, Index);
        }
    }
}
