using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Domains.Slots
{
    /// <summary>
    /// Domains of one IO style in their order (e.g. the inputs a logical device is made of); the
    /// addresses travel, the domains do not.
    /// </summary>
    [DataContract]
    public sealed class OrderedAddressSet
    {
        public OrderedAddressSet(Dictionary<ushort, Domain> domains)
        {
            Addresses = domains.OrderBy(entry => entry.Key).ToDictionary(entry => entry.Key, entry => entry.Value.Address);
            IoStyle = domains.Values.Select(domain => domain.IOStyle).FirstOrDefault();
        }

        /// <summary>The address of each domain, by its place in the set.</summary>
        [DataMember]
        public Dictionary<ushort, Address> Addresses { get; private set; }

        /// <summary>The IO style of the domains.</summary>
        [DataMember]
        public IoStyle IoStyle { get; private set; }

        /// <summary>
        /// The channel format the domains make up (e.g. stereo: two domains), or
        /// <see cref="NetworkTypes.FormatId.NoFormatId"/> or null for none.
        /// </summary>
        [DataMember]
        public NetworkTypes.FormatId FormatId { get; set; }
    }
}
