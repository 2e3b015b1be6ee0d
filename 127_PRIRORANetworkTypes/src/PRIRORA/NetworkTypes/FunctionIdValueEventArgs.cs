using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A function id sent as a value.</summary>
    [DataContract, ProtoContract]
    public class FunctionIdValueEventArgs : ValueEventArgs
    {
        public FunctionIdValueEventArgs() { }

        public FunctionIdValueEventArgs(FunctionId functionId)
        {
            FunctionId = functionId;
        }

        [DataMember, ProtoMember(1)]
        public FunctionId FunctionId { get; private set; }

        public override string ToString()
        {
            return base.ToString() + " " + FunctionId;
        }

        public override bool Equals(object obj)
        {
            return obj is FunctionIdValueEventArgs other && other.GetType() == GetType() && Equals(FunctionId, other.FunctionId);
        }

        public override int GetHashCode()
        {
            return FunctionId?.GetHashCode() ?? 0;
        }
    }
}
