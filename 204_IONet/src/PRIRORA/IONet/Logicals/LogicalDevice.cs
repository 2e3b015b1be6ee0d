using System.Runtime.Serialization;
using PRIRORA.IONet.Domains.Slots;

namespace PRIRORA.IONet.Logicals
{
    /// <summary>
    /// The description of a logical device a client asks the server to make: its name and, for
    /// each of its I/Os, the domains its components stand for.
    /// </summary>
    [DataContract]
    public sealed class LogicalDevice
    {
        public LogicalDevice(string name, OrderedAddressSet[] orderedAddressSets, HostID hostId)
        {
            Name = name;
            OrderedAddressSets = orderedAddressSets;
            HostID = hostId;
        }

        [DataMember]
        public string Name { get; private set; }

        /// <summary>One set per I/O of the device; one address per component.</summary>
        [DataMember]
        public OrderedAddressSet[] OrderedAddressSets { get; private set; }

        /// <summary>The host the device is made on; <see cref="HostID.Default"/> for the host of the logical devices.</summary>
        [DataMember]
        public HostID HostID { get; private set; }

        public override string ToString() => $"logical device \"{Name}\"";
    }
}
