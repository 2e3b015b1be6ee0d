using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Who is at one end of a connection between processes: the kind of component, the machine it
    /// runs on and the address it was reached at.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(ServerConnectionData))]
    [KnownType(typeof(ClientConnectionData))]
    [ProtoInclude(100, typeof(ServerConnectionData))]
    [ProtoInclude(101, typeof(ClientConnectionData))]
    public class EndpointConnectionData
    {
        public EndpointConnectionData(ComponentType type, string machineName)
        {
            EndpointType = type;
            EndpointMachineName = machineName;
        }

        public EndpointConnectionData(EndpointConnectionData e)
        {
            EndpointType = e.EndpointType;
            EndpointMachineName = e.EndpointMachineName;
            Address = e.Address;
            EndPointIpAddress = e.EndPointIpAddress;
            IsLocal = e.IsLocal;
            InstanceId = e.InstanceId;
            Index = e.Index;
            ConnectivityMode = e.ConnectivityMode;
            EndpointNetworkComponentType = e.EndpointNetworkComponentType;
            EndpointUserName = e.EndpointUserName;
        }

        public EndpointConnectionData()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public ComponentType EndpointType { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string EndpointMachineName { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public string Address { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public string EndPointIpAddress { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public bool IsLocal { get; set; }

        /// <summary>The id the service gave this client when it connected.</summary>
        [DataMember]
        [ProtoMember(6)]
        public int InstanceId { get; set; }

        /// <summary>The client's surface: its connection index and connectivity mode name.</summary>
        [DataMember]
        [ProtoMember(7)]
        public int? Index { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public string ConnectivityMode { get; set; }

        /// <summary>The name of the network component type the client connects to.</summary>
        [DataMember]
        [ProtoMember(9)]
        public string EndpointNetworkComponentType { get; set; }

        /// <summary>The name the client goes by.</summary>
        [DataMember]
        [ProtoMember(10)]
        public string EndpointUserName { get; set; }

        /// <summary>Machine, type and instance id, for traces.</summary>
        public string DiagName()
        {
            return EndpointMachineName + "|" + EndpointType + "|" + InstanceId;
        }

        public override string ToString()
        {
            return string.Format("Type={0} Machine={1} Local={2}", EndpointType, EndpointMachineName, IsLocal);
        }

        public virtual void Show(string preamble)
        {
            Console.WriteLine("{0}EndpointType {1}", preamble, EndpointType);
            Console.WriteLine("{0}EndpointMachineName {1}", preamble, EndpointMachineName);
            Console.WriteLine("{0}Address {1}", preamble, Address);
            Console.WriteLine("{0}EndPointIpAddress {1}", preamble, EndPointIpAddress);
            Console.WriteLine("{0}IsLocal {1}", preamble, IsLocal);
        }
    }
}
