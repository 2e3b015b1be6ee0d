using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A set of integers sent as a value.</summary>
    [DataContract, ProtoContract]
    public class IntHashSetValueEventArgs : ValueEventArgs
    {
        public IntHashSetValueEventArgs()
        {
            IntHashSetValue = new HashSet<int>();
        }

        public IntHashSetValueEventArgs(HashSet<int> intHashSetValue)
        {
            IntHashSetValue = intHashSetValue ?? new HashSet<int>();
        }

        [DataMember, ProtoMember(1)]
        public HashSet<int> IntHashSetValue { get; private set; }

        public override string ToDisplayString()
        {
            return string.Join(",", IntHashSetValue.OrderBy(i => i));
        }

        /// <summary>Equal when both hold the same numbers, in any order.</summary>
        public override bool Equals(object obj)
        {
            return obj is IntHashSetValueEventArgs other && other.GetType() == GetType() && IntHashSetValue.SetEquals(other.IntHashSetValue);
        }

        public override int GetHashCode()
        {
            return IntHashSetValue.Count;
        }
    }
}
