using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>An action asked for the device conflict at a host index.</summary>
    [DataContract, ProtoContract]
    public class DeviceConflictValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public int Index { get; set; }
        [DataMember, ProtoMember(2)] public Conflict.Action Action { get; set; }

        public override string ToDisplayString()
        {
            return Action + " at " + Index;
        }
    }
}
