using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A command for a remote client (038 ServerToClientConnectivity): let it into a slot or disconnect it.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RemoteClientCommandData : RemoteMachineCommandData
    {
        public RemoteClientCommandData(RemoteMachineData machine, ClientConnectionCommand cmd, string name) : base(machine)
        {
            ConnectionCommand = cmd;
            Name = name;
            MachineComponentType = machine.NetworkComponentType;
        }

        public RemoteClientCommandData()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public ClientConnectionCommand ConnectionCommand { get; private set; }

        /// <summary>The slot the command is for; none for a disconnect of a client without one.</summary>
        [DataMember]
        [ProtoMember(2)]
        public int? SlotAssignmentIndex { get; set; }

        /// <summary>The client's network component type name.</summary>
        [DataMember]
        [ProtoMember(3)]
        public string MachineComponentType { get; private set; }

        public override string ToString()
        {
            return ConnectionCommand + " " + MachineIpAddress + " " + MachineComponentType + " slot " + SlotAssignmentIndex;
        }
    }
}
