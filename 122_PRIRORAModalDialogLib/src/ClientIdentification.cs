/*
 * Carries a client's identity as a data contract: component type, IP address, a per-instance GUID,
 * a fixed version number and a network group name. The main constructor starts with the loopback
 * address and a fresh GUID. The copy constructor keeps the GUID, so a copy names the same client.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ModalDialogLib
{
    [DataContract]
    public class ClientIdentification
    {
        private const int CurrentClientVersion = 1;
        private static readonly string s_defaultIpAddress = IPAddress.Loopback.ToString();
        [DataMember]
        public ComponentType CompType { get; private set; }

        [DataMember]
        public string IpAddr { get; private set; }

        [DataMember]
        public Guid ClientGuid { get; private set; }

        [DataMember]
        public int ClientVersion { get; private set; }
        [DataMember]
        public string NetworkGroupName { get; private set; }
        public ClientIdentification(ComponentType type, string netGpName)
        {
            CompType = type;
            IpAddr = s_defaultIpAddress;
            // Each instance built by this constructor gets its own GUID; only the copy constructor
            // reuses one.
            ClientGuid = Guid.NewGuid();
            ClientVersion = CurrentClientVersion;
            NetworkGroupName = netGpName;
        }
        public ClientIdentification(ClientIdentification other)
        {
            CompType = other.CompType;
            IpAddr = other.IpAddr;
            ClientGuid = other.ClientGuid;
            ClientVersion = other.ClientVersion;
            NetworkGroupName = other.NetworkGroupName;
        }
        public void UpdateIpAddr(string newIpAddr)
        {
            // A null address falls back to the loopback string rather than being stored as null.
            IpAddr = newIpAddr ?? s_defaultIpAddress;
        }
        public string LocationStr()
        {
            return CompType + " " + IpAddr;
        }
        public override string ToString()
        {
            return $"{CompType} {IpAddr} {ClientGuid} Ver={ClientVersion}";
        }
    }
}
