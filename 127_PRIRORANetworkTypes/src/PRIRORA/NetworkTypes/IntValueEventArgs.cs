using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class IntValueEventArgs : ValueEventArgs
    {
        /// <summary> Serialization constructor (empty) </summary>
        public IntValueEventArgs() { }

        public IntValueEventArgs(int intValue)
        {
            IntValue = intValue;
        }

        [DataMember, ProtoMember(1)] public int IntValue { get; private set; }

        public override string ToString()
        {
            return base.ToString() + " " + IntValue;
        }

        public override string ToDisplayString()
        {
            return IntValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
