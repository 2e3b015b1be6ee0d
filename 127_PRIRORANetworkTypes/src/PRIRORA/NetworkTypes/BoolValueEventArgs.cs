using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>An on/off value sent between processes (also needs its KnownType/ProtoInclude line on ValueEventArgs).</summary>
    [DataContract, ProtoContract]
    public class BoolValueEventArgs : ValueEventArgs
    {
        /// <summary>Shared instances; nobody may change them.</summary>
        public static readonly BoolValueEventArgs True = new BoolValueEventArgs(true);
        public static readonly BoolValueEventArgs False = new BoolValueEventArgs(false);

        public BoolValueEventArgs() { }

        /// <summary>The shared instance for the value.</summary>
        public static BoolValueEventArgs GetBoolValueEventArgs(bool boolValue)
        {
            return boolValue ? True : False;
        }

        public BoolValueEventArgs(bool boolValue)
        {
            BoolValue = boolValue;
        }

        [DataMember, ProtoMember(1)]
        public bool BoolValue { get; private set; }

        public override string ToDisplayString()
        {
            return BoolValue.ToString();
        }
    }
}
