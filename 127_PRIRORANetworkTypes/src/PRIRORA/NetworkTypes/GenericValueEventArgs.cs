using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A value of any type, passed between functions and controls of one process.</summary>
    [DataContract, ProtoContract]
    public class GenericValueEventArgs : ValueEventArgs
    {
        public GenericValueEventArgs() { }

        public GenericValueEventArgs(object value)
        {
            Value = value;
        }

        [DataMember] public object Value { get; private set; }

        public override string ToString()
        {
            return base.ToString() + " " + Value;
        }
    }
}
