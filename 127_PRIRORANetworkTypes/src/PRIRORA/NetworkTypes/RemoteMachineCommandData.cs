using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A command that can be sent to a remote machine, named for the user.</summary>
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(RemoteServerCommandData))]
    [ProtoInclude(100, typeof(RemoteServerCommandData))]
    [KnownType(typeof(RemoteClientCommandData))]
    [ProtoInclude(101, typeof(RemoteClientCommandData))]
    public class RemoteMachineCommandData
    {
        public RemoteMachineCommandData(RemoteMachineData machine)
        {
            MachineName = machine.Name;
            MachineIpAddress = machine.IpAddress;
        }

        public RemoteMachineCommandData()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public string Name { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string MachineName { get; private set; }

        [DataMember]
        [ProtoMember(3)]
        public string MachineIpAddress { get; private set; }
    }

    /// <summary>A client machine seen on the network.</summary>
    [DataContract]
    [ProtoContract]
    public class RemoteClientData : RemoteMachineData
    {
        /// <summary>The name of the user at the client (038 ServerToClientConnectivity).</summary>
        [DataMember]
        [ProtoMember(1)]
        public string UserName { get; set; }
    }
}
