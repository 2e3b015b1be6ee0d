using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names one assigner function group: its name, regularity, regular and index. The group
    /// manager finds groups by it, and the group debugger sends it to its viewer.
    /// </summary>
    [DataContract]
    public class FunctionGroupId : IEquatable<FunctionGroupId>
    {
        public FunctionGroupId(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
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

        public bool Equals(FunctionGroupId other)
        {
            return !ReferenceEquals(other, null) && Name == other.Name && Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionGroupId);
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
