using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// Hands out the sub host ids of one group of sub hosts (e.g. "IoDevice"); the network query
    /// service sends it to clients.
    /// </summary>
    [DataContract]
    public sealed class SubHostIdProvider
    {
        public SubHostIdProvider()
        {
        }

        public SubHostIdProvider(string name, IDictionary<string, ushort> subHostIds)
        {
            Name = name;
            SubHostIds = new Dictionary<string, ushort>(subHostIds);
        }

        /// <summary>The name of the group of sub hosts.</summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>The id of each sub host, by its name.</summary>
        [DataMember]
        public Dictionary<string, ushort> SubHostIds { get; private set; }
    }
}
