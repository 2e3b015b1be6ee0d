using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    // Value messages that the assigner view models (190) send and show.

    /// <summary>The layer (by name) and bank index a bank-to-screen control shows.</summary>
    [DataContract, ProtoContract]
    public class LayerPositionValueEventArgs : ValueEventArgs
    {
        public LayerPositionValueEventArgs() { }

        public LayerPositionValueEventArgs(string layerName, int layerIndex)
        {
            LayerName = layerName;
            LayerIndex = layerIndex;
        }

        [DataMember, ProtoMember(1)] public string LayerName { get; private set; }
        [DataMember, ProtoMember(2)] public int LayerIndex { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as LayerPositionValueEventArgs;
            return other != null && other.LayerName == LayerName && other.LayerIndex == LayerIndex;
        }

        public override int GetHashCode()
        {
            return (LayerName?.GetHashCode() ?? 0) ^ LayerIndex;
        }

        public override string ToDisplayString()
        {
            return LayerName + " " + LayerIndex;
        }
    }
}
