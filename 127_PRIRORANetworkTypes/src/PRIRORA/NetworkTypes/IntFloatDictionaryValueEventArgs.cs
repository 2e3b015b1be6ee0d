using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Floats keyed by integer (e.g. a temperature per CPU) sent as a value.</summary>
    [DataContract, ProtoContract]
    public class IntFloatDictionaryValueEventArgs : ValueEventArgs
    {
        public IntFloatDictionaryValueEventArgs()
        {
            IntFloatDictionaryValue = new Dictionary<int, float>();
        }

        public IntFloatDictionaryValueEventArgs(Dictionary<int, float> intFloatDictionaryValue)
        {
            IntFloatDictionaryValue = intFloatDictionaryValue ?? new Dictionary<int, float>();
        }

        [DataMember, ProtoMember(1)]
        public Dictionary<int, float> IntFloatDictionaryValue { get; private set; }

        public override string ToDisplayString()
        {
            return string.Join(",", IntFloatDictionaryValue.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
        }
    }
}
