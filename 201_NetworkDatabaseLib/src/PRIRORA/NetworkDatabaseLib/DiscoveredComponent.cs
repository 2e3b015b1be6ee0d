using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkDatabaseLib
{
    /// <summary>One service endpoint of a component: the contract's full type name and the address.</summary>
    [DataContract]
    public class DiscoveredEndpoint
    {
        [DataMember] public string ContractTypeName { get; set; }
        [DataMember] public string Address { get; set; }

        public Uri Uri => new Uri(Address);
    }

    /// <summary>
    /// What one program tells about itself when it answers discovery (also the discovery message itself):
    /// kind, machine, group and rank, the endpoints of its services, and the programs it knows of
    /// ("instance id|kind").
    /// </summary>
    [DataContract]
    public class DiscoveredComponent
    {
        [DataMember] public string Kind { get; set; }
        [DataMember] public Guid InstanceId { get; set; }
        public NetworkComponentType ComponentType { get; set; }
        [DataMember] public string MachineName { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string NetworkGroup { get; set; }
        [DataMember] public int NetworkIndex { get; set; }
        public MachineRank MachineRank { get; set; }
        [DataMember] public List<DiscoveredEndpoint> Endpoints { get; set; } = new List<DiscoveredEndpoint>();
        [DataMember] public List<string> Known { get; set; } = new List<string>();

        // The enums travel as numbers: their aliases share values.
        [DataMember(Name = "ComponentType")]
        private long ComponentTypeValue
        {
            get => (long)ComponentType;
            set => ComponentType = (NetworkComponentType)value;
        }

        [DataMember(Name = "MachineRank")]
        private int MachineRankValue
        {
            get => (int)MachineRank;
            set => MachineRank = (MachineRank)value;
        }

        /// <summary>The address the answer came from.</summary>
        public string IpAddress { get; set; }

        public DateTime LastSeen { get; set; }
    }
}
