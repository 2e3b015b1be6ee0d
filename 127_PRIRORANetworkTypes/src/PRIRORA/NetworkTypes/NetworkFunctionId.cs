using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Names one assigner function: its name, regularity, regular, index and location.</summary>
    [DataContract, ProtoContract]
    public class NetworkFunctionId
    {
        public NetworkFunctionId() { }

        public NetworkFunctionId(string name, AssignerRegularity regularity, int regular, int index, AssignerFunctionLocation location)
        {
            Name = name;
            Regularity = regularity;
            Regular = regular;
            Index = index;
            Location = location;
        }

        [DataMember, ProtoMember(1)] public string Name { get; private set; }
        [DataMember, ProtoMember(2)] public AssignerRegularity Regularity { get; private set; }
        [DataMember, ProtoMember(3)] public int Regular { get; private set; }
        [DataMember, ProtoMember(4)] public int Index { get; private set; }
        [DataMember, ProtoMember(5)] public AssignerFunctionLocation Location { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} {1}{2}[{3}] {4}", Name, Regularity, Regular, Index, Location);
        }
    }
}
