using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>The version rows a version list function shows.</summary>
    [DataContract, ProtoContract]
    public class VersionListValueEventArgs : ValueEventArgs
    {
        /// <summary> Serialization constructor (empty) </summary>
        public VersionListValueEventArgs()
        {
            Versions = new List<VersionData>();
        }

        public VersionListValueEventArgs(IEnumerable<VersionData> versions)
        {
            Versions = versions.ToList();
        }

        [DataMember, ProtoMember(1)] public List<VersionData> Versions { get; private set; }

        public override string ToDisplayString()
        {
            return string.Join("; ", Versions);
        }
    }
}
