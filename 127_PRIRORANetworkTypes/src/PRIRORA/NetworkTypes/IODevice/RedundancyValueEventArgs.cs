using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The redundancy of a redundant component (a MADI port), as 030's redundancy function sends it
    /// to its displays and 196's redundancy view model reads it.
    /// </summary>
    [DataContract, ProtoContract]
    public class RedundancyValueEventArgs : ValueEventArgs
    {
        public RedundancyValueEventArgs() { }

        public RedundancyValueEventArgs(Redundancy redundancy)
        {
            Redundancy = redundancy;
        }

        [DataMember] public Redundancy Redundancy { get; set; }
    }
}
