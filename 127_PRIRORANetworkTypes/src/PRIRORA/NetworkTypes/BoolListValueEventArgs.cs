using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A list of on/off values sent between processes (one per host, PSU, buffer...).</summary>
    [DataContract, ProtoContract]
    public class BoolListValueEventArgs : ValueEventArgs
    {
        public BoolListValueEventArgs()
        {
            BoolListValue = new List<bool>();
        }

        public BoolListValueEventArgs(IEnumerable<bool> boolListValue)
        {
            BoolListValue = boolListValue?.ToList() ?? new List<bool>();
        }

        [DataMember, ProtoMember(1)]
        public List<bool> BoolListValue { get; private set; }

        public override string ToDisplayString()
        {
            return BoolListValue == null ? string.Empty : string.Join(",", BoolListValue);
        }
    }
}
