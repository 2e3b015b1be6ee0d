/*
 * Command entry for a remote server, pairing a connectivity command with a display name and an
 * optional password that stays writable after construction.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class RemoteServerCommandData : RemoteMachineCommandData
    {
        public RemoteServerCommandData(RemoteMachineData machine, ServerConnectivityCommand cmd, string name) : base(machine)
        {
            ConnectionCommand = cmd;
            // Name is a member of the base type, set here.
            Name = name;
        }

        public RemoteServerCommandData()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public ServerConnectivityCommand ConnectionCommand { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public string ConnectionPassword { get; set; }
    }
}
