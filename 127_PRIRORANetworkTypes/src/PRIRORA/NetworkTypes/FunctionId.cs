using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names one assigner function: its name, regularity, regular and index. The assigner keys
    /// its registry on HashU64, a 64-bit hash of the four parts.
    /// </summary>
    [DataContract, ProtoContract]
    [KnownType(typeof(NetworkFunctionId))]
    [ProtoInclude(100, typeof(NetworkFunctionId))]
    public class FunctionId : IEquatable<FunctionId>
    {
        public FunctionId() { }

        public FunctionId(string fnName, AssignerRegularity assignerRegularity = AssignerRegularity.Global, int regular = 0, int extra = 0)
        {
            Name = fnName;
            Regularity = assignerRegularity;
            Regular = regular;
            Index = extra;
        }

        public FunctionId(FunctionId other)
            : this(other.Name, other.Regularity, other.Regular, other.Index)
        {
        }

        [DataMember, ProtoMember(1)] public string Name { get; private set; }
        [DataMember, ProtoMember(2)] public AssignerRegularity Regularity { get; private set; }
        [DataMember, ProtoMember(3)] public int Regular { get; private set; }
        [DataMember, ProtoMember(4)] public int Index { get; private set; }

        public ulong HashU64 => GetHashCodeU64(Name, Regularity, Regular, Index);

        /// <summary>
        /// FNV-1a over the name's characters, then the regularity, regular and index; the same
        /// four parts always give the same key.
        /// </summary>
        public static ulong GetHashCodeU64(string name, AssignerRegularity regularity, int regular, int index)
        {
            const ulong prime = 1099511628211UL;
            ulong hash = 14695981039346656037UL;
            foreach (var c in name ?? string.Empty)
                hash = (hash ^ c) * prime;
            hash = (hash ^ (uint)regularity) * prime;
            hash = (hash ^ (uint)regular) * prime;
            hash = (hash ^ (uint)index) * prime;
            return hash;
        }

        public bool Equals(FunctionId other)
        {
            return !ReferenceEquals(other, null) && Name == other.Name && Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionId);
        }

        public override int GetHashCode()
        {
            return HashU64.GetHashCode();
        }

        /// <summary>The key under which the function's value is saved: name, regularity, regular and index.</summary>
        public string SignatureString()
        {
            return string.Format("{0}:{1}:{2}:{3}", Name, Regularity, Regular, Index);
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", Name, Regularity, Regular, Index);
        }
    }
}
