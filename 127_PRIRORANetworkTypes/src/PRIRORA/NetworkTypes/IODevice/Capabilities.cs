using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// What a device can do as its settings record it: whether it is on the network (Dante) and
    /// how many audio inputs and outputs it has.
    /// </summary>
    [DataContract, ProtoContract]
    public class Capabilities
    {
        private Capabilities() { }

        public Capabilities(bool isOnline, int numInputs, int numOutputs)
        {
            IsOnline = isOnline;
            NumInputs = numInputs;
            NumOutputs = numOutputs;
        }

        [DataMember, ProtoMember(1)] public bool IsOnline { get; private set; }
        [DataMember, ProtoMember(2)] public int NumInputs { get; private set; }
        [DataMember, ProtoMember(3)] public int NumOutputs { get; private set; }

        public override string ToString() => $"{(IsOnline ? "online" : "offline")}, {NumInputs} in, {NumOutputs} out";
    }

    /// <summary>Settings that carry a device's <see cref="Capabilities"/>.</summary>
    public interface IHasCapabilities
    {
        Capabilities Capabilities { get; }
    }
}
